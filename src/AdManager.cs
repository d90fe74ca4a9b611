/*
 * Wraps one ad mediation backend behind a singleton that game code calls to request and show
 * interstitial and rewarded video ads. Initialize starts the backend and subscribes private
 * handlers to its static events. Each handler logs tracking events where relevant, relays to the
 * matching public Action, and may request the next ad after a close. Every show call first passes
 * an age-policy check from CoppaGDPRChecker, which can show a popup, fail at once, or let the ad
 * play. InterstitialInfo separately holds interstitial settings read from JSON config rows.
 */
using System;
using System.Collections.Generic;
using Mediations;
using UnityEngine;

public class InterstitialInfo
{
    public bool   enabled      =false;
    public int    unlockLv     =0 ;
    /// <summary>
    /// Compared against the user's reg_since_ago in Print: smaller registration ages select
    /// count_before, the rest select count_after.
    /// </summary>
    public int    since        =0 ;
    public int    count_before =0 ;
    public int    count_after  =0 ;
    public bool   shown_to_payer = false;
    /// <summary>
    /// Holds lower-cased entries split from a comma-separated config string; spaces around the
    /// commas stay part of each entry.
    /// </summary>
    public  List<string>            listExecludeCountry = new List<string>();

     public InterstitialInfo(bool _enabled, int _unlock, int _since, int _before, int _after, bool _toPayer)
     {
         enabled = _enabled;
         unlockLv = _unlock;
         since = _since;
         count_before = _before;
         count_after = _after;
         shown_to_payer = _toPayer;
     }
     
     /// <summary>
     /// Expects at least two rows: row 0 supplies every setting and the before-count, row 1 only
     /// the after-count; fewer rows make the list indexer throw ArgumentOutOfRangeException.
     /// </summary>
     public void Init(List<ADList_Json> listJson)
     {
         // Integer flags from the JSON become true only when they equal 1; any other value,
         // including 2, reads as false.
         enabled       =  listJson[0].ad_activation == 1;
         unlockLv      =  listJson[0].unlock_level;
         since         =  listJson[0].reg_since_ago;
         string[] tempList = listJson[0].exclude_country.ToLower().Split(',');
         listExecludeCountry = new List<string>(tempList);
         count_before  =  listJson[0].play_count;
         count_after   =  listJson[1].play_count;
         shown_to_payer = listJson[0].shown_to_payer == 1;
         
     }

     public void Print()
     {
        int count = 0;
        
        // Example: with since 7, a reg_since_ago of 3 selects count_before, while 7 or more
        // selects count_after; the chosen value is logged in brackets.
        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < since)
        {
            count = count_before;
        }
        else
        {
            count = count_after;
        }
        
         Debug.LogFormat("Enabled : {0} unlockLv : {1} since : {2}  count :{3} / {4} [{5}]  showntoPayer :{6}", enabled, unlockLv, since,count_before, count_after, count, shown_to_payer);
         
     }
}
public class AdManager : Singleton<AdManager>
{
    /// <summary>
    /// Compared with GameConstant.AD_RETRY_COUNT in IsAdBlocked, and cleared whenever a rewarded
    /// video loads.
    /// </summary>
    private int retryCount = 0;

    public Action OnInterstitialLoaded;
    public Action OnInterstitialShown;
    public Action OnInterstitialClicked;
    public Action OnInterstitialClosed;

    public Action OnRewardVideoLoaded;
    public Action OnRewardVideoFailedToLoad;
    public Action OnRewardVideoShown;
    public Action OnRewardVideoFailedToPlay;
    public Action OnRewardVideoClicked;
    public Action OnRewardVideoRewarded;
    public Action OnRewardVideoClosed;

    /// <summary>
    /// One-shot callback for the current ShowRewardVideo call; it is cleared after it runs, so a
    /// result arriving with no new show request is dropped.
    /// </summary>
    private Action<bool> OnRewardVideoResult;

    /// <summary>
    /// Set in implShowInterstitial and sent as the tag with the FacebookManager step events from
    /// the shown, clicked and closed handlers.
    /// </summary>
    private GameConstant.ADType currentInterstitialType;
#region MediationAD

    private BaseMediation mediation = new MoPubMediation();

#endregion
    

    /// <summary>
    /// Rebuilt for each interstitial show with only its scene description under ca_scene.
    /// </summary>
    private Dictionary<string, string> dicAppsFlyerParams = new Dictionary<string, string>();

    protected AdManager()
    {
    }

    /// <summary>
    /// Call this once: the handlers are added to static events, so each further call adds another
    /// subscription and each event then runs its handler one more time.
    /// </summary>
    public void Initialize()
    {
        mediation.Initialize();

        BaseMediation.OnInterstitialLoaded += InterstitialLoaded;
        BaseMediation.OnInterstitialShown += InterstitialShown;
        BaseMediation.OnInterstitialClicked += InterstitialClicked;
        BaseMediation.OnInterstitialClosed += InterstitialClosed;

        BaseMediation.OnRewardVideoLoaded += RewardVideoLoaded;
        BaseMediation.OnRewardVideoFailedToLoad += RewardVideoFailedToLoad;
        BaseMediation.OnRewardVideoShown += RewardVideoShown;
        BaseMediation.OnRewardVideoFailedToPlay += RewardVideoFailedToPlay;
        BaseMediation.OnRewardVideoClicked += RewardVideoClicked;
        BaseMediation.OnRewardVideoRewarded += RewardVideoRewarded;
        BaseMediation.OnRewardVideoClosed += RewardVideoClosed;
        BaseMediation.OnRewardVideoResult += RewardVideoResult;
    }

    #region InterstitialAD

    /// <summary>
    /// Ads are allowed only when the age-check singleton exists and reports the user as over 13.
    /// </summary>
    private bool IsAvailableAge()
    {
        if (Singleton<CoppaGDPRChecker>.Instance == null)
        {
            return false;
        }

        return Singleton<CoppaGDPRChecker>.Instance.IsOver13;
    }

    /// <summary>
    /// Ready only when a backend exists, the age check passes and the backend reports a loaded
    /// interstitial.
    /// </summary>
    public bool IsInterstitialReady()
    {
        if (mediation == null)
        {
            return false;
        }

        if (IsAvailableAge() == false)
        {
            return false;
        }
        
        return mediation.IsInterstitialReady();
    }

    public void RequestInterstitialAD()
    {
        mediation.RequestInterstitialAD();
    }

    private void InterstitialLoaded()
    {
        if (OnInterstitialLoaded != null)
        {
            OnInterstitialLoaded();
        }
    }

    private void InterstitialShown()
    {
        // Step numbers 1, 2 and 3 mark shown, clicked and closed for the type stored by
        // implShowInterstitial.
        Singleton<FacebookManager>.Instance.SendAppEventInterstitialStep(this.currentInterstitialType, 1);
        Singleton<FacebookManager>.Instance.SendAppEventInterstitialStarted(this.currentInterstitialType);

        LogAppsFlayer.AdView(LogAppsFlayer.AdType.Interstitial);
        if (OnInterstitialShown != null)
        {
            OnInterstitialShown();
        }
    }
    

    private void InterstitialClicked()
    {
        Singleton<FacebookManager>.Instance.SendAppEventInterstitialStep(this.currentInterstitialType, 2);
        LogAppsFlayer.AdClick(LogAppsFlayer.AdType.Interstitial);

        if (OnInterstitialClicked != null)
        {
            OnInterstitialClicked();
        }
    }

    /// <summary>
    /// Also used as the fallback when an interstitial cannot play (popup refused, age already asked
    /// today, or nothing loaded), so listeners waiting on OnInterstitialClosed continue either way.
    /// </summary>
    private void InterstitialClosed()
    {
        Singleton<FacebookManager>.Instance.SendAppEventInterstitialStep(this.currentInterstitialType, 3);

        if (this.OnInterstitialClosed != null)
        {
            this.OnInterstitialClosed();
        }

        // Preloads the next interstitial when the backend is set to load again after each play,
        // including the fallback paths where nothing was shown.
        if (this.mediation.LoadInterstitialAfterPlay == true)
        {
            this.RequestInterstitialAD();
        }
    }

    #endregion InterstitialAD

    #region RewardVideo

    public bool IsRewardVideoReady()
    {
        if (mediation == null)
        {
            return false;
        }

        if (IsAvailableAge() == false)
        {
            return false;
        }
        
        return mediation.IsRewardVidoeReady();
    }

    /// <summary>
    /// Logs the request with the backend's reward unit ID before loading; this also runs on the
    /// automatic reload after a close.
    /// </summary>
    public void RequestRewardVideo()
    {
        this.SendRewardRequestEvent(mediation.RewardADUnitID);

        mediation.RequestRewardVideo();
    }

    private void RewardVideoLoaded()
    {
        // A successful load clears the retry counter, so IsAdBlocked no longer reports a block
        // from the count alone.
        ResetRetryCount();
        
        if (OnRewardVideoLoaded != null)
        {
            OnRewardVideoLoaded();
        }
    }

    private void RewardVideoFailedToLoad()
    {
        if (OnRewardVideoFailedToLoad != null)
        {
            OnRewardVideoFailedToLoad();
        }
    }

    private void RewardVideoShown()
    {
        LogAppsFlayer.AdView(LogAppsFlayer.AdType.Reward);
        if (OnRewardVideoShown != null)
        {
            OnRewardVideoShown();
        }
    }

    private void RewardVideoFailedToPlay()
    {
        if (OnRewardVideoFailedToPlay != null)
        {
            OnRewardVideoFailedToPlay();
        }
    }

    private void RewardVideoClicked()
    {
        LogAppsFlayer.AdClick(LogAppsFlayer.AdType.Reward);

        if (OnRewardVideoClicked != null)
        {
            OnRewardVideoClicked();
        }
    }

    private void RewardVideoRewarded()
    {
        if (OnRewardVideoRewarded != null)
        {
            OnRewardVideoRewarded();
        }
    }

    private void RewardVideoClosed()
    {
        if (OnRewardVideoClosed != null)
        {
            OnRewardVideoClosed();
        }

        // Preloads the next rewarded video, which also sends another request event through
        // RequestRewardVideo.
        if (this.mediation.LoadRewardAfterPlay == true)
        {
            this.RequestRewardVideo();
        }
    }

    /// <summary>
    /// Delivers the result 0.1 seconds later through dealyedNotify, then clears the callback so it
    /// fires once per show request; with no stored callback the result is ignored.
    /// </summary>
    private void RewardVideoResult(bool result)
    {
        if (OnRewardVideoResult != null)
        {
            StartCoroutine(
                dealyedNotify(
                    () =>
                    {
                        OnRewardVideoResult(result);
                        OnRewardVideoResult = null;
                    }
                    
                    
                    ));
        }
    }

    public void ShowRewardVideo(Action<bool> OnResult)
    {
        Debug.Log("[AD] - ShowRewardVideo");

        // Stored before the policy checks so the early failure paths below also reach the caller
        // through RewardVideoResult.
        OnRewardVideoResult = OnResult;


        if (Singleton<CoppaGDPRChecker>.Instance.NeedToAgreeCoppaPolicy)
        {
            // If the age question was already asked today, the video is refused at once with false
            // instead of asking again.
            if (Singleton<CoppaGDPRChecker>.Instance.AskAgeToday)
            {
                RewardVideoResult(false);
                return;
            }

            // The popup's answer decides the outcome: true plays the video, false reports failure
            // to the stored callback.
            Singleton<CoppaGDPRChecker>.Instance.ShowReservedCoppaPopup(
                (result) =>
                {
                    if (result)
                    {
                        mediation.ShowRewardVideo();
                    }
                    else
                    {
                        RewardVideoResult(false);
                    }
                }
            );
        }
        else
        {
            mediation.ShowRewardVideo();
        }
    }

    #endregion RewardVideo

    #region AdRetryCount
    
    public void ResetRetryCount()
    {
        this.retryCount = 0;
    }

    public bool IsAdBlocked()
    {
        // The block is logged here even when the age check below returns true for its own reason.
        bool blocked = retryCount >= GameConstant.AD_RETRY_COUNT;
        if (blocked)
        {
            Debug.Log("[TP_AD] AD BLOCKED");
        }

        // A failed age check blocks ads whatever the retry count is.
        if (IsAvailableAge() == false)
        {
            return true;
        }
        
        return blocked;
    }
    
    #endregion
    public void ShowInterstitial(GameConstant.ADType type, string sceneDesc)
    {
        Debug.Log("[AD] - ShowInterstitialAD");
        if (Singleton<CoppaGDPRChecker>.Instance.NeedToAgreeCoppaPolicy)
        {
            if (Singleton<CoppaGDPRChecker>.Instance.AskAgeToday)
            {
                // Treated as a close so the caller's after-ad flow runs even though nothing was
                // shown.
                this.InterstitialClosed();
                return;
            }

            Singleton<CoppaGDPRChecker>.Instance.ShowReservedCoppaPopup(
                (result) =>
                {
                    if (result)
                    {
                        this.implShowInterstitial(type, sceneDesc);
                    }
                    else
                    {
                        this.InterstitialClosed();
                    }
                }
            );
        }
        else
        {
            this.implShowInterstitial(type, sceneDesc);
        }
    }

    #region private method

    /// <summary>
    /// Stores the type and scene for the tracking handlers before showing; this checks backend
    /// readiness directly, and when nothing is loaded the close handler runs instead.
    /// </summary>
    private void implShowInterstitial(GameConstant.ADType type, string sceneDesc)
    {
        this.currentInterstitialType = type;
        this.dicAppsFlyerParams.Clear();
        this.dicAppsFlyerParams["ca_scene"] = sceneDesc;

        if (mediation.IsInterstitialReady())
        {
            this.mediation.ShowInterstitialAD();
        }
        else
        {
            this.InterstitialClosed();
        }
    }

    #endregion

    #region Corotine

    /// <summary>
    /// WaitForSeconds counts scaled game time, so with a time scale of zero the callback waits
    /// until time runs again.
    /// </summary>
    private System.Collections.IEnumerator dealyedNotify(Action OnFinished)
    {
        yield return new WaitForSeconds(0.1f);
        OnFinished();
    }    

    #endregion

    #region  console log
    private void SendRewardRequestEvent(string rewardADUnitID)
    {
        Dictionary<string, string> dicParams = new Dictionary<string, string>();
        dicParams.Add("ca_placementID", rewardADUnitID);
        Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_requested", dicParams, true, true);
    }

    public void ShowAdRemovePopupIfNeed(Action OnComplete)
    {
       // A zero from GetOncePerDay under the popup key shows the remove-ads popup and hands
       // OnComplete to its close handler; any other value calls OnComplete right away when one is
       // given.
       if (Singleton<LocalDataManager>.Instance.GetOncePerDay(RemoveAdInfo.ONCE_PER_DAY_POPUP_KEY) == 0)
       {
           PopupSingleton<RemoveAdPopup>.Instance.ShowPopup();
           PopupSingleton<RemoveAdPopup>.Instance.ClosePopupHandler = OnComplete;

       }
       else
       {
           if (OnComplete != null)
           {
               OnComplete();
           }
       }
    }


    public bool NeedToShowAdRemovePopup()
    {
        return false;
    }

    public void SetGDPRAgreement()
    {
        // Reads GameGlobalData.IsGDPRAccepted at call time, so the backend only sees later consent
        // changes if this is called again.
        mediation.SetGDPRAgreement(GameGlobalData.IsGDPRAccepted);
    }

    #endregion
}
