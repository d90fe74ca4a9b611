/*
 * Runs a timed in-app sale event: it keeps the exposure info plus the purchased and offered
 * package lists, counts plays to decide when the sale popup is due, and fetches three artwork
 * textures. Initialize supplies the server data, and the write-only properties supply the image
 * URL and file names. StartUp then validates everything once through Verification, loads or
 * downloads the images, registers the lobby popup and starts a countdown timer driven by
 * LifeManager. IsEventOn gates most behaviour on verification, the player's game level, purchase
 * and reward state, and remaining time. The purchase order and the pending-reward flag persist in
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class EventSaleManager : Singleton<EventSaleManager>
{
    /// <summary>
    /// Lets StartUp run its body once per instance, whether or not that run actually starts the
    /// event.
    /// </summary>
    private bool isStartUp = false;
    /// <summary>
    /// Set only when Verification passes; IsEventOn returns false until then.
    /// </summary>
    private bool isVerified = false;

    /// <summary>
    /// When Initialize receives null, this becomes a blank instance with zero time and an empty
    /// group, so later reads of its fields still have an object to read.
    /// </summary>
    private EventSaleExposeInfo exposeInfo;
    public bool isShowThisSession = false;
    public bool isShownPreviousCoinsShop = false;

    /// <summary>
    /// Counts plays in the current popup cycle against the group's modulus; ResetPlayCount clears
    /// it while totalPlayCount keeps growing.
    /// </summary>
    private int playCount = 0;
    public int totalPlayCount;
    /// <summary>
    /// Both lists are assigned only by Initialize with non-null expose info; while null, the
    /// TryToGet methods return false.
    /// </summary>
    private List<EventSalePurchasedInfo> listPurchasedInfo = null;
    private List<PackageList_Json> listEventSalePackages = null;

    private string url;
    private string titleImageName;
    private Texture texTitle;
    private string bgImageName;
    private Texture texBG;
    private string buttonImageName;
    public Texture texButton;

    private Coroutine coroutineTimer;

    private readonly string KEY_PURCHASE_ORDER = "EVENTSALE_PURCHASE_ORDER";
    private readonly string KEY_EVENT_SALE_REWARD = "EVENTSALE_NEED_REWARD";

    /// <summary>
    /// Each holds the pending UI callback for one image; Assign overwrites it rather than
    /// appending, and Cancel removes it by delegate subtraction.
    /// </summary>
    private Action<Texture> delayedAssignButtonImage;
    private Action<Texture> delayedAssignBGImage;
    private Action<Texture> delayedAssignTitleImage;

    public enum BUNDLE_ID
    {
        NONE = -1,
        tp_exclusive_199,
        tp_exclusive_299,
        tp_exclusive_399,
        tp_exclusive_499,
        tp_exclusive_599,
        tp_exclusive_699,
        tp_exclusive_899,
        tp_exclusive_999,
        tp_exclusive_1499,
        tp_exclusive_1999,
        tp_exclusive_2999,
        tp_exclusive_3999,
        BUNDLE_ID_END,
    }

    /// <summary>
    /// Starts as an empty lambda, so OnTick can invoke it without a null check even after every
    /// handler has unsubscribed.
    /// </summary>
    Action<int> notificationOnRemainTimerChange = (_) => {};

    protected EventSaleManager()
    {
    }

    /// <summary>
    /// Returns true on every Nth counted play, where N comes from the group: a/b give 2, c/f give
    /// 3, d/g give 4, e/h give 5, and any other non-empty group keeps the default 2. For example,
    /// group "d" with playCount 8 gives 8 % 4 == 0, so true; at 6 it gives false.
    /// </summary>
    public bool IsPlayCountReachToShowPopup()
    {
        if (!IsEventOn())
        {
            return false;
        }

        if (exposeInfo.group == string.Empty)
        {
            return false;
        }

        // Zero would pass the modulus test, so it is excluded to keep the popup from showing right
        // after ResetPlayCount.
        if (playCount == 0)
        {
            return false;
        }

        int round = 2;

        if (exposeInfo.group == "a" || exposeInfo.group == "b")
        {
            round = 2;
        }
        else if (exposeInfo.group == "c" || exposeInfo.group == "f")
        {
            round = 3;
        }
        else if (exposeInfo.group == "d" || exposeInfo.group == "g")
        {
            round = 4;
        }
        else if (exposeInfo.group == "e" || exposeInfo.group == "h")
        {
            round = 5;
        }

        return (playCount % round == 0);
    }

    /// <summary>
    /// Counts only while the event is on, so plays before verification or after expiry do not
    /// advance the cycle.
    /// </summary>
    public void IncreasePlayCount()
    {
        if (!IsEventOn())
        {
            return;
        }

        playCount++;
        totalPlayCount++;
    }

    public void ResetPlayCount()
    {
        playCount = 0;
    }

    /// <summary>
    /// Hands back the manager's own list reference, so changes made by the caller affect this
    /// manager.
    /// </summary>
    public bool TryToGetPurchasedInfo(ref List<EventSalePurchasedInfo> list)
    {
        if (listPurchasedInfo is null)
        {
            return false;
        }

        list = listPurchasedInfo;

        return true;
    }

    /// <summary>
    /// Appends the slot position to a comma-separated history in PlayerPrefs and returns the new
    /// string; a stored "2" plus position 0 becomes "2,0". ClearPurchaseOrder or
    /// SetPurchaseComplete erases it.
    /// </summary>
    public string AddPurchaseOrder(int position)
    {
        string strOrder = PlayerPrefs.GetString(KEY_PURCHASE_ORDER);

        if (string.IsNullOrEmpty(strOrder))
        {
            strOrder = position.ToString();
        }
        else
        {
            strOrder = string.Format("{0},{1}", strOrder, position);
        }

        PlayerPrefs.SetString(KEY_PURCHASE_ORDER, strOrder);

        return strOrder;
    }

    public void ClearPurchaseOrder()
    {
        PlayerPrefs.DeleteKey(KEY_PURCHASE_ORDER);
    }

    public void SetPurchaseComplete()
    {
        ClearPurchaseOrder();
    }

    /// <summary>
    /// Adds the pid only if it is not already listed, so repeated calls for one purchase add a
    /// single entry. Needs listPurchasedInfo from Initialize.
    /// </summary>
    public void RegistPurchasedItem(int pid)
    {
        var info = listPurchasedInfo.Find(item => item.pay_id == pid);
        if (info is null)
        {
            EventSalePurchasedInfo newInfo = new EventSalePurchasedInfo();
            newInfo.pay_id = pid;

            listPurchasedInfo.Add(newInfo);
        }
    }

    /// <summary>
    /// True once every offered package's pid appears in the purchased list; an empty package list
    /// also yields true.
    /// </summary>
    public bool IsPurchasedAll()
    {
        for (int i = 0; i < listEventSalePackages.Count; i++)
        {
            var info = listPurchasedInfo.Find(item => item.pay_id == listEventSalePackages[i].pid);
            if (info is null)
            {
                return false;
            }
        }

        return true;
    }

    public bool TryToGetEventSalePackageList(ref List<PackageList_Json> list)
    {
        if (listEventSalePackages is null)
        {
            return false;
        }
        else
        {
            list = listEventSalePackages;
        }

        return true;
    }

    #region prepare download info from server
    /// <summary>
    /// Each setter must be filled before StartUp, because Verification rejects a null or empty
    /// value for any of them.
    /// </summary>
    public string Url
    {
        set
        {
            url = value;
        }
    }

    public string TitleImageName
    {
        set
        {
            titleImageName = value;
        }
    }

    public string BGImageName
    {
        set
        {
            bgImageName = value;
        }
    }

    public string ButtonImageName
    {
        set
        {
            buttonImageName = value;
        }
    }
    #endregion

    #region remainTimeChangedEvent
    /// <summary>
    /// Calls the new handler at once with the current remaining time, so a subscriber has a value
    /// before the next tick.
    /// </summary>
    public void SubscribeRemainTimeChangeEvent(Action<int> handler)
    {
        notificationOnRemainTimerChange += handler;
        handler(exposeInfo.pack_remain_time);
    }

    public void UnsubscribeRemainTimeChangeEvent(Action<int> handler)
    {
        notificationOnRemainTimerChange -= handler;
    }
    #endregion

    /// <summary>
    /// The purchased and package lists are assigned only in the non-null branch; a null expose info
    /// leaves them as they were.
    /// </summary>
    public void Initialize(EventSaleExposeInfo _exposeInfo, List<EventSalePurchasedInfo> _purchasedInfo, List<PackageList_Json> _listPackage)
    {
        if (_exposeInfo is null)
        {
            this.exposeInfo = new EventSaleExposeInfo();
            exposeInfo.pack_remain_time = 0;
            exposeInfo.group = string.Empty;
        }
        else
        {
            this.exposeInfo = _exposeInfo;
            listPurchasedInfo = _purchasedInfo;
            listEventSalePackages = _listPackage;
        }
    }

    /// <summary>
    /// Checks in order: verified, game level at least 16, not everything bought unless a reward is
    /// pending, and remaining time above zero.
    /// </summary>
    public bool IsEventOn()
    {
        if (!isVerified)
        {
            return false;
        }

        if (Singleton<NetworkManager>.Instance.userInfo.game_level < 16)
        {
            return false;
        }

        // A fully bought set keeps the event on while the reward flag is 1, so the owed reward can
        // still be delivered.
        if (IsPurchasedAll() && (NeedToReward() == false))
        {
            return false;
        }
        
        if (exposeInfo.pack_remain_time <= 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The started flag is set before the checks, so an early return for no time or a failed
    /// verification is not retried by later calls.
    /// </summary>
    public void StartUp()
    {
        if (isStartUp)
        {
            return;
        }

        isStartUp = true;

        if (exposeInfo.pack_remain_time <= 0)
        {
            return;
        }

        if (!Verification())
        {
            return;
        }

        // Texture loading starts here, but the textures arrive later through the Set*Texture
        // callbacks, after the popup may already be registered.
        CheckImagesDownloaded();

        GameGlobalData.showBeforeCoinshop.AddPopup((int)USE_POPUP.EVENT_SALE, USE_POPUP_TYPE.LOBBY_ONLY);

        // The handle is kept so OnTick can stop this timer once time runs out.
        coroutineTimer = Singleton<LifeManager>.Instance.CreateTimer(OnTick);
    }

    /// <summary>
    /// Subtracts the elapsed seconds the timer reports, broadcasts the new remaining time, and at
    /// zero or below removes the popup and stops the timer. With 10 seconds left and a tick of 3,
    /// subscribers receive 7.
    /// </summary>
    private void OnTick(int sec)
    {
        exposeInfo.pack_remain_time -= sec;

        notificationOnRemainTimerChange(exposeInfo.pack_remain_time);

        if (exposeInfo.pack_remain_time <= 0)
        {
            GameGlobalData.showBeforeCoinshop.RemovePopup((int)USE_POPUP.EVENT_SALE);
            if (coroutineTimer != null)
            {
                StopCoroutine(coroutineTimer);
            }
        }
    }

    /// <summary>
    /// Applies the texture at once if it has already loaded; otherwise it stores the callback,
    /// which SetButtonTexture runs when the texture arrives. The BG and title pairs below work the
    /// same way.
    /// </summary>
    public void AssignButtonImage(Action<Texture> assignMethod)
    {
        if (texButton != null)
        {
            assignMethod(texButton);
        }
        else
        {
            delayedAssignButtonImage = assignMethod;
        }
    }

    public void CancelAssignButtonImage(Action<Texture> assignMethd)
    {
        delayedAssignButtonImage -= assignMethd;
    }

    /// <summary>
    /// Stores the texture first, so later Assign calls take the immediate path, then runs any
    /// pending callback.
    /// </summary>
    private void SetButtonTexture(Texture2D newTexture)
    {
        texButton = newTexture;

        if (delayedAssignButtonImage != null)
        {
            delayedAssignButtonImage(newTexture);
        }
    }

    public void AssignBGImage(Action<Texture> assignMethod)
    {
        if (texBG != null)
        {
            assignMethod(texBG);
        }
        else
        {
            delayedAssignBGImage = assignMethod;
        }
    }

    public void CancelAssignBGImage(Action<Texture> assignMethd)
    {
        delayedAssignBGImage -= assignMethd;
    }

    private void SetBGTexture(Texture2D newTexture)
    {
        texBG = newTexture;

        if (delayedAssignBGImage != null)
        {
            delayedAssignBGImage(newTexture);
        }
    }

    public void AssignTitleImage(Action<Texture> assignMethod)
    {
        if (texTitle != null)
        {
            assignMethod(texTitle);
        }
        else
        {
            delayedAssignTitleImage = assignMethod;
        }
    }

    public void CancelAssignTitleImage(Action<Texture> assignMethd)
    {
        delayedAssignTitleImage -= assignMethd;
    }

    private void SetTitleTexture(Texture2D newTexture)
    {
        texTitle = newTexture;

        if (delayedAssignTitleImage != null)
        {
            delayedAssignTitleImage(newTexture);
        }
    }

    private static Action<int> bls;

    /// <summary>
    /// Each image independently takes the local or the download path, so the three setters can
    /// complete in any order.
    /// </summary>
    private void CheckImagesDownloaded()
    {
        CheckImage(buttonImageName, SetButtonTexture);
        CheckImage(titleImageName, SetTitleTexture);
        CheckImage(bgImageName, SetBGTexture);
    }

    /// <summary>
    /// File presence alone decides the path; a cached file is reused without contacting url.
    /// </summary>
    private void CheckImage(string fileName, Action<Texture2D> completeHandler)
    {
        if (IsImageExistInDevice(fileName) == false)
        {
            DownloadAndSaveImage(fileName, completeHandler);
        }
        else
        {
            LoadImageFromDevice(fileName, completeHandler);
        }
    }

    private void LoadImageFromDevice(string fileName, Action<Texture2D> setter = null)
    {
        StartCoroutine(ImageLoader(fileName, setter));
    }

    IEnumerator ImageLoader(string fileName, Action<Texture2D> setter)
    {
        string fullPath = "file://" + Application.persistentDataPath + "/" + fileName;

        using (WWW www = new WWW(fullPath))
        {
            yield return www;

            if (setter != null)
            {
                // The 4x4 size is a placeholder; LoadImageIntoTexture replaces it with the image's
                // own dimensions.
                Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                www.LoadImageIntoTexture(tex);
                setter(tex);
            }
        }
    }

    private void DownloadAndSaveImage(string fileName, Action<Texture2D> setter = null)
    {
        // The failure callback restarts the same download with the same arguments, so a failing
        // request is retried every 30 seconds with no attempt limit.
        StartCoroutine(ImageDownloader(fileName, setter, () => DownloadAndSaveImage(fileName, setter), 30));
    }

    IEnumerator ImageDownloader(string fileName, Action<Texture2D> setter, Action OnFailed, int delay = 30)
    {
        string fullPath = url + "/" + fileName;

        using (WWW www = new WWW(fullPath))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // Saves the raw bytes under the same name that IsImageExistInDevice checks, so the
                // next start loads the image locally.
                System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, www.bytes);

                if (setter != null)
                {
                    Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    www.LoadImageIntoTexture(tex);
                    setter(tex);
                }
            }
            else
            {
                // Waits before retrying so a failing server is not hit in a tight loop.
                yield return new WaitForSeconds(delay);
                OnFailed();
            }
        }
    }

    /// <summary>
    /// A public variant that takes its own base url and reports success through OnComplete instead
    /// of a texture; it also retries every 30 seconds after a logged error.
    /// </summary>
    public void DownloadImageFromURL(string url, string fileName, Action OnComplete)
    {
        StartCoroutine(downloadImage(url, fileName, OnComplete, () => DownloadImageFromURL(url, fileName, OnComplete),30));
    }

    IEnumerator downloadImage(string url, string fileName, Action OnComplete, Action OnFail, int delay = 30)
    {
        string fullPath = url + "/" + fileName;

        using (WWW www = new WWW(fullPath))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(Application.persistentDataPath + "/" + fileName, www.bytes);
                OnComplete();
            }
            else
            {
                Debug.LogErrorFormat("[EventSale] Image {0} download failed {1}", fileName, www.error);
                yield return new WaitForSeconds(delay);
                OnFail();
            }
        }
    }

    /// <summary>
    /// Needs url, all three image names and exactly three packages. The first check that fails is
    /// logged and returns false; isVerified is set only when all of them pass.
    /// </summary>
    private bool Verification()
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("[EventSale] Integrity Check failed : url missing...");
            return false;
        }

        if (string.IsNullOrEmpty(titleImageName))
        {
            Debug.LogError("[EventSale] Integrity Check failed : title image name missing...");
            return false;
        }

        if (string.IsNullOrEmpty(bgImageName))
        {
            Debug.LogError("[EventSale] Integrity Check failed : bg image name missing...");
            return false;
        }

        if (string.IsNullOrEmpty(buttonImageName))
        {
            Debug.LogError("[EventSale] Integrity Check failed : button Image name missing...");
            return false;
        }

        // Reads the package list, which must already have been supplied by Initialize.
        if (listEventSalePackages.Count != 3)
        {
            Debug.LogError("EventSale] Integrity Check failed : Not enough package need 3 but " + listEventSalePackages.Count);
            return false;
        }

        isVerified = true;

        return true;
    }

    /// <summary>
    /// Uses the same persistentDataPath location that the download methods write to.
    /// </summary>
    public bool IsImageExistInDevice(string fileName)
    {
        return File.Exists(Application.persistentDataPath + "/" + fileName);
    }

    public void PrintInfo()
    {
        Debug.LogErrorFormat("ExposeInfo - remainTime:{0}", exposeInfo.pack_remain_time);
        Debug.LogErrorFormat("ImageInfo - URL:{0} Title:{1} BG:{2} Button:{3}", url, titleImageName, bgImageName, buttonImageName);
        Debug.LogError("-- PACAKGE --");
        for (int i = 0; i < listEventSalePackages.Count; i++)
        {
            Debug.LogErrorFormat("{0} : [{1}] {2}",
                                i,
                                listEventSalePackages[i].pid,
                                listEventSalePackages[i].name);
        }
    }

    /// <summary>
    /// Maps a server pid to a store bundle id through the enum name; several pids can share one id
    /// (17 and 19 both give tp_exclusive_199), and a pid not in the switch returns "N/A".
    /// </summary>
    public string GetIAPBundleIDByPid(int pid)
    {
        BUNDLE_ID id = BUNDLE_ID.NONE;

        switch (pid)
        {
            case 17:
            case 19:
                id = BUNDLE_ID.tp_exclusive_199;
                break;

            case 21:
                id = BUNDLE_ID.tp_exclusive_299;
                break;

            case 18:
                id = BUNDLE_ID.tp_exclusive_399;
                break;

            case 20:
                id = BUNDLE_ID.tp_exclusive_499;
                break;

            case 23:
                id = BUNDLE_ID.tp_exclusive_599;
                break;

            case 22:
                id = BUNDLE_ID.tp_exclusive_699;
                break;

            case 24:
                id = BUNDLE_ID.tp_exclusive_999;
                break;

            case 25:
                id = BUNDLE_ID.tp_exclusive_1499;
                break;

            case 26:
                id = BUNDLE_ID.tp_exclusive_2999;
                break;

            default:
                return "N/A";
        }

        return id.ToString();
    }

    /// <summary>
    /// A value of 1 marks a reward as owed; NeedToReward treats a missing key as 0.
    /// </summary>
    public void SaveNeedToReward()
    {
        PlayerPrefs.SetInt(KEY_EVENT_SALE_REWARD, 1);
    }

    /// <summary>
    /// Zeroing the remaining time also makes the next IsEventOn call return false.
    /// </summary>
    public void RewardComplete()
    {
        exposeInfo.pack_remain_time = 0;
        PlayerPrefs.SetInt(KEY_EVENT_SALE_REWARD, 0);
    }

    public bool NeedToReward()
    {
        int need = PlayerPrefs.GetInt(KEY_EVENT_SALE_REWARD, 0);

        return (need == 1);
    }

    /// <summary>
    /// Converts the group letter into a reporting label; null info, an empty group, or any letter
    /// outside a to e gives "N/A".
    /// </summary>
    public string GetUserGroup()
    {
        if ((exposeInfo is null) || (string.IsNullOrEmpty(exposeInfo.group)))
        {
            return "N/A";
        }

        string rVal = "N/A";
        switch(exposeInfo.group)
        {
            case "a":
                rVal = "1";
                break;

            case "b":
                rVal = "2";
                break;

            case "c":
                rVal = "3-1";
                break;

            case "d":
                rVal = "3-2";
                break;

            case "e":
                rVal = "3-3";
                break;
        }

        return rVal;
    }
}
