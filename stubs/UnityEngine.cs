// Stand-in for the Unity engine (UnityEngine): objects, components, the script lifecycle, coroutines and
// Invoke, as Unity documents them, with only the members that src/ calls. Engine and Resources.Add are the
// host's side: they build a scene, run frames and send input, clicks and contacts. No rendering, no physics
// simulation, no audio output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            // Only a GameObject original can be cloned here; Unity also accepts a component and
            // returns the clone's matching component.
            GameObject copy = Engine.Clone(original as GameObject, parent);
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake(copy);
            return copy as T;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject is destroyed, and it is destroyed at once; Unity also removes
            // single components and delays destruction until after the current Update loop.
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                Engine.Destroy(gameObject);
            }
        }

        /// <summary>
        /// The body is empty here, whereas Unity keeps the target through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj._destroyed;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _asset;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            _components.Add(transform);
            Engine._objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool _inScene
        {
            get
            {
                Transform top = transform;
                while (top.parent != null)
                {
                    top = top.parent;
                }
                return !_destroyed && !top.gameObject._asset;
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            _components.Add(component);
            // Only Awake runs here; Unity would also call OnEnable, which this engine never calls,
            // nor OnDisable.
            if (component is MonoBehaviour script && _inScene)
            {
                Engine.Register(script);
                if (activeInHierarchy)
                {
                    Engine.Awake(script);
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            _activeSelf = value;
            if (value)
            {
                Engine.Wake(this);
            }
            else
            {
                Engine.StopInactive();
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            // Nothing is reported when no script has the method, whereas Unity's SendMessage logs
            // an error by default.
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                Engine.Call(script, methodName, value);
            }
        }

        /// <summary>The first active object in the scene with that name, or at that path ("Glass0/00").</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/', 2);
            foreach (GameObject gameObject in Engine.Live<Transform>().Select(t => t.gameObject).Where(o => o.name == path[0]))
            {
                Transform found = path.Length == 1 ? gameObject.transform : gameObject.transform.Find(path[1]);
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> results = new List<T>();
            GetComponentsInChildren(results);
            return results.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            Collect(transform, results);
        }

        internal Component _Copy()
        {
            return (Component)MemberwiseClone();
        }

        private static void Collect<T>(Transform transform, List<T> results)
        {
            if (transform.gameObject.activeInHierarchy)
            {
                results.AddRange(transform.gameObject.GetComponents<T>());
                foreach (Transform child in transform._children)
                {
                    Collect(child, results);
                }
            }
        }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public int childCount => _children.Count;

        public Vector3 position
        {
            // World position adds only the parent's position; Unity also applies the parents'
            // rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetParent(Transform parent)
        {
            Vector3 position = this.position;
            this.parent?._children.Remove(this);
            this.parent = parent;
            parent?._children.Add(this);
            this.position = position;
        }

        public Transform Find(string name)
        {
            Transform found = this;
            foreach (string part in name.Split('/'))
            {
                found = found._children.FirstOrDefault(child => child.name == part);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            rotation *= Quaternion.AngleAxis(angle, axis);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool _awoken;
        internal bool _started;
        internal int _order;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.Run(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return Engine.Run(this, Engine.Call(this, methodName, value) as IEnumerator, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.Stop(coroutine => coroutine._owner == this && coroutine._name == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.Stop(coroutine => coroutine._owner == this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine._invokes.Add((this, methodName, Engine._time + time));
        }

        public void CancelInvoke(string methodName)
        {
            Engine._invokes.RemoveAll(invoke => invoke._owner == this && invoke._name == methodName);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal string _name;
        internal bool _stopped;
        internal int _frame;
        internal double _time;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }

    public static class Resources
    {
        internal static readonly List<(string _path, Object _asset)> _assets = new List<(string, Object)>();

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return _assets.Where(asset => asset._path == path).Select(asset => asset._asset).OfType<T>().ToArray();
        }

        /// <summary>The host's side: registers an asset under a Resources folder; a GameObject becomes a prefab.</summary>
        public static void Add(string path, Object asset)
        {
            if (asset is GameObject prefab)
            {
                prefab._asset = true;
            }
            _assets.Add((path, asset));
        }
    }

    /// <summary>The host's side of the engine: a fresh scene, frames (60 a second), input, clicks, contacts and messages.</summary>
    public static class Engine
    {
        private const double FRAME = 1.0 / 60, EPSILON = 1e-6;
        private const BindingFlags METHODS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour _owner, string _name, double _time)> _invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<MonoBehaviour> _scripts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double _time;
        private static int _frame;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Destroys every object and asset, and starts time, input and the SDKs afresh, as a new launch does.</summary>
        public static void Reset()
        {
            _objects.Where(gameObject => gameObject.transform.parent == null).ToList().ForEach(MarkDestroyed);
            _objects.Clear();
            _scripts.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            Resources._assets.Clear();
            _time = _frame = 0;
            QuitRequested = Input._mouseDown = false;
            Input._held = Input._released = null;
            Time.timeScale = AudioListener.volume = 1;
            Application.targetFrameRate = -1;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Facebook.Unity.FB.IsInitialized = false;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>One frame: Start where due, Update in execution order, then due Invokes and coroutines.</summary>
        public static void Frame()
        {
            // A frame runs only Start, Update, Invokes and coroutines; Unity's FixedUpdate,
            // LateUpdate and physics step have no counterpart here.
            _frame++;
            _time += FRAME * Time.timeScale;
            _scripts.RemoveAll(script => script._destroyed);
            List<MonoBehaviour> scripts = _scripts.OrderBy(script => script._order).ToList();
            foreach (MonoBehaviour script in scripts.Where(script => !script._started && Live(script)))
            {
                script._started = true;
                Call(script, "Start");
            }
            foreach (MonoBehaviour script in scripts.Where(script => script._started && Live(script)))
            {
                Call(script, "Update");
            }
            foreach (var invoke in _invokes.Where(invoke => invoke._time <= _time + EPSILON).ToList())
            {
                if (_invokes.Remove(invoke) && !invoke._owner._destroyed)
                {
                    Call(invoke._owner, invoke._name);
                }
            }
            foreach (Coroutine coroutine in _coroutines.ToList())
            {
                if (!coroutine._stopped && coroutine._frame <= _frame && coroutine._time <= _time + EPSILON)
                {
                    Step(coroutine);
                }
            }
            _coroutines.RemoveAll(coroutine => coroutine._stopped);
            Input._mouseDown = false;
        }

        /// <summary>The player taps the screen at pixel x, y: one frame with the mouse button down there.</summary>
        public static void Tap(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y);
            Input._mouseDown = true;
            Frame();
        }

        /// <summary>Holds the key for that many frames, then releases it for one.</summary>
        public static void Key(KeyCode key, int frames)
        {
            Input._held = key;
            Frames(frames);
            Input._held = null;
            Input._released = key;
            Frames(1);
            Input._released = null;
        }

        /// <summary>The player clicks a UI object: its IPointerClickHandlers hear of it.</summary>
        public static void Click(GameObject target)
        {
            // Only the target's own handlers hear the click, with no pointer position set; Unity's
            // event system also looks up the hierarchy for a handler under the pointer.
            PointerEventData eventData = new PointerEventData(Live<EventSystem>().FirstOrDefault());
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            {
                Guard(() => handler.OnPointerClick(eventData));
            }
        }

        /// <summary>Two objects touch: each gets OnCollisionEnter, or OnTriggerEnter where one is a trigger.</summary>
        public static void Collide(GameObject a, GameObject b)
        {
            // Messages are sent whatever the objects' activity or Rigidbody; Unity raises them
            // only for active colliders where at least one object has a Rigidbody.
            Collider colliderA = a.GetComponent<Collider>(), colliderB = b.GetComponent<Collider>();
            if (colliderA?.isTrigger == true || colliderB?.isTrigger == true)
            {
                a.SendMessage("OnTriggerEnter", colliderB);
                b.SendMessage("OnTriggerEnter", colliderA);
            }
            else
            {
                a.SendMessage("OnCollisionEnter", new Collision(b));
                b.SendMessage("OnCollisionEnter", new Collision(a));
            }
        }

        /// <summary>Sends a message (OnApplicationPause, OnApplicationQuit) to every live script.</summary>
        public static void Broadcast(string message, object value = null)
        {
            foreach (MonoBehaviour script in _scripts.Where(Live).ToList())
            {
                Call(script, message, value);
            }
        }

        internal static IEnumerable<T> Live<T>()
        {
            return _objects.Where(o => o._inScene && o.activeInHierarchy).SelectMany(o => o.GetComponents<T>());
        }

        internal static void Register(MonoBehaviour script)
        {
            script._order = script.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            _scripts.Add(script);
        }

        internal static void Awake(MonoBehaviour script)
        {
            if (!script._awoken)
            {
                script._awoken = true;
                Call(script, "Awake");
            }
        }

        internal static void Wake(GameObject gameObject)
        {
            if (gameObject.activeInHierarchy && gameObject._inScene)
            {
                foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
                {
                    Awake(script);
                }
                foreach (Transform child in gameObject.transform._children.ToList())
                {
                    Wake(child.gameObject);
                }
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, _activeSelf = original._activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original._components.Where(component => !(component is Transform)))
            {
                // Scripts are cloned as fresh instances, so none of the original's field values
                // carry over, whereas Unity copies serialized fields to the clone.
                Component made = component is MonoBehaviour ? (Component)Activator.CreateInstance(component.GetType()) : component._Copy();
                made.gameObject = copy;
                copy._components.Add(made);
                if (made is MonoBehaviour script)
                {
                    Register(script);
                }
            }
            foreach (Transform child in original.transform._children)
            {
                Clone(child.gameObject, copy.transform);
            }
            return copy;
        }

        internal static void Destroy(GameObject gameObject)
        {
            MarkDestroyed(gameObject);
            StopInactive();
        }

        internal static void StopInactive()
        {
            Stop(coroutine => coroutine._owner._destroyed || !coroutine._owner.gameObject.activeInHierarchy);
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine coroutine = new Coroutine { _owner = owner, _routine = routine, _name = name };
            if (routine != null)
            {
                _coroutines.Add(coroutine);
                Step(coroutine);
            }
            return coroutine;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            _coroutines.Where(coroutine => match(coroutine)).ToList().ForEach(coroutine => coroutine._stopped = true);
        }

        /// <summary>Calls a script's method by name, private or inherited, as Unity calls its messages.</summary>
        internal static object Call(MonoBehaviour script, string name, object value = null)
        {
            if (!_methods.TryGetValue((script.GetType(), name), out MethodInfo method))
            {
                for (Type type = script.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(name, METHODS);
                }
                _methods[(script.GetType(), name)] = method;
            }
            object result = null;
            if (method != null)
            {
                Guard(() => result = method.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { value }));
            }
            return result;
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject._destroyed = true;
            gameObject._components.ForEach(component => component._destroyed = true);
            gameObject.transform._children.ForEach(child => MarkDestroyed(child.gameObject));
        }

        private static bool Live(MonoBehaviour script)
        {
            return !script._destroyed && script.gameObject.activeInHierarchy;
        }

        private static void Step(Coroutine coroutine)
        {
            bool running = false;
            Guard(() => running = coroutine._routine.MoveNext());
            if (!running)
            {
                coroutine._stopped = true;
                return;
            }
            coroutine._frame = _frame + 1;
            // Any yielded value other than WaitForSeconds, a nested IEnumerator included, just
            // resumes on the next frame, whereas Unity first runs a yielded routine to its end.
            coroutine._time = coroutine._routine.Current is WaitForSeconds wait ? _time + wait._seconds : 0;
        }

        /// <summary>A script's exception is reported on the console and the frame goes on, as in Unity.</summary>
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Exception thrown = exception is TargetInvocationException ? exception.InnerException : exception;
                // Only the type, message and throwing method are printed, whereas Unity's log also
                // carries the stack trace.
                Debug.Log($"{thrown.GetType().Name}: {thrown.Message} (in {thrown.TargetSite?.DeclaringType?.Name}.{thrown.TargetSite?.Name})");
            }
        }
    }
}
