/*
 * Drives the menu and in-game UI of a catapult-style game: it finds scene objects under _root in
 * Start, fits the camera and menu positions to the screen's aspect ratio, binds every
 * ButtonEnhanced to a handler, and then shows the title menu. Starting a run slides the menu out
 * with the UIMove components, lowers the camera over about 90 frames, slides the in-game HUD in
 * and asks GM to build a stage. The game side calls back into the public methods to update
 * counters, fly score popups, show clear or fail banners and return to the menu. Shared state
 * includes the _i/_j loop counters, the _temp vectors and the two panel-open flags, so these
 * methods assume single-threaded Unity calls. _root must be assigned before Start runs, because
 * every lookup goes through it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class UIManager : MonoBehaviour
{
    private static UIManager _instance;
    public Transform _root { get; set; }

    private const string START = "GameStart";
    private const string OVER = "Over";
    private const string STAGE_CLEAR = "StageClear";
    private const string EXTRA = "Extra";
    private const string ID0 = "0";
    private const string ID1 = "1";
    private const string BULLET_TYPE = "bulletType";
    private ButtonEnhanced[] _buttonArray;
    private UIMove[] _moveArray;
    private Sprite[] _bgArray;
    private Sprite[] _planeArray;

    /// <summary>
    /// Indexed by the type argument of ExtraText, so valid types are 0 to 2.
    /// </summary>
    private readonly string[] _extraScoreText = new string[]{ "Perfect","Excellent","Well Done" };

    private readonly int[] FOV = new int[] { 72, 48 };
    private readonly Vector3[] WEAPON_POSITION = new Vector3[] { new Vector3(0, 2.73f, -14.1f), new Vector3(0, 2.94f, -14.04f) };
    /// <summary>
    /// Positions for each UIMove, indexed in parallel with _moveArray: DEFAULT is where an element
    /// rests off its shown place, and TARGET is where it slides to when shown. These arrays are
    /// readonly only as references, because CameraFixed overwrites entries 0, 1 and 20 (and target
    /// 19) for some aspect ratios.
    /// </summary>
    private readonly float[] UI_MOVE_DEFAULT = new float[] { -975, 1280, 590, -650, -650, -650, -650, 650, 650, 650, 650, 650, 650, 650, 650, 700, -590, -750, -620, 1010, 1280 };
    private readonly float[] UI_MOVE_TARGET = new float[] { -800, -400, 440, -400, -400, -400, -400, 400, 400, 400, 400, 400, 400, 400, 400, 400, -440, -400, -420, 660, -600 };
    private readonly float[] CAMERA_Y = new float[] { 23.8f, 29.3f };
    /// <summary>
    /// Row 0 holds the replacements for tall screens and row 1 those for wide screens; columns map
    /// to move elements 0, 1 and 20.
    /// </summary>
    private readonly float[][] UI_MOVE_DEFAULT_OFFSET = new float[][] { new float[] { -1185, 1195, 1195 }, new float[] { -735, 745, 745 } };
    private readonly float[][] UI_MOVE_TARGET_OFFSET = new float[][] { new float[] { -1009f, -600, -800 }, new float[] { -560, -300, -500 } };
    /// <summary>
    /// Menu camera height; CameraFixed may replace it with one of the CAMERA_Y values before the
    /// descent speed is computed.
    /// </summary>
    private float _cameraY = 26.8f;
    private const float CAMERA_TARGET_Y = 3.3f;
    private const float CAMERA_MOVE_FPS = 90;
    private float _cameraSpeed;
    /// <summary>
    /// Off-screen position for the selection marker while no selection panel is open.
    /// </summary>
    private readonly Vector3 _hide = new Vector3(-1000, 0);
    /// <summary>
    /// Stacked y positions the skin (3) and bullet (7) buttons slide to when their panel opens,
    /// filled in Start.
    /// </summary>
    private readonly float[] _skinMoveTarget = new float[3];
    private readonly float[] _bulletMoveTarget = new float[7];
    private Transform _cameraT;
    private Transform _weaponT;
    private Transform _selectT;
    private readonly Image[][] _imageArray = new Image[][] { new Image[3], new Image[7] };//skin bullet
    private bool _button6State;
    private bool _button14State;
    private Image _image6;
    private Image _image14;
    private Image _soundOff;
    private Text _fpsCount;
    private Text _bestScoreCount;
    private Text _scoreCount;
    private Text _bulletCount;
    private Text _stageCount;
    private Text _potCount;
    private Text _extra;
    private Transform _clearT;
    private Transform _failT;
    /// <summary>
    /// Indexed [light][skinType]: row 0 colours Light0 and row 1 colours Light1 for each of the
    /// three skins.
    /// </summary>
    private readonly Color[][] _lightColorArray = new Color[][] { new Color[]{new Color(0.847f,1,1),new Color(0.906f, 0.859f, 0.859f),new Color(0.965f, 0.984f, 0.812f)},
                                                                new Color[]{new Color(0.000f,0.616f,1),new Color(0.263f, 0.267f, 0.294f),new Color(0.016f, 0.537f, 0.584f)} };
    private SpriteRenderer _bgSprite;
    private SpriteRenderer _planeSprite;
    private readonly Light[] _lightArray = new Light[2];
    private readonly GameObject[] _reflectionArray = new GameObject[3];
    private readonly Color[] _tableColor = new Color[]{new Color(0.035f,0.082f,0.247f), new Color(0.133f,0.101f,0.105f), new Color(0f,0.541f,0.455f) };
    private readonly MeshRenderer[] _tableMeshRendererArray = new MeshRenderer[3];
    private Material[] _tableMaterialArray = new Material[3];
    private readonly Sprite[][] _weaponSkinArray = new Sprite[3][];
    private readonly SpriteRenderer[] _weaponRendererArray = new SpriteRenderer[3];

    private UIBulletAdd _bulletAdd;
    /// <summary>
    /// Pool of score popups: list 0 holds idle ones and list 1 holds those in flight toward the
    /// score counter.
    /// </summary>
    private List<UIScore> _uiScoreList0 = new List<UIScore>();
    private List<UIScore> _uiScoreList1 = new List<UIScore>();
    private Vector3 _tempP;
    private Vector3 _tempS;
    /// <summary>
    /// Shared loop counters used by several methods and coroutines.
    /// </summary>
    private int i;
    private int j;
    private Dictionary<string, string> _gaDic = new Dictionary<string, string>(1);

    private void Update()
    {
        // Escape makes the frame-rate readout visible and starts another FPS coroutine.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            _fpsCount.color = Color.white;
            StartCoroutine(FPS());
        }
    }

    private void Start()
    {
        _bgArray = Resources.LoadAll<Sprite>("BG");
        _planeArray = Resources.LoadAll<Sprite>("Plane");

        // CameraFixed needs _cameraT and _weaponT, so those two lookups must come before it.
        _cameraT = _root.Find("Main Camera");
        _weaponT = _root.Find("Catapult0");
        CameraFixed();
        _selectT = _root.Find("Canvas/Select");
        // Both arrays come back in hierarchy order, and every hard-coded index in this class
        // depends on that order.
        _buttonArray = _root.Find("Canvas").GetComponentsInChildren<ButtonEnhanced>();
        _moveArray = _root.Find("Canvas").GetComponentsInChildren<UIMove>();

        ButtonBind();

        for (i = 0; i < _skinMoveTarget.Length; i++)
        {
            // Each skin button stacks 140 units above the previous one, starting from button 3's
            // resting y; for example, a resting y of -650 gives targets -510, -370 and -230.
            _skinMoveTarget[i] = _buttonArray[3].transform.localPosition.y + 140 * (i + 1);
        }
        for (i = 0; i < _bulletMoveTarget.Length; i++)
        {
            _bulletMoveTarget[i] = _buttonArray[14].transform.localPosition.y + 140 * (i + 1);
        }
        for (i = 0; i < _imageArray[0].Length; i++)
        {
            // Buttons 3 to 5 are the skin choices and buttons 7 to 13 the bullet choices; their
            // Image components are tinted gray or white to mark the current choice.
            _imageArray[0][i] = _buttonArray[i + 3].GetComponent<Image>();
        }
        for (i = 0; i < _imageArray[1].Length; i++)
        {
            _imageArray[1][i] = _buttonArray[i + 7].GetComponent<Image>();
        }
        _image6 = _buttonArray[6].GetComponent<Image>();
        _image14 = _buttonArray[14].GetComponent<Image>();
        _soundOff = _root.Find("Canvas/Button2/Sound").GetComponent<Image>();

        _fpsCount = _root.Find("Canvas/FPSCount").GetComponent<Text>();
        _bestScoreCount = _root.Find("Canvas/Button1/BestScoreCount").GetComponent<Text>();
        _scoreCount = _root.Find("Canvas/ScoreCount").GetComponent<Text>();
        _bulletCount = _root.Find("Canvas/Bullet/BulletCount").GetComponent<Text>();
        _stageCount = _root.Find("Canvas/Stage/StageCount").GetComponent<Text>();
        _potCount = _root.Find("Canvas/Bullet/PotCount").GetComponent<Text>();
        _extra = _root.Find("Canvas/Extra").GetComponent<Text>();
        _clearT = _root.Find("Canvas/Clear");
        _failT = _root.Find("Canvas/Fail");

        _lightArray[0] = _root.Find("Light0").GetComponent<Light>();
        _lightArray[1] = _root.Find("Light1").GetComponent<Light>();

        for (i = 0; i < _reflectionArray.Length; i++)
        {
            _reflectionArray[i] = _root.Find("Reflection" + i).gameObject;
        }
        for (i = 0; i < _tableMeshRendererArray.Length; i++)
        {
            _tableMeshRendererArray[i] = _root.Find("Table" + i).GetComponent<MeshRenderer>();
        }
        // LoadAll returns the materials in the folder's order, and SelectSkin indexes the result
        // by skinType.
        _tableMaterialArray = Resources.LoadAll<Material>("Materials");

        for (i = 0; i < _weaponSkinArray.Length; i++)
        {
            _weaponSkinArray[i] = Resources.LoadAll<Sprite>("WeaponSkin/Weapon" + i);
        }
        _weaponRendererArray[0] = _root.Find("Catapult0").GetComponent<SpriteRenderer>();
        _weaponRendererArray[1] = _root.Find("Catapult0/Catapult1").GetComponent<SpriteRenderer>();
        _weaponRendererArray[2] = _root.Find("Catapult0/Magazine").GetComponent<SpriteRenderer>();

        _bgSprite = _root.Find("BG").GetComponent<SpriteRenderer>();
        _planeSprite = _root.Find("PlaneMain").GetComponent<SpriteRenderer>();

        // Fills the idle popup pool with every UIScore below Canvas/Text.
        _root.Find("Canvas/Text").GetComponentsInChildren(_uiScoreList0);//find all scorecount
        _bulletAdd = _root.Find("Canvas/BulletAdd").GetComponent<UIBulletAdd>();

        UIStart();
    }

    public void UIStart()
    {
        _bestScoreCount.text = GM.Instance._bestScore.ToString();
        // Buttons 18 and up belong to the guide and are hidden until the guide state shows one of
        // them.
        for (i = 18; i < _buttonArray.Length; i++)
        {
            _buttonArray[i].gameObject.SetActive(false);
        }

        // While the guide is unfinished, the play button (17) is greyed out and has no handler,
        // and the first guide button is shown instead.
        if (GM.Instance._guide == 0)
        {
            _buttonArray[18].gameObject.SetActive(true);
            _buttonArray[17]._method = null;
            _buttonArray[17].transform.Find("Text").GetComponent<Text>().color = Color.gray;
        }
        else
        {
            // Stopping by name before starting means a second press restarts GameStart instead of
            // running two copies.
            _buttonArray[17]._method = () => { StopCoroutine(START); GA(); StartCoroutine(START); };
            _buttonArray[17].transform.Find("Text").GetComponent<Text>().color = Color.white;
        }

        AudioManager.Instance.Title();

        GM.Instance._player._isReloading = true;
        // Ends any running start, banner or frame-rate coroutine, and CancelInvoke drops a pending
        // STAGE_CLEAR invoke, so returning to the menu mid-sequence leaves nothing running; FPS is
        // restarted right after.
        StopAllCoroutines();
        CancelInvoke(STAGE_CLEAR);

        StartCoroutine(FPS());
        _failT.localScale = _clearT.localScale = Vector3.zero;

        _buttonArray[0].gameObject.SetActive(true);

        // Puts the camera back at menu height, which GameStart lowered to CAMERA_TARGET_Y.
        _tempP = _cameraT.position;
        _tempP.y = _cameraY;
        _cameraT.position = _tempP;

        _moveArray[0].MoveStart(false, UI_MOVE_TARGET[0]);
        _moveArray[1].MoveStart(false, UI_MOVE_TARGET[1]);
        _moveArray[20].MoveStart(false, UI_MOVE_TARGET[20]);
        _moveArray[16].MoveStart(true, UI_MOVE_TARGET[16]);

        // Reapplies the saved skin and bullet so the scene visuals and button tints match the
        // stored choice.
        SelectSkin(GM.Instance._skinType);
        SelectBullet(GM.Instance._bulletType);
        for (i = 2; i < 15; i++)
        {
            _moveArray[i].MoveStart(true, UI_MOVE_TARGET[i]);
        }

        // Both Select calls parent the marker onto a button, so it is hidden again because no
        // panel is open.
        _selectT.position = _hide;

        // A stored sound switch of 0 means muted: the mute icon is shown and the global listener
        // volume is 0.
        if (GM.Instance._soundSwitch == 0)
        {
            _soundOff.color = Color.white;
            AudioListener.volume = 0;
        }
        else
        {
            _soundOff.color = Color.clear;
            AudioListener.volume = 1;
        }
    }

    public void UIOver()
    {
        // Sends the in-game HUD elements (15, 17, 18, 19) back to their default positions before
        // the menu is rebuilt.
        _moveArray[15].MoveStart(true, UI_MOVE_DEFAULT[15]);
        _moveArray[17].MoveStart(true, UI_MOVE_DEFAULT[17]);
        _moveArray[18].MoveStart(true, UI_MOVE_DEFAULT[18]);
        _moveArray[19].MoveStart(false, UI_MOVE_DEFAULT[19]);
        _extra.transform.localScale = _failT.localScale = _clearT.localScale = _tempS = Vector3.zero;
        UIStart();
    }

    public void ScoreAdd(int addScore)
    {
        // Takes the last idle popup and sends it toward the score counter with the amount. The
        // idle list must not be empty, or index -1 throws. The popup is expected to return through
        // UIScoreCollection.
        _uiScoreList0[_uiScoreList0.Count - 1].Move(_scoreCount.transform.localPosition, addScore);
        _uiScoreList1.Add(_uiScoreList0[_uiScoreList0.Count - 1]);
        _uiScoreList0.Remove(_uiScoreList0[_uiScoreList0.Count - 1]);
    }

    public void UIScoreCollection(UIScore uiScore)
    {
        _uiScoreList1.Remove(uiScore);
        _uiScoreList0.Add(uiScore);
    }

    public void ScoreUpdate(int count)
    {
        _scoreCount.text = count.ToString();
    }

    public void StageUpdate(int index)
    {
        // Stage indexes are zero-based, so index 0 displays as 1.
        _stageCount.text = (index + 1).ToString();
    }

    public void BulletAdd(int count)
    {
        _bulletAdd.Move(count);
    }

    public void BulletUpdate(int count)
    {
        _bulletCount.text = count.ToString();
    }
    public void PotUpdate(int count)
    {
        _potCount.text = count.ToString();
    }

    private void ButtonBind()
    {
        // Acts as a tap-outside handler that closes whichever selection panel is open.
        _buttonArray[0]._method = () =>
        {
            if (_button6State)
            {
                Button6();
            }
            if (_button14State)
            {
                Button14();
            }
        };
        // Clears GM's data and then starts a run the same way the play button does.
        _buttonArray[1]._method = () => { StopCoroutine(START); GM.Instance.DataClear(); GA(); StartCoroutine(START); };
        _buttonArray[2]._method = Button2;

        _buttonArray[3]._method = () => { SelectSkin(0); };
        _buttonArray[4]._method = () => { SelectSkin(1); };
        _buttonArray[5]._method = () => { SelectSkin(2); };
        _buttonArray[6]._method = Button6;

        _buttonArray[7]._method = () => { SelectBullet(0); };
        _buttonArray[8]._method = () => { SelectBullet(1); };
        _buttonArray[9]._method = () => { SelectBullet(2); };
        _buttonArray[10]._method = () => { SelectBullet(3); };
        _buttonArray[11]._method = () => { SelectBullet(4); };
        _buttonArray[12]._method = () => { SelectBullet(5); };
        _buttonArray[13]._method = () => { Debug.LogWarning("Not ready yet"); };
        _buttonArray[14]._method = Button14;

        // Binds GM.Instance.Over itself, so the GM singleton is resolved when ButtonBind runs.
        _buttonArray[15]._method = GM.Instance.Over;
        _buttonArray[16]._method = () => { Debug.LogWarning("Not ready yet"); };

        // Guide steps: 18 reveals 19, 19 closes itself, and 20 (shown during GameStart) stores the
        // guide as finished both in GM and under the "Guide" preference key.
        _buttonArray[18]._method = () =>
        {
            _buttonArray[19].gameObject.SetActive(true);
            _buttonArray[18].gameObject.SetActive(false);
        };

        _buttonArray[19]._method = () =>
        {
            _buttonArray[19].gameObject.SetActive(false);
        };

        _buttonArray[20]._method = () =>
        {
            PlayerPrefs.SetInt("Guide", GM.Instance._guide = 1);
            _buttonArray[20].gameObject.SetActive(false);
        };
    }

    private void GA()
    {
        // Sends two analytics events, the second carrying the chosen bullet type under
        // BULLET_TYPE; the dictionary is cleared first because Add throws on a duplicate key.
        Umeng.Analytics.Event(ID0);

        _gaDic.Clear();
        _gaDic.Add(BULLET_TYPE, GM.Instance._bulletType.ToString());
        Umeng.Analytics.Event(ID1, _gaDic);

        AudioManager.Instance.Title();
    }

    private IEnumerator GameStart()
    {
        _buttonArray[0].gameObject.SetActive(false);

        // Slides the menu elements out in the reverse of UIStart, using the DEFAULT positions.
        _moveArray[0].MoveStart(false, UI_MOVE_DEFAULT[0]);
        _moveArray[1].MoveStart(false, UI_MOVE_DEFAULT[1]);
        _moveArray[20].MoveStart(false, UI_MOVE_DEFAULT[20]);
        _moveArray[16].MoveStart(true, UI_MOVE_DEFAULT[16]);
        for (int i = 2; i < 15; i++)
        {
            _moveArray[i].MoveStart(true, UI_MOVE_DEFAULT[i]);
        }

        AudioManager.Instance.GameStart();

        _tempP = Camera.main.transform.position;

        // Lowers the camera a fixed _cameraSpeed per frame, so the descent is counted in frames,
        // not seconds. The loop stops while one step still remains, and the camera is then snapped
        // to CAMERA_TARGET_Y so it never undershoots. With the default height, (26.8 - 3.3) / 90 ≈
        // 0.261 per frame, which is about 90 frames.
        while (CAMERA_TARGET_Y + _cameraSpeed < _tempP.y)
        {
            _tempP.y -= _cameraSpeed;
            _cameraT.position = _tempP;
            yield return null;
        }

        _tempP.y = CAMERA_TARGET_Y;
        _cameraT.position = _tempP;

        _moveArray[15].MoveStart(true, UI_MOVE_TARGET[15]);
        _moveArray[17].MoveStart(true, UI_MOVE_TARGET[17]);
        _moveArray[18].MoveStart(true, UI_MOVE_TARGET[18]);
        _moveArray[19].MoveStart(false, UI_MOVE_TARGET[19]);

        GM.Instance.BulletScoreReset();

        if (GM.Instance._guide == 0)
        {
            _buttonArray[20].gameObject.SetActive(true);
        }

        // Closes any selection panel left open from the menu.
        if (_button6State)
        {
            Button6();
        }
        if (_button14State)
        {
            Button14();
        }

        GM.Instance.StageCreate(GM.Instance._inf[2]);

        StopCoroutine(START);
    }

    private void Button2()
    {
        // Flips the sound state and keeps the icon, GM's stored switch and the listener volume in
        // step.
        if (GM.Instance._soundSwitch == 0)
        {
            _soundOff.color = Color.clear;
            GM.Instance.SoundSwitchChange(1);
            AudioListener.volume = 1;
        }
        else
        {
            _soundOff.color = Color.white;
            GM.Instance.SoundSwitchChange(0);
            AudioListener.volume = 0;
        }
    }

    private void SelectSkin(int skinType)
    {
        // The panel's toggle button (6) takes the chosen skin's icon; the choice is lit white and
        // the others greyed.
        _image6.sprite = _imageArray[0][skinType].sprite;

        for (i = 0; i < _imageArray[0].Length; i++)
        {
            _imageArray[0][i].color = Color.gray;
        }
        _imageArray[0][skinType].color = Color.white;

        // Parents the marker to the chosen skin's UIMove so that it follows the button while it
        // slides.
        _selectT.SetParent(_moveArray[skinType + 3].transform);
        _selectT.localPosition = Vector3.zero;

        // A single skinType (0 to 2) drives every themed asset below, so each array must hold at
        // least three entries in matching order.
        GM.Instance.SkinTypeChange(skinType);
        _bgSprite.sprite = _bgArray[skinType];
        _planeSprite.sprite = _planeArray[skinType];

        _lightArray[0].color = _lightColorArray[0][skinType];
        _lightArray[1].color = _lightColorArray[1][skinType];

        for (i = 0; i < _reflectionArray.Length; i++)
        {
            _reflectionArray[i].SetActive(false);
        }
        _reflectionArray[skinType].SetActive(true);

        // Table0 and Table2 are tinted with the skin's table colour, while Table1 swaps to the
        // skin's whole material.
        _tableMeshRendererArray[2].material.color = _tableMeshRendererArray[0].material.color = _tableColor[skinType];
        _tableMeshRendererArray[1].material = _tableMaterialArray[skinType];

        // Renderer i (frame, arm, magazine) takes the sprite at skinType from folder
        // WeaponSkin/Weapon i.
        for (i = 0; i < _weaponRendererArray.Length; i++)
        {
            _weaponRendererArray[i].sprite = _weaponSkinArray[i][skinType];
        }
    }

    private void SelectBullet(int bulletType)
    {
        _image14.sprite = _imageArray[1][bulletType].sprite;

        for (i = 0; i < _imageArray[1].Length; i++)
        {
            _imageArray[1][i].color = Color.gray;
        }
        _imageArray[1][bulletType].color = Color.white;

        // Bullet buttons start at move index 7, so bullet type t sits on element t + 7.
        _selectT.SetParent(_moveArray[bulletType + 7].transform);
        _selectT.localPosition = Vector3.zero;

        GM.Instance.BulletTypeChange(bulletType);
    }

    /// <summary>
    /// The two panels are mutually exclusive: opening or closing one first closes the other.
    /// Closing slides the buttons back onto the toggle's y and hides the marker. Opening reselects
    /// the current skin to place the marker and fans the buttons out to _skinMoveTarget.
    /// </summary>
    private void Button6()
    {
        if (_button14State)
        {
            Button14();
        }

        if (_button6State)
        {
            _selectT.SetParent(_root);
            _selectT.position = _hide;
            for (j = 3; j < 6; j++)
            {
                _moveArray[j].MoveStart(false, _buttonArray[6].transform.localPosition.y);
            }
        }
        else
        {
            SelectSkin(GM.Instance._skinType);
            for (j = 3; j < 6; j++)
            {
                _moveArray[j].MoveStart(false, _skinMoveTarget[j - 3]);
            }
        }

        _button6State = !_button6State;
    }

    private void Button14()
    {
        if (_button6State)
        {
            Button6();
        }

        // Same pattern as Button6, for the seven bullet buttons (move elements 7 to 13) and
        // _bulletMoveTarget.
        if (_button14State)
        {
            _selectT.position = _hide;
            _selectT.SetParent(_root);
            for (j = 7; j < 14; j++)
            {
                _moveArray[j].MoveStart(false, _buttonArray[14].transform.localPosition.y);
            }
        }
        else
        {
            SelectBullet(GM.Instance._bulletType);
            for (j = 7; j < 14; j++)
            {
                _moveArray[j].MoveStart(false, _bulletMoveTarget[j - 7]);
            }
        }
        _button14State = !_button14State;
    }

    /// <summary>
    /// Plays the banner animation on the clear or fail text; the string form of StartCoroutine
    /// passes the transform as the coroutine's argument.
    /// </summary>
    public void GG(bool isClear)
    {
        if (isClear)
        {
            StartCoroutine(OVER, _clearT);
        }
        else
        {
            StartCoroutine(OVER, _failT);
        }
    }

    public void ExtraText(int type)
    {
        _extra.text = _extraScoreText[type];
        // Restarts the animation from zero when a new rating arrives while one is still showing.
        StopCoroutine(EXTRA);
        StartCoroutine(EXTRA, _extra.transform);
    }

    private IEnumerator Over(Transform text)
    {
        text.localScale = _tempS = Vector3.zero;
        // Grows the banner from scale 0 to about 1 in 20 frames (20 × 0.05), holds for GM's
        // one-second wait, then shrinks it back over 20 frames. z stays 0.
        for (i = 0; i < 20; i++)
        {
            _tempS.x = _tempS.y += 0.05f;
            text.localScale = _tempS;
            yield return null;
        }

        yield return GM.Instance._waitFor1S;

        for (i = 0; i < 20; i++)
        {
            _tempS.x = _tempS.y -= 0.05f;
            text.localScale = _tempS;
            yield return null;
        }
    }

    private IEnumerator Extra(Transform text)
    {
        // Same timing as Over but with its own counter j and vector _tempP, so it can run
        // alongside a banner.
        text.localScale = _tempP = Vector3.zero;
        for (j = 0; j < 20; j++)
        {
            _tempP.x = _tempP.y += 0.05f;
            text.localScale = _tempP;
            yield return null;
        }

        yield return GM.Instance._waitFor1S;

        for (j = 0; j < 20; j++)
        {
            _tempP.x = _tempP.y -= 0.05f;
            text.localScale = _tempP;
            yield return null;
        }
    }

    private IEnumerator FPS()
    {
        // Updates every second frame with 1 / deltaTime of that frame; for example, a 0.016 s
        // frame shows 62.5.
        while (true)
        {
            yield return null;
            _fpsCount.text = (1 / Time.deltaTime).ToString();
            yield return null;
        }
    }

    private void CameraFixed()
    {
        // Chooses a layout by height/width ratio. Above 1.8 (for example 2340×1080 ≈ 2.17), it
        // uses the wider field of view 72 and camera y 23.8. Below 1.7 (for example 2048×1536 ≈
        // 1.33), it uses field of view 48 and y 29.3. Ratios in between, such as 1920×1080 ≈ 1.78,
        // or any 2240-pixel side keep the scene's field of view and the defaults.
        if (Screen.height == 2240 || Screen.width == 2240)
        {
            // 2240-pixel screens keep the default layout
        }
        else if (1.800f < Screen.height * 1.0f / Screen.width)
        {
            Camera.main.fieldOfView = FOV[0];
            _cameraY = CAMERA_Y[0];
            UI_MOVE_DEFAULT[0] = UI_MOVE_DEFAULT_OFFSET[0][0];
            UI_MOVE_DEFAULT[1] = UI_MOVE_DEFAULT_OFFSET[0][1];
            UI_MOVE_DEFAULT[20] = UI_MOVE_DEFAULT_OFFSET[0][2];
            UI_MOVE_TARGET[0] = UI_MOVE_TARGET_OFFSET[0][0];
            UI_MOVE_TARGET[1] = UI_MOVE_TARGET_OFFSET[0][1];
            UI_MOVE_TARGET[20] = UI_MOVE_TARGET_OFFSET[0][2];
            _weaponT.localPosition = WEAPON_POSITION[0];
        }
        else if (1.700f > Screen.height * 1.0f / Screen.width)
        {
            Camera.main.fieldOfView = FOV[1];
            _cameraY = CAMERA_Y[1];
            UI_MOVE_DEFAULT[0] = UI_MOVE_DEFAULT_OFFSET[1][0];
            UI_MOVE_DEFAULT[1] = UI_MOVE_DEFAULT_OFFSET[1][1];
            UI_MOVE_DEFAULT[20] = UI_MOVE_DEFAULT_OFFSET[1][2];
            UI_MOVE_TARGET[0] = UI_MOVE_TARGET_OFFSET[1][0];
            UI_MOVE_TARGET[1] = UI_MOVE_TARGET_OFFSET[1][1];
            UI_MOVE_TARGET[20] = UI_MOVE_TARGET_OFFSET[1][2];
            UI_MOVE_TARGET[19] = 410f;
            _weaponT.localPosition = WEAPON_POSITION[1];
        }

        // Divides the drop to CAMERA_TARGET_Y into CAMERA_MOVE_FPS equal per-frame steps; this
        // must run after _cameraY is final.
        _cameraSpeed = (_cameraY - CAMERA_TARGET_Y) / CAMERA_MOVE_FPS;
    }

    public Color TableColor()
    {
        // Table0 carries the current skin's table colour, set by SelectSkin.
        return _tableMeshRendererArray[0].material.color;
    }

    public float BulletUIPosition()
    {
        // Current local y of move element 18 in the HUD.
        return _moveArray[18].transform.localPosition.y;
    }

    public static UIManager Instance { get { return GetInstance(); } }
    private static UIManager GetInstance()
    {
        // Creates a new object with this component if none is stored; _instance is assigned only
        // here, so an instance placed in the scene is not the one returned.
        if (null == _instance)
        {
            _instance = new GameObject("UIManager").AddComponent<UIManager>();
        }
        return _instance;
    }
}
