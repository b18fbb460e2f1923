/*
 * Plays the game's sound effects and fades the title music through one lazily created AudioManager
 * instance. Start loads clip sets from Resources and finds AudioSource components under _root, so
 * _root must be assigned before Start runs. Each one-shot method first asks AudioSwitch, which
 * compares GM.Instance._soundSwitch with 1, and plays nothing otherwise. Pot and shot sounds pick
 * a random clip from their loaded set on each call. Title alternates between fading the title
 * source in and fading it out on successive calls.
 */
using System.Collections;
using UnityEngine;

[DefaultExecutionOrder(-1)]
public sealed class AudioManager : MonoBehaviour
{
    public Transform _root { get; set; }
    public static AudioManager Instance => GetInstance();

    private const string TITLE_CHANGE = "TitleChange";
    private const int FPS = 20;
    private const char CERAMICS = 'C';
    private const char GLASS = 'G';
    private const char METAL = 'M';
    private const char PLASTIC = 'P';
    private const char WOOD = 'W';
    /// <summary>
    /// Row 0 holds the Plane folders and row 1 the Bullet folders. Columns 0 to 4 are Ceramics,
    /// Glass, Metal, Plastic and Wood, which is the order PotAudioPlay maps letters to.
    /// </summary>
    private readonly AudioClip[][][] _potAudioClipArray = new AudioClip[2][][] { new AudioClip[5][], new AudioClip[5][] };
    /// <summary>
    /// Subtracted once per fade frame and negated after each fade. The first Title call therefore
    /// raises volume by 0.05 per frame, 1.0 over 20 frames, and the next call lowers it by the same
    /// amount.
    /// </summary>
    private float _volumeStep = -.05f;
    private AudioClip[] _bulletAudioClip;
    private AudioSource _title;
    private AudioSource _buttonAudio;
    private AudioSource _start;
    private AudioSource _clear;
    private AudioSource _fail;
    private AudioSource _shoot;
    /// <summary>
    /// Loop counter kept as a field and shared by every TitleChange run, so a new Title call should
    /// wait until the previous 20-frame fade has finished.
    /// </summary>
    private int i;
    private static AudioManager _instance;

    private void Start()
    {
        _potAudioClipArray[0][0] = Resources.LoadAll<AudioClip>("Audio/Plane/Ceramics");
        _potAudioClipArray[0][1] = Resources.LoadAll<AudioClip>("Audio/Plane/Glass");
        _potAudioClipArray[0][2] = Resources.LoadAll<AudioClip>("Audio/Plane/Metal");
        _potAudioClipArray[0][3] = Resources.LoadAll<AudioClip>("Audio/Plane/Plastic");
        _potAudioClipArray[0][4] = Resources.LoadAll<AudioClip>("Audio/Plane/Wood");
        _potAudioClipArray[1][0] = Resources.LoadAll<AudioClip>("Audio/Bullet/Ceramics");
        _potAudioClipArray[1][1] = Resources.LoadAll<AudioClip>("Audio/Bullet/Glass");
        _potAudioClipArray[1][2] = Resources.LoadAll<AudioClip>("Audio/Bullet/Metal");
        _potAudioClipArray[1][3] = Resources.LoadAll<AudioClip>("Audio/Bullet/Plastic");
        _potAudioClipArray[1][4] = Resources.LoadAll<AudioClip>("Audio/Bullet/Wood");
        _bulletAudioClip = Resources.LoadAll<AudioClip>("Audio/Shoot");
        _title = _root.GetComponent<AudioSource>();
        _buttonAudio = _root.Find("Canvas").GetComponent<AudioSource>();
        _start = _root.Find("Main Camera").GetComponent<AudioSource>();
        _clear = _root.Find("Canvas/Clear").GetComponent<AudioSource>();
        _fail = _root.Find("Canvas/Fail").GetComponent<AudioSource>();
        _shoot = _root.Find("Player").GetComponent<AudioSource>();
    }

    public void Title()
    {
        // The string form of StartCoroutine finds the method by name, so TITLE_CHANGE must stay
        // equal to the TitleChange method name.
        StartCoroutine(TITLE_CHANGE);
    }

    private IEnumerator TitleChange()
    {
        // The source is started only when it is silent, at the beginning of a fade-in. The Stop
        // below runs only when a fade-out has brought the volume to exactly 0.
        if (_title.volume == 0)
        {
            _title.Play();
        }
        for (i = 0; i < FPS; i++)
        {
            _title.volume -= _volumeStep;
            yield return null;
        }
        if (_title.volume == 0)
        {
            _title.Stop();
        }
        _volumeStep = -_volumeStep;
        StopCoroutine(TITLE_CHANGE);
    }

    public void Button()
    {
        if (AudioSwitch())
        {
            _buttonAudio.Play();
        }
    }

    public void GameStart()
    {
        if (AudioSwitch())
        {
            _start.Play();
        }
    }

    public void Clear()
    {
        if (AudioSwitch())
        {
            _clear.Play();
        }
    }

    public void Over()
    {
        if (AudioSwitch())
        {
            _fail.Play();
        }
    }

    public void Shoot()
    {
        if (AudioSwitch())
        {
            _shoot.clip = _bulletAudioClip[Random.Range(0, _bulletAudioClip.Length)];
            _shoot.Play();
        }
    }

    public void PotAudioPlay(AudioSource audioSource, bool isPlane)
    {
        if (AudioSwitch())
        {
            // Only the first character of the source's object name selects the material. Any other
            // letter leaves the current clip in place and still plays it, and an empty name
            // throws.
            switch (audioSource.name[0])
            {
                case CERAMICS:
                    audioSource.clip = AudioClipGet(isPlane, 0);
                    break;

                case GLASS:
                    audioSource.clip = AudioClipGet(isPlane, 1);
                    break;

                case METAL:
                    audioSource.clip = AudioClipGet(isPlane, 2);
                    break;

                case PLASTIC:
                    audioSource.clip = AudioClipGet(isPlane, 3);
                    break;

                case WOOD:
                    audioSource.clip = AudioClipGet(isPlane, 4);
                    break;
            }
            audioSource.Play();
        }
    }

    private AudioClip AudioClipGet(bool isPlane, int index)
    {
        // Random.Range with int bounds excludes the upper bound, so every clip in the set can be
        // picked. An empty folder leaves a zero-length set that cannot be indexed.
        return isPlane ? _potAudioClipArray[0][index][Random.Range(0, _potAudioClipArray[0][index].Length)] : _potAudioClipArray[1][index][Random.Range(0, _potAudioClipArray[1][index].Length)];
    }

    private bool AudioSwitch()
    {
        return 1 == GM.Instance._soundSwitch;
    }

    private static AudioManager GetInstance()
    {
        if (null == _instance)
        {
            _instance = new GameObject(nameof(AudioManager)).AddComponent<AudioManager>();
        }
        return _instance;
    }
}
