// The host's part: builds the plainest scene that the game's scripts look up, registers the assets that
// they load (blank placeholders with names only), and wakes the scene through Root, as Unity loads it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds a whole scene tree in code and registers named placeholder assets for the game's scripts
/// to find. Load resets the engine and registers the assets. It then builds every object under a
/// Root that stays inactive while it grows, so AddComponent registers each script but wakes none;
/// the final SetActive(true) runs Awake through the tree, parents before children. Make creates or
/// reuses objects along slash paths. Prefabs come from the same helpers, but Resources.Add marks
/// their top object as an asset, so their scripts stay unregistered until Instantiate clones them.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// These counts give Button0 to Button20, Text/Score0 to Score9, prefabs Stage1 to Stage50, and
    /// three pieces in each breakable pot.
    /// </summary>
    private const int BUTTON_COUNT = 21, SCORE_LABEL_COUNT = 10, STAGE_COUNT = 50, PIECE_COUNT = 3;
    private static readonly string[] MATERIALS = new string[] { "Ceramics", "Glass", "Metal", "Plastic", "Wood" };
    /// <summary>
    /// Button1, Button2 and Button17 get ButtonScale; every other button gets ButtonEnhanced.
    /// </summary>
    private static readonly int[] SCALE_BUTTONS = new int[] { 1, 2, 17 };
    private static readonly Vector3 POT_SIZE = new Vector3(1, 2, 1);

    // moving groups of each stage, one for each entry of GM's stage data
    private static readonly int[] MOVING_GROUPS = new int[] { 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 1, 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0,
                                                              1, 1, 0, 0, 1, 1, 0, 2, 2, 0, 2, 2, 4, 2, 3, 1, 3, 2, 2, 2, 2, 2, 4, 2, 8 };

    /// <summary>A fresh scene, woken through Root; returns its root.</summary>
    public static GameObject Load()
    {
        // Reset comes first so that a second Load leaves no earlier object live and no asset twice
        // in Resources.LoadAll.
        Engine.Reset();
        RegisterAssets();
        GameObject root = new GameObject("Root");
        root.SetActive(false);
        root.AddComponent<Root>();
        Sound(root, "Title").volume = 0;

        // Camera.main looks for the MainCamera tag, and taps become rays from this camera's
        // position, (0, 26.8, -20), looking along +z.
        GameObject camera = Make("Main Camera", root, "MainCamera");
        camera.AddComponent<Camera>();
        camera.transform.localPosition = new Vector3(0, 26.8f, -20);
        Sound(camera, "Start");
        GameObject catapult = Make("Catapult0", root);
        catapult.AddComponent<SpriteRenderer>();
        Make("Catapult1", catapult).AddComponent<SpriteRenderer>();
        Make("Magazine", catapult).AddComponent<SpriteRenderer>();
        for (int i = 0; i < 3; i++)
        {
            Make("Reflection" + i, root);
            Make("Table" + i, root).AddComponent<MeshRenderer>().material = new Material { name = "Table" + i };
        }
        Make("Light0", root).AddComponent<Light>();
        Make("Light1", root).AddComponent<Light>();
        Make("BG", root).AddComponent<SpriteRenderer>();
        Make("PlaneMain", root).AddComponent<SpriteRenderer>();
        Make("EventSystem", root).AddComponent<EventSystem>();
        GameObject player = Make("Player", root);
        player.AddComponent<Player>();
        player.AddComponent<AudioSource>();

        GameObject canvas = Make("Canvas", root);
        canvas.AddComponent<GraphicRaycaster>();
        Sound(canvas, "Button");
        for (int i = 0; i < BUTTON_COUNT; i++)
        {
            GameObject button = Make("Button" + i, canvas);
            if (SCALE_BUTTONS.Contains(i))
            {
                button.AddComponent<ButtonScale>();
            }
            else
            {
                button.AddComponent<ButtonEnhanced>();
            }
            // Every button gets UIMove and an Image, white by default, which Program's White check
            // reads.
            button.AddComponent<UIMove>();
            button.AddComponent<Image>();
        }
        // Make reuses the Button1 made above and puts BestScoreCount under it; Bullet and Stage do
        // not exist yet, so plain parents are made for them first.
        Make("Button1/BestScoreCount", canvas).AddComponent<Text>();
        Make("Button17/Text", canvas).AddComponent<Text>();
        Make("Button2/Sound", canvas).AddComponent<Image>();
        Make("Select", canvas);
        Make("FPSCount", canvas).AddComponent<Text>().color = Color.clear;
        Make("ScoreCount", canvas).AddComponent<Text>();
        Make("Extra", canvas).AddComponent<Text>().transform.localScale = Vector3.zero;
        Make("Bullet/BulletCount", canvas).AddComponent<Text>();
        Make("Bullet/PotCount", canvas).AddComponent<Text>();
        Make("Stage/StageCount", canvas).AddComponent<Text>();
        Sound(Make("Clear", canvas), "Clear");
        Sound(Make("Fail", canvas), "Fail");
        for (int i = 0; i < SCORE_LABEL_COUNT; i++)
        {
            GameObject label = Make("Text/Score" + i, canvas);
            label.AddComponent<UIScore>();
            label.AddComponent<Text>().color = Color.clear;
        }
        Make("BulletAdd", canvas).AddComponent<UIBulletAdd>();
        Make("BulletAdd/Count", canvas).AddComponent<Text>();

        // the play area that a tap aims at, the floor that pots fall onto, and the trigger behind that catches missed bullets
        Box(Make("Shoot", root), new Vector3(12, 6, 0.1f)).transform.localPosition = new Vector3(0, 2, -2);
        Box(Make("Floor", root, "Plane"), new Vector3(40, 0.2f, 60)).transform.localPosition = new Vector3(0, -1, 0);
        Collider lazer = Box(Make("Lazer", root, "Lazer"), new Vector3(40, 20, 0.2f));
        lazer.transform.localPosition = new Vector3(0, 5, 10);
        // Because Lazer is a trigger, Engine.Collide sends OnTriggerEnter rather than
        // OnCollisionEnter to both objects it touches.
        lazer.isTrigger = true;

        root.SetActive(true);
        return root;
    }

    private static void RegisterAssets()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each folder gets three entries, such as BG0 to BG2, and each WeaponSkin/Weapon
            // folder gets three sprites, Weapon0-0 to Weapon0-2 for the first.
            Resources.Add("BG", new Sprite { name = "BG" + i });
            Resources.Add("Plane", new Sprite { name = "Plane" + i });
            Resources.Add("Materials", new Material { name = "Material" + i });
            for (int skin = 0; skin < 3; skin++)
            {
                Resources.Add("WeaponSkin/Weapon" + i, new Sprite { name = "Weapon" + i + "-" + skin });
            }
        }
        Resources.Add("Audio/Shoot", new AudioClip { name = "Shoot" });
        foreach (string material in MATERIALS)
        {
            Resources.Add("Audio/Plane/" + material, new AudioClip { name = "Plane" + material });
            Resources.Add("Audio/Bullet/" + material, new AudioClip { name = "Bullet" + material });
        }
        for (int i = 0; i < 6; i++)
        {
            GameObject bullet = Prefab("Bullet", "Bullet" + i);
            bullet.tag = "Bullet";
            bullet.AddComponent<Rigidbody>();
            Box(bullet, new Vector3(0.3f, 0.3f, 0.3f));
            bullet.AddComponent<Bullet>();
        }
        // All pots share one material, but MeshRenderer.material copies it on a renderer's first
        // read, so a script that recolours one pot leaves the others alone.
        Material potMaterial = new Material { name = "Pot" };
        for (int stage = 0; stage < STAGE_COUNT; stage++)
        {
            GameObject stageRoot = Prefab("Stage", "Stage" + (stage + 1));
            stageRoot.AddComponent<PotCount>();
            // At least one group is made: entry 0 gives a single Group0 without PotMove, while
            // entry 8, for Stage50, gives Group0 to Group7, each with PotMove.
            GameObject[] groups = Enumerable.Range(0, Math.Max(1, MOVING_GROUPS[stage])).Select(i => Make("Group" + i, stageRoot)).ToArray();
            if (0 < MOVING_GROUPS[stage])
            {
                Array.ForEach(groups, group => group.AddComponent<PotMove>());
            }
            // Each stage has two to five pots: index 0 gives 2, index 3 gives 5, and index 4 gives
            // 2 again.
            int potCount = 2 + stage % 4;
            for (int i = 0; i < potCount; i++)
            {
                // Materials cycle with stage plus pot index, and pots are dealt round the groups;
                // for example, index 1, pot 0 becomes Glass0 in Group0.
                GameObject pot = Make(MATERIALS[(stage + i) % MATERIALS.Length] + i, groups[i % groups.Length]);
                pot.transform.localPosition = new Vector3(2 * i - potCount + 1, 1, 0);
                pot.AddComponent<AudioSource>();
                // Even pots can break. Each is a PotParent holding a tagged body 00 with a box, a
                // Rigidbody and PotCollider0, plus a split 01 holding the pieces. Odd pots are one
                // tagged object with PotCollider1.
                if (0 == i % 2)
                {
                    pot.AddComponent<PotParent>();
                    GameObject body = Make("00", pot, "Pot");
                    Box(body, POT_SIZE);
                    body.AddComponent<Rigidbody>();
                    body.AddComponent<PotCollider0>();
                    GameObject split = Make("01", pot);
                    // 01 starts inactive, and Clone copies that flag, so an instantiated stage's
                    // PotSplit is not woken until the game activates 01.
                    split.SetActive(false);
                    split.AddComponent<PotSplit>();
                    for (int piece = 0; piece < PIECE_COUNT; piece++)
                    {
                        GameObject pieceObject = Make("Piece" + piece, split);
                        pieceObject.AddComponent<Rigidbody>();
                        pieceObject.AddComponent<MeshRenderer>().material = potMaterial;
                    }
                }
                else
                {
                    pot.tag = "Pot";
                    Box(pot, POT_SIZE);
                    pot.AddComponent<Rigidbody>();
                    pot.AddComponent<MeshRenderer>().material = potMaterial;
                    pot.AddComponent<PotCollider1>();
                }
            }
            GameObject cube = Make("Cube", stageRoot);
            cube.AddComponent<MeshRenderer>().material = potMaterial;
            cube.AddComponent<Cube>();
        }
    }

    /// <summary>An object at a path under the parent, made where missing, with the tag given.</summary>
    private static GameObject Make(string path, GameObject parent, string tag = null)
    {
        // The whole path is looked up first, so existing objects are reused; a missing object's
        // parent path is resolved by the same call, recursively. Only the last object gets the
        // tag.
        Transform transform = parent.transform.Find(path);
        if (transform == null)
        {
            string[] parts = path.Split('/');
            GameObject made = new GameObject(parts[^1]);
            made.transform.SetParent(parts.Length == 1 ? parent.transform : Make(string.Join("/", parts[..^1]), parent).transform);
            transform = made.transform;
        }
        if (tag != null)
        {
            transform.tag = tag;
        }
        return transform.gameObject;
    }

    private static GameObject Prefab(string folder, string name)
    {
        GameObject prefab = new GameObject(name);
        Resources.Add(folder, prefab);
        return prefab;
    }

    private static AudioSource Sound(GameObject gameObject, string clip)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip };
        return source;
    }

    /// <summary>A collider: the box of its object's position and this scale.</summary>
    private static Collider Box(GameObject gameObject, Vector3 scale)
    {
        // Raycasts treat the object's position and localScale as the box, so this scale is its
        // size: POT_SIZE gives a box 1 wide, 2 high and 1 deep.
        gameObject.transform.localScale = scale;
        return gameObject.AddComponent<Collider>();
    }
}
