/*
 * Defines the ad mediation contract and a fallback. BaseMediation's virtual members do nothing,
 * report not ready and return empty unit IDs, so callers can use any subclass the same way.
 * Subclasses raise the static interstitial and reward video events through the protected Notify
 * methods, which skip events that have no listener. Because the events are static, listeners are
 * shared by every mediation instance. DummyMediation only logs on Initialize and answers each
 * reward request with a failed-to-load event.
 */
using System;
using UnityEngine;

namespace Mediations
{
    public class BaseMediation
    {
        /// <summary>
        /// Set by a subclass once its SDK reports ready; the base class and DummyMediation leave it
        /// false.
        /// </summary>
        protected bool isInitialized = false;

        public bool IsInitialized { get { return isInitialized; } }

        public virtual void Initialize() { }

        /// <summary>
        /// Both after-play flags stay false here and are exposed read-only; a subclass sets them
        /// once it has set up that ad type.
        /// </summary>
        protected bool loadInterstitialAfterPlay = false;

        public bool LoadInterstitialAfterPlay { get { return loadInterstitialAfterPlay; } }

        protected bool loadRewardAfterPlay = false;

        public bool LoadRewardAfterPlay { get { return loadRewardAfterPlay; } }

        /// <summary>
        /// The base class returns empty unit IDs; subclasses that back real units override them.
        /// </summary>
        public virtual string InterstitialADUnitID { get { return string.Empty; } }

        public virtual string RewardADUnitID { get { return string.Empty; } }

        public virtual void SetGDPRAgreement(bool isAgreed) { }

        #region InterstitialAD

        /// <summary>
        /// These are static, so subscribers stay attached across instances until they are removed.
        /// </summary>
        public static Action OnInterstitialLoaded;
        public static Action OnInterstitialShown;
        public static Action OnInterstitialClosed;
        public static Action OnInterstitialClicked;

        public virtual void RequestInterstitialAD() { }

        public virtual void ShowInterstitialAD() { }

        /// <summary>
        /// Defaults to false, and DummyMediation keeps that, so it never reports an interstitial
        /// ready.
        /// </summary>
        public virtual bool IsInterstitialReady() { return false; }

        /// <summary>
        /// Each Notify method checks for null first, because invoking a delegate with no
        /// subscribers throws NullReferenceException.
        /// </summary>
        protected void NotifyInterstitialLoaded()
        {
            if (OnInterstitialLoaded != null)
            {
                OnInterstitialLoaded();
            }
        }

        protected void NotifyInterstitialShown()
        {
            if (OnInterstitialShown != null)
            {
                OnInterstitialShown();
            }
        }

        protected void NotifyInterstitialClosed()
        {
            if (OnInterstitialClosed != null)
            {
                OnInterstitialClosed();
            }
        }

        protected void NotifyInterstitialClicked()
        {
            if (OnInterstitialClicked != null)
            {
                OnInterstitialClicked();
            }
        }

        #endregion InterstitialAD

        #region RewardVideo

        public static Action OnRewardVideoLoaded;

        public static Action OnRewardVideoFailedToLoad;

        public static Action OnRewardVideoShown;

        public static Action OnRewardVideoFailedToPlay;

        public static Action OnRewardVideoClosed;

        public static Action OnRewardVideoRewarded;

        public static Action OnRewardVideoClicked;

        /// <summary>
        /// Raised with one flag that tells whether the video ended with a reward; MoPubMediation
        /// raises it on close.
        /// </summary>
        public static Action<bool> OnRewardVideoResult;

        public virtual void RequestRewardVideo() { }

        public virtual void ShowRewardVideo() { }

        /// <summary>
        /// The name is kept as spelled, and overrides must use the same spelling.
        /// </summary>
        public virtual bool IsRewardVidoeReady() { return false; }

        protected void NotifyRewardVideoLoaded()
        {
            if (OnRewardVideoLoaded != null)
            {
                OnRewardVideoLoaded();
            }
        }

        protected void NotifyRewardVideoFailedToLoad()
        {
            if (OnRewardVideoFailedToLoad != null)
            {
                OnRewardVideoFailedToLoad();
            }
        }

        protected void NotifyRewardVideoShown()
        {
            if (OnRewardVideoShown != null)
            {
                OnRewardVideoShown();
            }
        }

        protected void NotifyRewardVideoFailedToPlay()
        {
            if (OnRewardVideoFailedToPlay != null)
            {
                OnRewardVideoFailedToPlay();
            }
        }

        protected void NotifyRewardVideoClosed()
        {
            if (OnRewardVideoClosed != null)
            {
                OnRewardVideoClosed();
            }
        }

        protected void NotifyRewardVideoRewarded()
        {
            if (OnRewardVideoRewarded != null)
            {
                OnRewardVideoRewarded();
            }
        }

        protected void NotifyRewardVideoClicked()
        {
            if (OnRewardVideoClicked != null)
            {
                OnRewardVideoClicked();
            }
        }

        protected void NotifyRewardVideoResult(bool result)
        {
            if (OnRewardVideoResult != null)
            {
                OnRewardVideoResult(result);
            }
        }

        #endregion RewardVideo
    }

    public class DummyMediation : BaseMediation
    {
        public override void Initialize()
        {
            Debug.Log("[AD] Dummy Initialize");
        }

        /// <summary>
        /// Answers each request synchronously with a failed-to-load event, before this method
        /// returns.
        /// </summary>
        public override void RequestRewardVideo()
        {
            NotifyRewardVideoFailedToLoad();
        }
    }
}
