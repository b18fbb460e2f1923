/*
 * Runs one game session as a singleton component. Start reads saved settings and checkpoint
 * progress from PlayerPrefs, loads bullet and stage prefabs from Resources, and builds per-stage
 * PotStage tables. Each frame, Update drives the player's shooting, relocks the pot counter after
 * a quiet spell and watches for a held Escape key. StageCreate instantiates a stage and advances
 * _stageIndex; StageClear schedules Create two seconds later, and running out of bullets schedules
 * Over three seconds later unless a clear cancels it. Bullets come from a per-type pool that
 * BulletGet draws from and that BulletCollection or BulletCollectionAll refill.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class GM : MonoBehaviour
{
    private Transform _transform;
    private GameObject _stage;
    private PotCount _potCount;
    /// <summary>
    /// Bullet prefabs loaded from Resources "Bullet". The pools below use the same index, so
    /// _bulletType must be a valid index into this array.
    /// </summary>
    private GameObject[] _bulletArray;
    private GameObject[] _stagePrefabArray;
    private GameObject _bullet;
    /// <summary>
    /// Idle bullets per type, parked at _magazinePosition and waiting for reuse; _bulletUsedList
    /// holds those currently handed out.
    /// </summary>
    private List<GameObject>[] _bulletBackList;
    private List<GameObject>[] _bulletUsedList;

    private int _scoreCount;
    private int _bulletCount;
    /// <summary>
    /// Points one past the stage now on screen, because StageCreate post-increments it after
    /// instantiating.
    /// </summary>
    private int _stageIndex;
    /// <summary>
    /// Frames counted since the last shot while unlocked and not reloading; Update relocks after
    /// 300 of them.
    /// </summary>
    private int _lockCount;

    /// <summary>
    /// Shared loop counter used by Start and BulletCollectionAll.
    /// </summary>
    private int i;
    private int _escapeCount;
    private float k;
    private static GM _instance;

    public WaitForSeconds _waitFor1S { get; set; } = new WaitForSeconds(1.0f);

    /// <summary>
    /// Fresh-save progress written by DataClear: 20 bullets, score 0, stage 0.
    /// </summary>
    private readonly int[] DEFAULT_INF = new int[] { 20, 0, 0 };
    /// <summary>
    /// Off-screen parking spot for pooled bullets.
    /// </summary>
    private readonly Vector3 _magazinePosition = new Vector3(0, -2, -25);


    private const string CREATE = "Create";
    private const string OVER = "Over";
    private const string GUIDE = "Guide";
    private const string SKIN_TYPE = "SkinType";
    private const string BULLET_TYPE = "BulletType";
    private const string AUDIO_SWITCH = "AudioSwitch";
    private const string BEST_SCORE = "BestScore";
    private const string BULLET_COUNT = "BulletCount";
    private const string SCORE_COUNT = "ScoreCount";
    private const string STAGE_COUNT = "StageCount";

    /// <summary>
    /// Checkpoint progress, mirrored in PlayerPrefs: [0] bullets, [1] score, [2] stage index saved
    /// at the checkpoint.
    /// </summary>
    public int[] _inf { get; set; } = new int[3];

    /// <summary>
    /// Reused parameter map for the analytics event sent by GA.
    /// </summary>
    private Dictionary<string, string> _dic = new Dictionary<string, string>(1);

    /// <summary>
    /// Replaced in Start by an array sized to the stage prefab count; StageData fills only some
    /// slots, and the rest stay null.
    /// </summary>
    private PotStage[][] _stageArray = new PotStage[5][];

    public Player _player { get; set; }

    /// <summary>
    /// 檢查教學是否結束
    /// </summary>
    public int _guide { get; set; }

    /// <summary>
    /// 罐子表面類型
    /// </summary>
    public int _skinType { get; set; }

    /// <summary>
    /// 玩家子彈類型
    /// </summary>
    public int _bulletType { get; set; }

    /// <summary>
    /// 音效開關
    /// </summary>
    public int _soundSwitch { get; set; }

    /// <summary>
    /// 最好紀錄
    /// </summary>
    public int _bestScore { get; set; }

    private int _addBullet = 8;
    private bool _isLocked = true;

    private void Start()
    {
        _transform = GetComponent<Transform>();

        // _root must already be assigned before Start runs, since the player is found under it.
        _player = _root.Find("Player").GetComponent<Player>();

        _guide = PlayerPrefs.GetInt(GUIDE, 0);
        _skinType = PlayerPrefs.GetInt(SKIN_TYPE, 0);
        // Default bullet type 5 needs at least six bullet prefabs for the pool lookups to stay in
        // range.
        _bulletType = PlayerPrefs.GetInt(BULLET_TYPE, 5);
        _soundSwitch = PlayerPrefs.GetInt(AUDIO_SWITCH, 1);
        _bestScore = PlayerPrefs.GetInt(BEST_SCORE, 0);
        _inf[0] = PlayerPrefs.GetInt(BULLET_COUNT, 0);
        _inf[1] = PlayerPrefs.GetInt(SCORE_COUNT, 0);
        _inf[2] = PlayerPrefs.GetInt(STAGE_COUNT, 0);

        _bulletArray = Resources.LoadAll<GameObject>("Bullet");
        _bulletBackList = new List<GameObject>[_bulletArray.Length];
        _bulletUsedList = new List<GameObject>[_bulletArray.Length];

        _stagePrefabArray = Resources.LoadAll<GameObject>("Stage");
        _stageArray = new PotStage[_stagePrefabArray.Length][];


        // Each bullet type gets an empty pair of lists; instances are created lazily by BulletGet.
        for (i = 0; i < _bulletArray.Length; i++)
        {
            _bulletBackList[i] = new List<GameObject>();
            _bulletUsedList[i] = new List<GameObject>();
        }

        // The highest slot StageData fills is 49, so at least 50 stage prefabs must be loaded.
        StageData();
    }

    private void Update()
    {
        _player.Shoot();

        #region === 解除鎖定 ===
        // Once a shot unlocks the pot counter, it locks again after more than 300 frames without
        // reloading. The count only advances while not reloading, and Shoot resets it.
        if (false == _isLocked)
        {
            if (false == _player._isReloading)
            {
                if (300 < ++_lockCount)
                {
                    _potCount.Lock(_isLocked = true);
                    _lockCount = 0;
                }
            }
        }
        #endregion

        #region === test ===
        if (Input.GetKey(KeyCode.Escape))
        {
            // The post-increment makes this fire on the 121st consecutive frame with Escape held.
            // It then restores every saved setting to its Start default and quits. Releasing the
            // key resets the count.
            if (_escapeCount++ == 120)
            {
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
        #endregion
    }

    #region === StageClear ===
    /// <summary>
    /// 過關
    /// </summary>
    public void StageClear()
    {
        UIManager.Instance.GG(true);
        AudioManager.Instance.Clear();

        // _stageIndex is one past the cleared stage, so this holds after clearing stages 4, 9, 14
        // and so on. In most of these cases the next stage is a checkpoint that adds bullets, so
        // the pending Over scheduled at zero bullets is cancelled. Otherwise it fires one second
        // after the next stage appears.
        if (0 == _stageIndex % 5)
        {
            CancelInvoke(OVER);
        }

        Invoke(CREATE, 2f);
    }
    #endregion

    #region === StageCreate ===
    /// <summary>
    /// 開啟下一關
    /// </summary>
    private void Create()
    {
        // _stageIndex already points at the next stage because StageCreate post-incremented it.
        StageCreate(_stageIndex);
    }

    /// <summary>
    /// 開啟指定關
    /// </summary>
    public void StageCreate(int stageIndex)
    {
        _stageIndex = stageIndex;

        // An index past the last prefab means every stage is done. The save resets to DEFAULT_INF
        // and the run ends.
        if (_stagePrefabArray.Length > _stageIndex)
        {
            if (_bestScore < _scoreCount)
            {
                PlayerPrefs.SetInt(BEST_SCORE, _bestScore = _scoreCount);
            }

            // Clearing reload and pooling every outstanding bullet happens before the old stage is
            // destroyed, so no live bullets carry into the new stage.
            _player._isReloading = false;
            BulletCollectionAll();

            if (null != _stage)
            {
                Destroy(_stage);
            }
            UIManager.Instance.StageUpdate(_stageIndex);
            // Checkpoints are indexes 5, 10 … 40. Each one saves progress including the bonus,
            // then grows the bonus by 2: index 5 adds 8 bullets, index 10 adds 10, and index 40
            // adds 22.
            if (0 < _stageIndex && 45 > _stageIndex && 0 == _stageIndex % 5)
            {
                DataSave(_bulletCount + _addBullet, _scoreCount, _stageIndex);
                _bulletCount += _addBullet;
                UIManager.Instance.BulletAdd(_addBullet);
                _addBullet += 2;
            }
            // The post-increment leaves _stageIndex one past this stage, which PotStageGet and
            // StageClear rely on.
            _stage = Instantiate(_stagePrefabArray[_stageIndex++], Vector3.zero, Quaternion.identity, _transform);
            _potCount = _stage.GetComponent<PotCount>();
        }
        else
        {
            DataClear();
            Over();
        }
    }
    #endregion

    #region === GA ===
    /// <summary>
    /// Reports the reached stage index as an analytics event. Over calls it before zeroing
    /// _stageIndex.
    /// </summary>
    private void GA()
    {
        _dic.Clear();
        _dic.Add("StageIndex", _stageIndex.ToString());
        Umeng.Analytics.Event("3", _dic);
    }
    #endregion


    #region === ScoreAdd ===
    /// <summary>
    /// 分數計算
    /// </summary>
    public void ScoreAdd(int addScore)
    {
        _scoreCount += addScore;
        UIManager.Instance.ScoreAdd(addScore);
    }

    /// <summary>
    /// 補正計算
    /// </summary>
    public void ExtraScore()
    {
        // Once() returns a ratio from the stage's pot counter. Exactly 1 gives 100 points, above
        // 0.75 gives 50, above 0.5 gives 30, and 0.5 or less gives nothing; for example, 0.8 falls
        // into the 50-point branch.
        k = _potCount.Once();

        if (1 == k)
        {
            UIManager.Instance.ExtraText(0);
            ScoreAdd(100);
        }
        else if (0.75f < k)
        {
            UIManager.Instance.ExtraText(1);
            ScoreAdd(50);
        }
        else if (0.5f < k)
        {
            UIManager.Instance.ExtraText(2);
            ScoreAdd(30);
        }
    }
    #endregion

    #region === BulletCountChange ===
    /// <summary>
    /// 擺在玩家射擊前
    /// </summary>
    public void BulletCountChange(bool isAdd, int count)
    {
        // Over is scheduled only when the count lands exactly on zero. StageClear can cancel it
        // within those three seconds.
        _bulletCount = isAdd ? _bulletCount + count : _bulletCount - count;
        BulletCountUpdate();

        if (0 == _bulletCount)
        {
            Invoke(OVER, 3F);
        }
    }

    public void BulletCountUpdate()
    {
        UIManager.Instance.BulletUpdate(_bulletCount);
    }

    public void BulletScoreReset()
    {
        // Restores the bullet and score counts saved at the last checkpoint and shows them.
        UIManager.Instance.BulletUpdate(_bulletCount = _inf[0]);
        UIManager.Instance.ScoreUpdate(_scoreCount = _inf[1]);
    }

    public void ScoreUpdate()
    {
        UIManager.Instance.ScoreUpdate(_scoreCount);
    }
    #endregion

    #region === BulletCheck ===
    /// <summary>
    /// 擺在玩家射擊前
    /// </summary>
    public bool BulletCheck()
    {
        // Callers check this before shooting so the count never drops below zero through Shoot.
        return 0 < _bulletCount;
    }
    #endregion

    #region === Over ===
    /// <summary>
    /// 遊戲結束
    /// </summary>
    public void Over()
    {
        // Runs before the reset so the event carries the stage reached.
        GA();

        if (null != _stage)
        {
            Destroy(_stage);
        }

        if (_bestScore < _scoreCount)
        {
            PlayerPrefs.SetInt(BEST_SCORE, _bestScore = _scoreCount);
        }

        BulletCollectionAll();

        UIManager.Instance.UIOver();

        // Zeroing _stageIndex and restoring the bonus to 8 make the next StageCreate start a fresh
        // progression.
        _stageIndex = _scoreCount = _bulletCount = 0;

        _addBullet = 8;
    }
    #endregion

    #region === Shoot ===
    /// <summary>
    /// 擺在玩家射擊時
    /// </summary>
    public void Shoot()
    {
        AudioManager.Instance.Shoot();
        BulletCountChange(false, 1);
        // Each shot unlocks the pot counter and restarts the 300-frame relock countdown in Update.
        _potCount.Lock(_isLocked = false);
        _lockCount = 0;
    }
    #endregion

    #region === Get Set ===
    public PotStage[] PotStageGet()
    {
        // Subtracts 1 because _stageIndex is already one past the current stage. The result is
        // null for stages StageData leaves unset.
        return _stageArray[_stageIndex - 1];
    }
    public Transform _root { get; set; }

    public static GM Instance
    {
        get
        {
            return GetInstance();
        }
    }

    /// <summary>
    /// Creates a new GameObject with a GM component if none is stored. Its Start then needs _root
    /// assigned before it runs.
    /// </summary>
    private static GM GetInstance()
    {
        if (null == _instance)
        {
            _instance = new GameObject("GM").AddComponent<GM>();
        }

        return _instance;
    }

    #region === SkinTypeChange ===
    public void SkinTypeChange(int skinType)
    {
        PlayerPrefs.SetInt(SKIN_TYPE, _skinType = skinType);
    }
    #endregion

    #region === BulletTypeChange ===
    public void BulletTypeChange(int bulletType)
    {
        PlayerPrefs.SetInt(BULLET_TYPE, _bulletType = bulletType);
    }
    #endregion

    #region === SoundSwitchChange ===
    public void SoundSwitchChange(int soundSwitch)
    {
        PlayerPrefs.SetInt(AUDIO_SWITCH, _soundSwitch = soundSwitch);
    }
    #endregion

    #region === BulletGet ===
    /// <summary>
    /// 取得子彈實例
    /// </summary>
    public GameObject BulletGet()
    {
        // Reuses the most recently returned idle bullet when one exists, otherwise instantiates a
        // new one under this object at Vector3.down. Either way it is recorded as in use.
        if (0 == _bulletBackList[_bulletType].Count)
        {
            _bullet = Instantiate(_bulletArray[_bulletType], Vector3.down, Quaternion.identity, transform);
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
    #endregion

    #region === BulletCollection ===
    /// <summary>
    /// 回收子彈實例
    /// </summary>
    /// <param name="bullet"></param>
    public void BulletCollection(GameObject bullet)
    {
        // Makes the bullet kinematic and gravity-free so it stays still at the magazine position
        // until reused.
        bullet.GetComponent<Rigidbody>().useGravity = false;
        bullet.GetComponent<Rigidbody>().isKinematic = true;
        bullet.transform.position = _magazinePosition;
        // Only the current _bulletType lists are touched, so the bullet should belong to that
        // type.
        _bulletBackList[_bulletType].Add(bullet);
        _bulletUsedList[_bulletType].Remove(bullet);
    }
    #endregion

    #region === BulletCollectionAll ===
    /// <summary>
    /// 全部回收子彈實例
    /// </summary>
    public void BulletCollectionAll()
    {
        // Parks every in-use bullet of the current type and moves it to the idle list. The used
        // list is cleared once afterwards rather than removing entries during the loop.
        for (i = 0; i < _bulletUsedList[_bulletType].Count; i++)
        {
            _bulletUsedList[_bulletType][i].GetComponent<Rigidbody>().useGravity = false;
            _bulletUsedList[_bulletType][i].GetComponent<Rigidbody>().isKinematic = true;
            _bulletUsedList[_bulletType][i].transform.position = _magazinePosition;
            _bulletBackList[_bulletType].Add(_bulletUsedList[_bulletType][i]);
        }

        _bulletUsedList[_bulletType].Clear();
    }
    #endregion
    #endregion
    #region === DataManager ===
    #region === DataSave ===
    /// <summary>
    /// 儲存玩家進度
    /// </summary>
    public void DataSave(int bulletCount, int scoreCount, int stageIndex)
    {
        // Each value goes to both _inf and PlayerPrefs, so in-memory and saved progress stay
        // equal.
        PlayerPrefs.SetInt(BULLET_COUNT, _inf[0] = bulletCount);
        PlayerPrefs.SetInt(SCORE_COUNT, _inf[1] = scoreCount);
        PlayerPrefs.SetInt(STAGE_COUNT, _inf[2] = stageIndex);
    }
    #endregion

    #region === DataClear ===
    /// <summary>
    /// 清除玩家存檔
    /// </summary>
    public void DataClear()
    {
        DataSave(DEFAULT_INF[0], DEFAULT_INF[1], DEFAULT_INF[2]);
    }
    #endregion

    #region === StageData ===
    /// <summary>
    /// 關卡資訊
    /// </summary>
    private void StageData()
    {
        #region === stageArrays ===
        // Each stage with moving parts gets one or more PotStage entries, read back through
        // PotStageGet. The slot number is the stage's zero-based prefab index.
        _stageArray[4] = new PotStage[1]
        {
            new PotStage(false, 2, -2, 0, 0, 0, 0, 300)
        };
        _stageArray[12] = new PotStage[1]
        {
            new PotStage(false, 1, -1, 0, 0, 0, 0, 180)
        };
        _stageArray[14] = new PotStage[1]
        {
            new PotStage(false, -3, 3, 0, 0, 0, 0, 240)
        };
        _stageArray[20] = new PotStage[1]
        {
            new PotStage(false, 0, 0, 0, 4, 0, 0, 210)
        };
        _stageArray[25] = new PotStage[1]
        {
            new PotStage(false, 0, 0, 4, 1, 0, 0, 135)
        };
        _stageArray[26] = new PotStage[1]
        {
            new PotStage(false, 0.75f, -0.75f, 0, 0, 0, 0, 120)
        };
        _stageArray[29] = new PotStage[1]
        {
            new PotStage(false, -3, 3, 0, 0, 0, 0, 360)
        };
        _stageArray[30] = new PotStage[1]
        {
            new PotStage(false, 1.5f, -1.5f, 0, 0, 0, 0, 120)
        };
        _stageArray[32] = new PotStage[2]
        {
            new PotStage(false, 2, -2, 0, 0, 0, 0, 210),
            new PotStage(false, 0, 0, 0.45f, 3.45f, 0, 0, 180)
        };
        _stageArray[33] = new PotStage[2]
        {
            new PotStage(false, -2, 2, 0, 0, 0, 0, 180),
            new PotStage(false, 1.75f, -1.75f, 0, 0, 0, 0, 180)
        };
        _stageArray[35] = new PotStage[2]
        {
            new PotStage(false, 1.5f, -1.25f, 0, 0, 0, 0, 90),
            new PotStage(false, -1, 1, 0, 0, 0, 0, 180)
        };
        _stageArray[36] = new PotStage[2]
        {
            new PotStage(false, 0, 0, 0, 3, 0, 0, 180),
            new PotStage(false, 0, 0, 3, 0, 0, 0, 180)
        };
        _stageArray[37] = new PotStage[4]
        {
            new PotStage(false, 0, 0, 4.5f, 5.5f, 0, 0, 100),
            new PotStage(false, 0, 0, 3.5f, 2.5f, 0, 0, 100),
            new PotStage(false, -0.35f, -1.35f, 0, 0, 0, 0, 100),
            new PotStage(false, 0.65f, 1.65f, 0, 0, 0, 0, 100)
        };
        _stageArray[38] = new PotStage[2]
        {
            new PotStage(false, 2, -2, 0, 2, 0, 0, 180),
            new PotStage(false, -2, 2, 0, 2, 0, 0, 180)
        };
        _stageArray[39] = new PotStage[3]
        {
            new PotStage(false, 1.35f, -1.35f, 0, 0, 0, 0, 120),
            new PotStage(false, 0, -2.35f, 0, 0, 0, 0, 180),
            new PotStage(false, 0, 2.35f, 0, 0, 0, 0, 180)
        };
        _stageArray[40] = new PotStage[1]
        {
            new PotStage(false, -2, 2, 0, 0, -2, 2, 240)
        };
        _stageArray[41] = new PotStage[3]
        {
            new PotStage(false, -0.75f, 0.75f, 0, 0, 0, 0, 180),
            new PotStage(false, -2, 2, 0, 0, 0, 0, 180),
            new PotStage(false, 1.75f, -1.75f, 0, 0, 0, 0, 180)
        };
        _stageArray[42] = new PotStage[2]
        {
            new PotStage(false, 0, 0, 0, 3, 0, 0, 90),
            new PotStage(false, 0, 0, 3, 0, 0, 0, 180)
        };
        _stageArray[43] = new PotStage[2]
        {
            new PotStage(false, -2, 2, 0, 0, 0, 0, 240),
            new PotStage(false, -1, 1, 0, 0, 0, 0, 120)
        };
        _stageArray[44] = new PotStage[2]
        {
            new PotStage(false, -0.6f, -2.2f, 0, 0, 0, 0, 75),
            new PotStage(false, 0.6f, 2.2f, 0, 0, 0, 0, 75)
        };
        _stageArray[45] = new PotStage[2]
        {
            new PotStage(false, 1.5f, -0.15f, 0, 0, 0, 0, 60),
            new PotStage(false, -1.5f, 0.15f, 0, 0, 0, 0, 60)
        };
        _stageArray[46] = new PotStage[2]
        {
            new PotStage(true, -7, 0, 0, 0, 0, 0, 210),
            new PotStage(true, 0, 7, 0, 0, 0, 0, 210)
        };
        _stageArray[47] = new PotStage[4]
        {
            new PotStage(true, 0, 0, 0, 0, -1.55f, 1.55f, 240),
            new PotStage(true, 2.15f, -2.15f, 0, 0, 0, 0, 240),
            new PotStage(true, 0, 0, 0, 0, 1.55f, -1.55f, 240),
            new PotStage(true, -2.15f, 2.15f, 0, 0, 0, 0, 240)
        };
        _stageArray[48] = new PotStage[2]
        {
            new PotStage(false, 0, 0, 0, 2, 0, 0, 120),
            new PotStage(false, 0, 0, 2, 0, 0, 0, 120)
        };
        _stageArray[49] = new PotStage[8]
        {
            new PotStage(false, -7, 7, 0, 0, 0, 0, 750),
            new PotStage(false, 7, -7, 0, 0, 0, 0, 750),
            new PotStage(false, 0, 0, 0.45f, 3.45f, 0, 0, 240),
            new PotStage(true, -5, -3, 0, 0, 0, 0, 120),
            new PotStage(true, -3, -1, 0, 0, 0, 0, 120),
            new PotStage(true, -1, 1, 0, 0, 0, 0, 120),
            new PotStage(true, 1, 3, 0, 0, 0, 0, 120),
            new PotStage(true, 3, 5, 0, 0, 0, 0, 120)
        };
        #endregion
    }
    #endregion
    #endregion
}
