/*
 * Holds persisted settings and progress, loaded art and audio, a per-type bullet pool and the
 * per-stage PotStage table, all through one lazily created DataManager instance. Awake reads each
 * setting from PlayerPrefs with a default, then loads Resources before building the pool lists and
 * the stage table, whose sizes come from the loaded prefab counts. Setters write the cached field
 * and PlayerPrefs in one expression so the two stay equal. Bullets move between an idle list and
 * an in-use list for the current _bulletType. Holding Escape long enough restores every saved key
 * to its default and quits.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class DataManager : MonoBehaviour
{
    public Transform _root { get; set; }
    /// <summary>
    /// Replaced in Awake by an array with one slot per stage prefab. StageData fills only some
    /// slots, so the rest stay null.
    /// </summary>
    public PotStage[][] _stageArray { get; set; } = new PotStage[5][];
    /// <summary>
    /// Same layout as AudioManager's clip table: row 0 is Plane and row 1 is Bullet, with columns
    /// Ceramics, Glass, Metal, Plastic and Wood.
    /// </summary>
    public AudioClip[][][] _potAudioClipArray { get; set; } = new AudioClip[2][][] { new AudioClip[5][], new AudioClip[5][] };
    public Sprite[] _bgArray { get; set; }
    public Sprite[] _planeArray { get; set; }
    public GameObject[] _bulletArray { get; set; }
    public GameObject[] _stagePrefabArray { get; set; }
    public AudioClip[] _bulletAudioClip { get; set; }
    public int _guide { get; set; }
    public int _skinType { get; set; }
    public int _bulletType { get; set; }
    public int _soundSwitch { get; set; }
    public int _bestScore { get; set; }
    /// <summary>
    /// Index 0 is the saved bullet count, 1 the score count and 2 the stage index, mirrored to
    /// BULLET_COUNT, SCORE_COUNT and STAGE_COUNT by DataSave.
    /// </summary>
    public int[] _inf { get; set; } = new int[3];
    public static DataManager Instance => GetInstance();

    public const string GUIDE = "Guide";
    public const string SKIN_TYPE = "SkinType";
    public const string BULLET_TYPE = "BulletType";
    public const string AUDIO_SWITCH = "AudioSwitch";
    public const string BEST_SCORE = "BestScore";
    public const string BULLET_COUNT = "BulletCount";
    public const string SCORE_COUNT = "ScoreCount";
    public const string STAGE_COUNT = "StageCount";
    /// <summary>
    /// Values DataClear writes into _inf and PlayerPrefs: 20 bullets, score 0, stage 0.
    /// </summary>
    private readonly int[] DEFAULT_INF = new int[] { 20, 0, 0 };
    public readonly Vector3 _bulletStartPosition = new Vector3(0, 2.5f, -14);
    /// <summary>
    /// Parking spot for bullets returned to the pool, where their physics is frozen so they stay
    /// put.
    /// </summary>
    private readonly Vector3 _magazinePosition = new Vector3(0, -2f, -25);
    private GameObject _bullet;
    /// <summary>
    /// Per bullet type, _bulletBackList holds idle bullets and _bulletUsedList holds those handed
    /// out. BulletGet and the collection methods move bullets between the two lists.
    /// </summary>
    private List<GameObject>[] _bulletBackList;
    private List<GameObject>[] _bulletUsedList;
    private int i;
    private int _escapeCount;
    private static DataManager _instance;

    private void Awake()
    {
        _guide = PlayerPrefs.GetInt(GUIDE, 0);
        _skinType = PlayerPrefs.GetInt(SKIN_TYPE, 0);
        // The default 5 is used directly as an index into _bulletArray and the pool lists, so the
        // Bullet folder needs at least six prefabs.
        _bulletType = PlayerPrefs.GetInt(BULLET_TYPE, 5);
        _soundSwitch = PlayerPrefs.GetInt(AUDIO_SWITCH, 1);
        _bestScore = PlayerPrefs.GetInt(BEST_SCORE, 0);
        _inf[0] = PlayerPrefs.GetInt(BULLET_COUNT, 0);
        _inf[1] = PlayerPrefs.GetInt(SCORE_COUNT, 0);
        _inf[2] = PlayerPrefs.GetInt(STAGE_COUNT, 0);
        _bulletArray = Resources.LoadAll<GameObject>("Bullet");
        _bgArray = Resources.LoadAll<Sprite>("BG");
        _planeArray = Resources.LoadAll<Sprite>("Plane");
        _bulletBackList = new List<GameObject>[_bulletArray.Length];
        _bulletUsedList = new List<GameObject>[_bulletArray.Length];
        _stagePrefabArray = Resources.LoadAll<GameObject>("Stage");
        // StageData writes up to index 49, so at least 50 stage prefabs must load or Awake throws.
        _stageArray = new PotStage[_stagePrefabArray.Length][];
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
        for (i = 0; i < _bulletArray.Length; i++)
        {
            _bulletBackList[i] = new List<GameObject>();
            _bulletUsedList[i] = new List<GameObject>();
        }
        StageData();
    }

    private void Update()
    {
        if(Input.GetKey(KeyCode.Escape))
        {
            // The post-increment compares the old count, so the reset fires on the 121st
            // consecutive frame with Escape held. Releasing the key sets the count back to 0.
            if(_escapeCount++ == 120)
            {
                // Writes the same defaults Awake falls back to. The cached fields are left
                // unchanged because the application quits right after.
                PlayerPrefs.SetInt(GUIDE, 0);
                PlayerPrefs.SetInt(SKIN_TYPE, 0);
                PlayerPrefs.SetInt(BULLET_TYPE, 5);
                PlayerPrefs.SetInt(AUDIO_SWITCH, 1);
                PlayerPrefs.SetInt(BEST_SCORE, 0);
                PlayerPrefs.SetInt(BULLET_COUNT, 0);
                PlayerPrefs.SetInt(SCORE_COUNT, 0);
                PlayerPrefs.SetInt(STAGE_COUNT, 0);
                Debug.LogWarning("Quit");
                Application.Quit();
            }
        }
        else
        {
            _escapeCount = 0;
        }
    }

    public void BestScoreSave(int score)
    {
        // Only a strictly greater score is saved; an equal score writes nothing.
        if (_bestScore < score)
        {
            PlayerPrefs.SetInt(BEST_SCORE, _bestScore = score);
        }
    }

    public void SkinTypeChange(int skinType)
    {
        PlayerPrefs.SetInt(SKIN_TYPE, _skinType = skinType);
    }

    public void BulletTypeChange(int bulletType)
    {
        PlayerPrefs.SetInt(BULLET_TYPE, _bulletType = bulletType);
    }

    public void SoundSwitchChange(int soundSwitch)
    {
        PlayerPrefs.SetInt(AUDIO_SWITCH, _soundSwitch = soundSwitch);
    }

    public GameObject BulletGet()
    {
        // With no idle bullet of the current type, a new one is instantiated under this object at
        // the start position. Otherwise the last idle bullet is reused, so the idle list behaves
        // as a stack.
        if (0 == _bulletBackList[_bulletType].Count)
        {
            _bullet = Instantiate(_bulletArray[_bulletType], _bulletStartPosition, Quaternion.identity, transform);
            _bulletUsedList[_bulletType].Add(_bullet);
        }
        else
        {
            _bullet = _bulletBackList[_bulletType][_bulletBackList[_bulletType].Count - 1];
            _bulletBackList[_bulletType].Remove(_bullet);
            _bulletUsedList[_bulletType].Add(_bullet);
        }
        return _bullet;
    }

    public void BulletCollection(GameObject bullet)
    {
        // Turning gravity off and making the body kinematic keeps the bullet from falling or being
        // pushed at the parking spot until Bullet.Fire turns physics back on.
        bullet.GetComponent<Rigidbody>().useGravity = false;
        bullet.GetComponent<Rigidbody>().isKinematic = true;
        bullet.transform.position = _magazinePosition;
        // The bullet is filed under the current _bulletType, so _bulletType should stay unchanged
        // while bullets of that type are out.
        _bulletBackList[_bulletType].Add(bullet);
        _bulletUsedList[_bulletType].Remove(bullet);
    }

    public void BulletCollectionAll()
    {
        for (i = 0; i < _bulletUsedList[_bulletType].Count; i++)
        {
            _bulletUsedList[_bulletType][i].GetComponent<Rigidbody>().useGravity = false;
            _bulletUsedList[_bulletType][i].GetComponent<Rigidbody>().isKinematic = true;
            _bulletUsedList[_bulletType][i].transform.position = _magazinePosition;
            _bulletBackList[_bulletType].Add(_bulletUsedList[_bulletType][i]);
        }
        // Cleared once after the loop rather than removing items inside it, which keeps the loop's
        // indexes stable.
        _bulletUsedList[_bulletType].Clear();
    }

    public void Over(int score)
    {
        if (_bestScore < score)
        {
            PlayerPrefs.SetInt(BEST_SCORE, _bestScore = score);
        }
        // Every bullet still out is returned to the pool after the best-score check.
        BulletCollectionAll();
    }

    private void StageData()
    {
        // Slots not listed here stay null. Each listed entry holds one to eight PotStage values,
        // whose arguments are passed positionally as they stand.
        _stageArray[4] = new PotStage[1] { new PotStage(false, 2, -2, 0, 0, 0, 0, 300) };
        _stageArray[12] = new PotStage[1] { new PotStage(false, 1, -1, 0, 0, 0, 0, 180) };
        _stageArray[14] = new PotStage[1] { new PotStage(false, -3, 3, 0, 0, 0, 0, 240) };
        _stageArray[20] = new PotStage[1] { new PotStage(false, 0, 0, 0, 4, 0, 0, 210) };
        _stageArray[25] = new PotStage[1] { new PotStage(false, 0, 0, 4, 1, 0, 0, 135) };
        _stageArray[26] = new PotStage[1] { new PotStage(false, .75f, -.75f, 0, 0, 0, 0, 120) };
        _stageArray[29] = new PotStage[1] { new PotStage(false, -3, 3, 0, 0, 0, 0, 360) };
        _stageArray[30] = new PotStage[1] { new PotStage(false, 1.5f, -1.5f, 0, 0, 0, 0, 120) };
        _stageArray[32] = new PotStage[2] { new PotStage(false, 2, -2, 0, 0, 0, 0, 210), new PotStage(false, 0, 0, .45f, 3.45f, 0, 0, 180) };
        _stageArray[33] = new PotStage[2] { new PotStage(false, -2, 2, 0, 0, 0, 0, 180), new PotStage(false, 1.75f, -1.75f, 0, 0, 0, 0, 180) };
        _stageArray[35] = new PotStage[2] { new PotStage(false, 1.5f, -1.25f, 0, 0, 0, 0, 90), new PotStage(false, -1, 1, 0, 0, 0, 0, 180) };
        _stageArray[36] = new PotStage[2] { new PotStage(false, 0, 0, 0, 3, 0, 0, 180), new PotStage(false, 0, 0, 3, 0, 0, 0, 180) };
        _stageArray[37] = new PotStage[4] { new PotStage(false, 0, 0, 4.5f, 5.5f, 0, 0, 100), new PotStage(false, 0, 0, 3.5f, 2.5f, 0, 0, 100), new PotStage(false, -.35f, -1.35f, 0, 0, 0, 0, 100), new PotStage(false, .65f, 1.65f, 0, 0, 0, 0, 100) };
        _stageArray[38] = new PotStage[2] { new PotStage(false, 2, -2, 0, 2, 0, 0, 180), new PotStage(false, -2, 2, 0, 2, 0, 0, 180) };
        _stageArray[39] = new PotStage[3] { new PotStage(false, 1.35f, -1.35f, 0, 0, 0, 0, 120), new PotStage(false, 0, -2.35f, 0, 0, 0, 0, 180), new PotStage(false, 0, 2.35f, 0, 0, 0, 0, 180) };
        _stageArray[40] = new PotStage[1] { new PotStage(false, -2, 2, 0, 0, -2, 2, 240) };
        _stageArray[41] = new PotStage[3] { new PotStage(false, -.75f, .75f, 0, 0, 0, 0, 180), new PotStage(false, -2, 2, 0, 0, 0, 0, 180), new PotStage(false, 1.75f, -1.75f, 0, 0, 0, 0, 180) };
        _stageArray[42] = new PotStage[2] { new PotStage(false, 0, 0, 0, 3, 0, 0, 90), new PotStage(false, 0, 0, 3, 0, 0, 0, 180) };
        _stageArray[43] = new PotStage[2] { new PotStage(false, -2, 2, 0, 0, 0, 0, 240), new PotStage(false, -1, 1, 0, 0, 0, 0, 120) };
        _stageArray[44] = new PotStage[2] { new PotStage(false, -.6f, -2.2f, 0, 0, 0, 0, 75), new PotStage(false, .6f, 2.2f, 0, 0, 0, 0, 75) };
        _stageArray[45] = new PotStage[2] { new PotStage(false, 1.5f, -.15f, 0, 0, 0, 0, 60), new PotStage(false, -1.5f, .15f, 0, 0, 0, 0, 60) };
        _stageArray[46] = new PotStage[2] { new PotStage(true, -7, 0, 0, 0, 0, 0, 210), new PotStage(true, 0, 7, 0, 0, 0, 0, 210) };
        _stageArray[47] = new PotStage[4] { new PotStage(true, 0, 0, 0, 0, -1.55f, 1.55f, 240), new PotStage(true, 2.15f, -2.15f, 0, 0, 0, 0, 240), new PotStage(true, 0, 0, 0, 0, 1.55f, -1.55f, 240), new PotStage(true, -2.15f, 2.15f, 0, 0, 0, 0, 240) };
        _stageArray[48] = new PotStage[2] { new PotStage(false, 0, 0, 0, 2, 0, 0, 120), new PotStage(false, 0, 0, 2, 0, 0, 0, 120) };
        _stageArray[49] = new PotStage[8] { new PotStage(false, -7, 7, 0, 0, 0, 0, 750), new PotStage(false, 7, -7, 0, 0, 0, 0, 750), new PotStage(false, 0, 0, .45f, 3.45f, 0, 0, 240), new PotStage(true, -5, -3, 0, 0, 0, 0, 120), new PotStage(true, -3, -1, 0, 0, 0, 0, 120), new PotStage(true, -1, 1, 0, 0, 0, 0, 120), new PotStage(true, 1, 3, 0, 0, 0, 0, 120), new PotStage(true, 3, 5, 0, 0, 0, 0, 120) };
    }

    /// <summary>
    /// Each value is stored in _inf and in PlayerPrefs in the same expression, in the same index
    /// order as _inf.
    /// </summary>
    public void DataSave(int bulletCount, int scoreCount, int stageIndex)
    {
        PlayerPrefs.SetInt(BULLET_COUNT, _inf[0] = bulletCount);
        PlayerPrefs.SetInt(SCORE_COUNT, _inf[1] = scoreCount);
        PlayerPrefs.SetInt(STAGE_COUNT, _inf[2] = stageIndex);
    }

    public void DataClear()
    {
        DataSave(DEFAULT_INF[0], DEFAULT_INF[1], DEFAULT_INF[2]);
    }

    /// <summary>
    /// Creates a new GameObject carrying the component on first access when none is cached; later
    /// calls return that same instance.
    /// </summary>
    private static DataManager GetInstance()
    {
        if (null == _instance)
        {
            _instance = new GameObject(nameof(DataManager)).AddComponent<DataManager>();
        }
        return _instance;
    }
}
