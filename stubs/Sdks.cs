// Stand-ins for the game's analytics and ad SDKs (Umeng, TalkingData, AppsFlyer, Facebook): each call is
// printed with its arguments through Debug.Log, so a run shows what the game reported; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Debug.Log($"Umeng start: key {appKey}, channel {channelId}");
        public static void SetLogEnabled(bool value) => Debug.Log($"Umeng log enabled: {value}");
        public static void Event(string eventId) => Debug.Log($"Umeng event {eventId}");
        public static void Event(string eventId, Dictionary<string, string> attributes) => Debug.Log($"Umeng event {eventId} {{{string.Join(", ", attributes.Select(pair => pair.Key + ": " + pair.Value))}}}");
        public static void onPause() => Debug.Log("Umeng pause");
        public static void onResume() => Debug.Log("Umeng resume");
        public static void onKillProcess() => Debug.Log("Umeng kill process");
    }
}

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; internal set; }

        /// <summary>Marks the SDK initialized and calls back, as the SDK does once it is ready.</summary>
        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            Debug.Log("Facebook init");
            IsInitialized = true;
            // onHideUnity is never called here, while the Facebook SDK calls it when its own UI
            // hides or shows the game.
            onInitComplete();
        }

        public static void ActivateApp() => Debug.Log("Facebook activate app");
    }
}

public enum AccountType
{
    ANONYMOUS
}

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId) => Debug.Log($"TalkingData start: app {appId}, channel {channelId}");
    public static string GetDeviceId() => "device-" + Environment.MachineName;
}

public sealed class TDGAAccount
{
    private readonly string _accountId;

    private TDGAAccount(string accountId)
    {
        _accountId = accountId;
    }

    public static TDGAAccount SetAccount(string accountId)
    {
        Debug.Log($"TalkingData account {accountId}");
        return new TDGAAccount(accountId);
    }

    public void SetAccountType(AccountType type) => Debug.Log($"TalkingData account {_accountId} type {type}");
}

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) => Debug.Log($"AppsFlyer key {key}");
    public static void setAppID(string appId) => Debug.Log($"AppsFlyer app {appId}");
    public static void init(string devKey, string callbackObject) => Debug.Log($"AppsFlyer init: key {devKey}, callbacks {callbackObject}");
}
