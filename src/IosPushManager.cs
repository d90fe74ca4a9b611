/*
 * Holds iOS push-permission settings parsed from JSON and records whether the system permission
 * prompt has been shown. UpdateValue replaces the settings, loading saved state when parsing
 * yields an object. ShowSystemAskingPopup initializes local push, stores the asked flag and sends
 * an app event. IsAsked combines the stored flag with an in-memory flag that OnAsk sets.
 */
using UnityEngine;

public class IosPushManager : Singleton<IosPushManager>
{
    public IosPushSettings settings = new IosPushSettings();
    public AppEvtInfo appevt = new AppEvtInfo();

    private bool bAsked = false;

    public class AppEvtInfo
    {
        public int nid;
        public int levelNumber;
        public int viewCount;
        public int allowed;
        public string location = "ETC";
    }

    protected IosPushManager()
    {
    }

    public void Initialize()
    {
    }

    private bool IsEnabledNotification()
    {
        return false;
    }

    /// <summary>
    /// A parsed object has its saved values loaded through LoadAll before CheckStartPushAsking
    /// runs.
    /// </summary>
    public void UpdateValue(string rawData)
    {
        settings = JsonUtility.FromJson<IosPushSettings>(rawData);

        // Prevent Reponse Is Null
        if (settings == null)
        {
            settings = new IosPushSettings();
        }
        else
        {
            settings.LoadAll();
            CheckStartPushAsking();
        }
    }

    public void ShowSystemAskingPopup()
    {
        Singleton<LocalPushManager>.Instance.Initialize();
        Singleton<LocalDataManager>.Instance.SetIosPushAsked();

        Singleton<FacebookManager>.Instance.SendAppEventIosPushSystem();
    }

    /// <summary>
    /// True if the stored flag is 1 or OnAsk has run in this session.
    /// </summary>
    public bool IsAsked()
    {
        return ((Singleton<LocalDataManager>.Instance.GetIosPushAsked() == 1) || (bAsked == true));
    }

    #region private method

    private void CheckStartPushAsking()
    {
    }

    /// <summary>
    /// Counts one more showing; when repeat_con is 0 the count jumps straight to end_con, then the
    /// info is saved.
    /// </summary>
    private void OnAsk(IosPushSettingInfo info)
    {
        bAsked = true;

        info.showCount = info.showCount + 1;

        if (info.repeat_con == 0)
            info.showCount = info.end_con;

        info.Save();
    }

    #endregion

    #region method for AskPush

    public bool CheckEarlyLevelClearPushAsking(int level)
    {
        return false;
    }

    public bool CheckLastLevelClearPushAsking(int level)
    {
        return false;
    }

    public bool CheckLevelClearPushAsking(int level)
    {
        return false;
    }

    public bool CheckNoMoreHeartPushAsking()
    {
        return false;
    }

    #endregion // method for AskPush
}
