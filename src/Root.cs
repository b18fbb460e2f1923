/*
 * Startup object that survives scene loads. It starts the Umeng, TalkingData, AppsFlyer and
 * Facebook SDKs, keeps the screen awake and targets 60 frames per second. It also gives its
 * transform to GM, UIManager and AudioManager as _root, so other code can find the EventSystem and
 * Canvas beneath it. Pause, resume and quit are forwarded to Umeng.
 */
using UnityEngine;

public sealed class Root : MonoBehaviour
{
    private const string UMENG_ID = "YOUR_UMENG_APP_KEY", TALKING_DATA_ID = "YOUR_TALKINGDATA_APP_ID", APP_FLYER_ID = "YOUR_APPSFLYER_DEV_KEY", PACKAGE_NAME = "com.ElreTor.HitTheJar";
    private Transform _transform;
    private void Awake()
    {
        DontDestroyOnLoad(this);
        _transform = GetComponent<Transform>();
        // Umeng
        Umeng.Analytics.StartWithAppKeyAndChannelId(UMENG_ID, "Google Play");
        Umeng.Analytics.SetLogEnabled(false);
        // TalkingData
        TalkingDataGA.OnStart(TALKING_DATA_ID, "TalkingData");
        // The TalkingData account is keyed to the device id and marked anonymous.
        TDGAAccount.SetAccount(TalkingDataGA.GetDeviceId()).SetAccountType(AccountType.ANONYMOUS);
        // AppsFlyer
        AppsFlyer.setAppsFlyerKey(APP_FLYER_ID);
        AppsFlyer.setAppID(PACKAGE_NAME);
        AppsFlyer.init(APP_FLYER_ID, "AppsFlyerTrackerCallbacks");
        // Facebook
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.ActivateApp();
        }
        else
        {
            Facebook.Unity.FB.Init(InitCallback, OnHideUnity);
        }
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        // Player reads _root in its Awake, so this assignment has to come first.
        GM.Instance._root = UIManager.Instance._root = AudioManager.Instance._root = _transform;
    }
    private void InitCallback()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }
    private void OnHideUnity(bool isGameShown)
    {
        if (isGameShown)
        {
            Time.timeScale = 1;
        }
        else
        {
            // A zero time scale halts scaled time while the game is hidden, and 1 restores normal
            // speed.
            Time.timeScale = 0;
        }
    }
    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            Umeng.Analytics.onPause();
        }
        else
        {
            Umeng.Analytics.onResume();
        }
    }
    private void OnApplicationQuit()
    {
        Umeng.Analytics.onKillProcess();
    }
}
