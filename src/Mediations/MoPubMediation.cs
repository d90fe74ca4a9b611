/*
 * Connects BaseMediation to the MoPub SDK on Android, with AppLovin as the only mediated network
 * and each ad type using the first entry of its unit array. Initialize sets up AppLovin, starts
 * the MoPub SDK and then waits for its initialized event. Only after that event are the
 * interstitial and reward video handlers attached and the first ads requested. SDK callbacks
 * update the loaded and finished flags behind the readiness checks and are forwarded to the static
 * BaseMediation events. A reward video's result is reported on close and tells whether a reward
 * callback came after the video was shown.
 */
using UnityEngine;

namespace Mediations
{
    public class MoPubMediation : BaseMediation
    {
        /// <summary>
        /// Set by the loaded callback and cleared on dismiss; IsInterstitialReady reports this
        /// value.
        /// </summary>
        bool isInterstitialLoaded;
        bool isRewardADLoaded;
        /// <summary>
        /// Reset when a reward video is shown and set when its reward arrives, so its value at
        /// close tells whether that showing earned a reward.
        /// </summary>
        bool isRewardADFinished;

        private readonly string APPLOVIN_SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";
        private readonly string[] _interstitialAdUnits = { "YOUR_INTERSTITIAL_AD_UNIT_ID" };
        private readonly string[] _rewardedVideoAdUnits = { "YOUR_REWARDED_VIDEO_AD_UNIT_ID" };

        /// <summary>
        /// SDK logging is off by default. Set LogLevel before Initialize, because Initialize reads
        /// the value into the SDK configuration.
        /// </summary>
        private MoPubBase.LogLevel _logLevel = MoPubBase.LogLevel.MPLogLevelNone;

        public override string InterstitialADUnitID
        {
            // Uses index 0, and the SDK configuration also takes the first interstitial unit as
            // its AdUnitId.
            get { return _interstitialAdUnits[0]; }
        }

        public override string RewardADUnitID
        {
            get { return _rewardedVideoAdUnits[0]; }
        }

        public MoPubBase.LogLevel LogLevel
        {
            set { _logLevel = value; }
        }

        public override void Initialize()
        {
            Debug.Log("[AD] Mopub Initialize");
            // AppLovin is given its key and started directly, and the same key is also passed in
            // the MoPub configuration below.
            InitializeAdNetworks();

            // Initialize MoPub SDK
            var configuration = new MoPubBase.SdkConfiguration
            {
                AdUnitId = _interstitialAdUnits[0],
                LogLevel = _logLevel,
                MediatedNetworks = new MoPubBase.MediatedNetwork[]
                {
                    new MoPubBase.SupportedNetwork.AppLovin
                    {
                        NetworkConfiguration = new System.Collections.Generic.Dictionary<string, object>()
                        {
                            {"sdk_key", APPLOVIN_SDK_KEY}
                        }
                    },
                }
            };

            // Initialize the SDK
            MoPubAndroid.InitializeSdk(configuration);
            // Everything after SDK start-up waits for this event: isInitialized, handler
            // registration and the first ad requests.
            MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;
        }

        void OnSdkInitializedEvent(string adUnitID)
        {
            Debug.Log("[AD] Mopub Initialize - successed");
            // Marked ready before the ad types are wired, so IsInitialized is already true when
            // the first requests go out.
            isInitialized = true;
            InitializeInterstitial();
            InitializeRewardAD();
        }

        void InitializeAdNetworks()
        {
            AppLovin.SetSdkKey(APPLOVIN_SDK_KEY);
            AppLovin.InitializeSdk();
        }

        void InitializeInterstitial()
        {
            loadInterstitialAfterPlay = true;

            MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
            MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
            MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
            MoPubManager.OnInterstitialClickedEvent += OnInterstitialClickedEvent;

            // Handlers are attached before the plugins load and the first request is made, so an
            // immediate load callback is not missed.
            MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
            RequestInterstitialAD();
        }

        public override void RequestInterstitialAD()
        {
            Debug.Log("[AD] Mopub - RequestInterstitialAD");
            MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0], string.Empty, string.Empty);
        }

        public override void ShowInterstitialAD()
        {
            Debug.Log("[AD] Mopub - ShowInterstitialAD");
            MoPubAndroid.ShowInterstitialAd(_interstitialAdUnits[0]);
        }

        public override bool IsInterstitialReady()
        {
            return isInterstitialLoaded;
        }

        void OnInterstitialLoadedEvent(string adUnitId)
        {
            Debug.Log("[AD] Mopub - OnInterstitialLoadedEvent");
            isInterstitialLoaded = true;
            NotifyInterstitialLoaded();
        }

        void OnInterstitialShownEvent(string adUnitId)
        {
            Debug.Log("[AD] Mopub - OnInterstitialShownEvent");
            NotifyInterstitialShown();
        }

        void OnInterstitialDismissedEvent(string adUnitId)
        {
            Debug.Log("[AD] Mopub - OnInterstitialDismissedEvent");
            // Cleared on dismiss because a shown interstitial is used up, so the flag reads false
            // until the next RequestInterstitialAD loads successfully.
            isInterstitialLoaded = false;
            NotifyInterstitialClosed();
        }

        void OnInterstitialClickedEvent(string adUnitId)
        {
            Debug.Log("[AD] Mopub - OnInterstitialClickedEvent");
            NotifyInterstitialClicked();
        }

        private void InitializeRewardAD()
        {
            loadRewardAfterPlay = true;
            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
            MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
            MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClickedEvent;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;

            MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);

            RequestRewardVideo();
        }
        public override void RequestRewardVideo()
        {
            Debug.Log("[AD] Mopub - RequestRewardVideo");
            MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits[0], null, null, null, 99999.0, 99999.0, null);
        }

        public override void ShowRewardVideo()
        {
            // All audio is paused before the video starts, and nothing in this class resumes it.
            AudioController.PauseAll(0f);
            Debug.Log("[AD] Mopub - ShowRewardVideo");
            MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits[0], null);
        }
        public override bool IsRewardVidoeReady()
        {
            return isRewardADLoaded;
        }

        void OnRewardedVideoLoadedEvent(string adUnitId)
        {
            Debug.Log("[AD] Mopub - OnRewardedVideoLoadedEvent");
            isRewardADLoaded = true;
            NotifyRewardVideoLoaded();
        }

        void OnRewardedVideoFailedEvent(string adUnitId, string message)
        {
            Debug.Log("[AD] Mopub - OnRewardedVideoFailedEvent : " + message);
            // A load failure leaves isRewardADLoaded unchanged and does not retry.
            NotifyRewardVideoFailedToLoad();
        }

        void OnRewardedVideoShownEvent(string adUnitId)
        {
            Debug.Log("[AD] Mopub - OnRewardedVideoShownEvent");
            // Reset here so that a reward from an earlier showing cannot carry into this showing's
            // result.
            isRewardADFinished = false;
            NotifyRewardVideoShown();
        }

        void OnRewardedVideoFailedToPlayEvent(string adUnitId, string message)
        {
            Debug.LogError("[AD] Mopub - OnRewardedVideoFailedToPlayEvent : " + message);
            // A failed play clears the loaded flag, so IsRewardVidoeReady reads false until a new
            // load succeeds.
            isRewardADLoaded = false;
            NotifyRewardVideoFailedToPlay();
        }

        void OnRewardedVideoReceivedRewardEvent(string adUnitId, string data, float value)
        {
            Debug.Log("[AD] Mopub - OnRewardedVideoReceivedRewardEvent");
            isRewardADFinished = true;
            NotifyRewardVideoRewarded();
        }

        void OnRewardedVideoClickedEvent(string adUnitId)
        {
            Debug.Log("[AD] Mopub - OnRewardedVideoClickedEvent");
            NotifyRewardVideoClicked();
        }

        void OnRewardedVideoClosedEvent(string adUnitId)
        {
            Debug.Log("[AD] Mopub - OnRewardedVideoClosedEvent");

            // Closed is raised before Result. For example, shown, rewarded, then closed gives
            // Result(true), while shown then closed with no reward gives Result(false).
            isRewardADLoaded = false;
            NotifyRewardVideoClosed();
            Debug.Log("[AD] Mopub - OnRewardVideoResult - " + isRewardADFinished);
            NotifyRewardVideoResult(isRewardADFinished);
        }

        public override void SetGDPRAgreement(bool isAgreed)
        {
            // Maps the agreement straight onto MoPub's partner consent API: true grants consent
            // and false revokes it.
            if ( isAgreed )
            {
                MoPubAndroid.PartnerApi.GrantConsent();
            }
            else
            {
                MoPubAndroid.PartnerApi.RevokeConsent();
            }
        }
    }
}
