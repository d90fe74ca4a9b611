/*
 * Tracks one time-limited plus pack offer: its exposure rules, its first package and a countdown.
 * Manager.Initialize ignores null or empty input. Otherwise it passes the data to DataManager,
 * which starts a LifeManager timer that lowers pack_remain_time on each tick, and it may register
 * the popup in the pre-coinshop list. Play counting, the play count check and ShowPopup all stop
 * once pack_remain_time reaches zero. ShowPopup also stops once is_view is 1, and SendPopupShowed
 * sets that flag and reports it to the server.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OptimoveTargeting
{
    public class DataManager
    {

        #region 오픈무브 플러스팩
    
        private OptimoveExposeInfo exposeInfo = new OptimoveExposeInfo();
        public OptimoveExposeInfo ExposeInfo{ get{ return exposeInfo; }}

        private PackageList_Json packageInfo = new PackageList_Json();
        public PackageList_Json PackageInfo{ get{ return packageInfo; }}

        private Coroutine coroutineTimer;

        public System.Action<int> OnReaminTimeChange;

        public void Initialize(OptimoveExposeInfo info, List<PackageList_Json> listPacakge)
        {
            exposeInfo = info;
            // Only the first package is used; Manager.Initialize rejects an empty list before
            // calling this.
            packageInfo = listPacakge[0];

            exposeInfo.Log();

            Debug.LogFormat("[OptiMove] Package pid:{0} type:{1} name:{2} price:{3} ID_1:{4}  ID_1_Cnt:{5}", 
                                packageInfo.pid,
                                packageInfo.package_type,
                                packageInfo.name,
                                packageInfo.price,
                                packageInfo.bundle_1_id,
                                packageInfo.bundle_1_cnt);

            // Initializing again kills the previous timer, so only one OnTick stream lowers the
            // remaining time.
            if (coroutineTimer != null) 
            {
                Singleton<LifeManager>.Instance.KillTimer(coroutineTimer);
            }

            coroutineTimer = Singleton<LifeManager>.Instance.CreateTimer(OnTick);
        }

        void OnTick(int sec)
        {
            // Each tick subtracts sec. For example, 100 seconds left with ticks of 1 reaches 0
            // after 100 ticks, and then the timer is killed. Listeners get the new value on every
            // tick, including the last.
            exposeInfo.pack_remain_time -= sec;
            if (OnReaminTimeChange != null)
            {
                OnReaminTimeChange(exposeInfo.pack_remain_time);
            }

            if (exposeInfo.pack_remain_time <= 0)
            {
                if (coroutineTimer != null)
                {
                    Singleton<LifeManager>.Instance.KillTimer(coroutineTimer);
                }
            }
        }

        // 팝업 show 기록
        public bool IsPopupShowed 
        {
            get { return exposeInfo.is_view == 1;}
        }

        public void SetPopupShowed()
        {
            exposeInfo.is_view = 1;
        }

        #endregion 오픈무브 플러스팩
    }

    public class Manager
    {
        // 오픈무브 플러스팩
        private bool isInitialize = false;

        DataManager optimoveData = new DataManager();

        private bool popupShowOnSessionStart = false;

        public bool IsPopupShowedOnSessionStart
        {
            get
            {
                return popupShowOnSessionStart;
            }
        }


        public void SetPopupShowedOnSessionStart()
        {
            popupShowOnSessionStart = true;
        }

        public bool IsInitialized
        {
            get{ return isInitialize;}
        }
        public DataManager DataMgr
        {
            get{return optimoveData;}
        }

        public void Initialize(OptimoveExposeInfo _exposeInfo, List<PackageList_Json> _listPackage)
        {
            if (_exposeInfo == null)
            {
                return;
            }

            if (_listPackage == null || _listPackage.Count == 0) 
            { 
                return;
            }

            DataMgr.Initialize(_exposeInfo, _listPackage);
            
            // Registered only when is_before_coinshop is 1. isInitialize becomes true only after
            // valid input, and the play count methods check it first.
            if (IsBeforeCoinShop)
            {
                GameGlobalData.showBeforeCoinshop.AddPopup((int)eLobbyPopup.OPTIMOVE_PLUS_PACK, USE_POPUP_TYPE.ALL);
            }
            isInitialize = true;
        }


        int playCount = 0;
        public void IncreasePlayCount()
        {
            // Plays are counted only while the offer is initialized, still has time left and uses
            // a play count rule.
            if (isInitialize == false)
            {
                return;
            }

            if (DataMgr.ExposeInfo.pack_remain_time <= 0)
            {
                return;
            }

            if (IsShowWhenPlayCount == false)
            {
                return;
            }

            playCount++;
        }

        public bool IsPlayCountReachToShowPopup()
        {
            if (isInitialize == false)
            {
                return false;
            }

            if (DataMgr.ExposeInfo.pack_remain_time <= 0)
            {
                return false;
            }

            if (IsShowWhenPlayCount == false)
            {
                return false;
            }
            
            // With show_playcount 5, this returns true from the fifth counted play on;
            // ResetPlayCount starts the count over.
            if (playCount < DataMgr.ExposeInfo.show_playcount)
            {
                return false;
            }

            return true;
        }

        public void ResetPlayCount()
        {
            playCount = 0;
        }

        public bool IsPopupShowed()
        {
            return DataMgr.IsPopupShowed;
        }

        public bool IsShowOnce 
        {
            get { return DataMgr.ExposeInfo.is_once == 1; }
        }

        public bool IsBeforeCoinShop 
        {
            get { return DataMgr.ExposeInfo.is_before_coinshop == 1; }
        }

        public bool IsShowWhenPlayCount 
        {
            // A show_playcount of 0 turns the play count rule off.
            get { return DataMgr.ExposeInfo.show_playcount != 0; }
        }

        public bool IsBonus
        {
            get { return DataMgr.PackageInfo.package_type == (int)ePackageType.CoinBonus; }
        }

        public void ShowPopup()
        {
            if (DataMgr.IsPopupShowed)
            {
                return;
            }

            if (DataMgr.ExposeInfo.pack_remain_time <= 0)
            {
                return;
            }

            // In the lobby, before the start-up popups have been checked, the popup joins Lobby's
            // first-show list; in every other case it goes to POPUP_DEFINE.
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
				if (GameGlobalData.isCheckedGameStartUpPopup == false)
				{
					Singleton<Lobby>.Instance.AddFirstShowPopupList((int)eLobbyPopup.OPTIMOVE_PLUS_PACK);
				}
				else
				{
					POPUP_DEFINE.Add((int)eLobbyPopup.OPTIMOVE_PLUS_PACK);
				}
            }
            else
            {
                POPUP_DEFINE.Add((int)eLobbyPopup.OPTIMOVE_PLUS_PACK);
            }
        }

        public void SendPopupShowed()
        {
            // The popup is marked as shown locally before the request is sent, so IsPopupShowed
            // and ShowPopup see the change at once.
            DataMgr.SetPopupShowed();
            Singleton<NetworkManager>.Instance.SendOptivmovePopupShow();
        }

        public void SendBonusClaimed(int pid, System.Action OnComplete)
        {
            // Only forwards the package id and callback to NetworkManager; no local state changes
            // here.
            Singleton<NetworkManager>.Instance.SendOptivmoveBonusEarn(pid, OnComplete);
        }

    }
}
