/*
 * Models event missions built from server mission info, with each subclass tying progress to
 * particular Notifier events and opening the screen where that mission is played. After
 * SubscribeProgress, matching events run OnProgress, which reports the increment to the server and
 * adds it locally. When the goal is reached, the mission clamps its count, marks itself cleared,
 * unsubscribes and invokes CompleteNotifier. isCleared gates all further progress. isClaimed
 * starts from the server's clear date and is later set by the popup once the reward is collected.
 */
using System;
using UnityEngine;
namespace EventMission {
    public class BaseMission {
        protected int currentCount;
        protected int goalCount;
        public int evtID;
        public int id;
        public eMissionType type;
        public int rewardID;
        public int rewardCount;
        public bool isCleared;
        public bool isClaimed;

        public Action<BaseMission> CompleteNotifier;

        public BaseMission() {
            id = -1;
            type = eMissionType.UNKNOWN;
        }

        /// <summary>
        /// isCleared comes from the counts, so 5 of 5 gives true and 3 of 5 gives false. isClaimed
        /// is true whenever the server sent a non-empty clear_date.
        /// </summary>
        public BaseMission(NetworkManager.MissionInfoResult rawInfo) {
            this.evtID = rawInfo.ev_id;
            this.id = rawInfo.mid;
            this.type = (eMissionType)rawInfo.type;
            currentCount = rawInfo.currentCount;
            goalCount = rawInfo.goalCount;
            rewardID = rawInfo.rewardID;
            rewardCount = rawInfo.rewardCount;
            isCleared = currentCount >= goalCount;
            isClaimed = !string.IsNullOrEmpty(rawInfo.clear_date);
        }

        public virtual int CurrentCount { get { return currentCount; } }
        public virtual int GoalCount { get { return goalCount; } }
        /// <summary>
        /// The raw goal, for use where GoalCount is overridden for display.
        /// </summary>
        public int RealGoalCount { get { return goalCount; } }

        public virtual void SubscribeProgress() { }
        public virtual void UnsubscribeProgress() { }

        protected void OnProgress() {
            OnProgress(1);
        }

        /// <summary>
        /// Reports the increment to the server before adding it locally. For example, 4 of 5 plus 1
        /// reaches 5 and completes the mission. Once the mission is cleared, later events do
        /// nothing.
        /// </summary>
        protected void OnProgress(int count) {
            if (isCleared)
                return;

            Singleton<NetworkManager>.Instance.RequestEventMissionProgress(evtID, id, count);
            currentCount += count;
            if (CheckComplete()) {
                OnMissionComplete();
            }
        }

        protected void OnMissionComplete() {
            // Clamps any overshoot, so 4 plus 3 against a goal of 5 shows 5 of 5 rather than 7.
            currentCount = goalCount;
            isCleared = true;
            // Unsubscribing here stops further event calls once the mission is done.
            UnsubscribeProgress();

            if (CompleteNotifier != null)
                CompleteNotifier(this);
        }

        protected bool CheckComplete() {
            return (currentCount >= goalCount);
        }

        public virtual void GoToMission() {
            Debug.Log("[Evt-M] BaseMission::GoToMission");
        }
    }

    public class ClearNewLevelMission : BaseMission {
        public ClearNewLevelMission(NetworkManager.MissionInfoResult rawInfo) : base(rawInfo) { }

        public override void SubscribeProgress() {
            Notifier.NewLevelClear += OnProgress;
            Notifier.ChampLevelClear += OnProgress;
        }

        public override void UnsubscribeProgress() {
            Notifier.NewLevelClear -= OnProgress;
            Notifier.ChampLevelClear -= OnProgress;
        }

        public override void GoToMission() {
            // Players in a champ league who still have uncleared champ levels are sent to their
            // league level. Everyone else plays their current game level.
            if (Singleton<MetaContentsManager>.Instance.champLeagueManager.IsPlayerJoinedLeague() && !Singleton<MetaContentsManager>.Instance.champLeagueManager.IsUserClearAllChampLevel()) {
                GameGlobalData.isChampLeagueLevel = true;
                GameGlobalData.NowPlayLevel = Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel();
                POPUP_DEFINE.Add(PopupType.GAME_BOARD);
            }
            else {
                GameGlobalData.isChampLeagueLevel = false;
                GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
                if (GameGlobalData.NowPlayLevel > GameGlobalData.GameMaxLevel) // 갱신전 유저정보
                    GameGlobalData.NowPlayLevel = GameGlobalData.GameMaxLevel;

                POPUP_DEFINE.Add(PopupType.GAME_BOARD);
            }
        }
    }

    public class ClearTreasureLevelMission : BaseMission {
        public ClearTreasureLevelMission(NetworkManager.MissionInfoResult rawInfo) : base(rawInfo) { }

        /// <summary>
        /// Shown as 0 of 1 or 1 of 1. The stored count is a reached level compared with goalCount,
        /// not a tally, so it reads as done only when the two are equal.
        /// </summary>
        public override int CurrentCount {
            get {
                if (currentCount == goalCount)
                    return 1;
                return 0;
            }
        }

        public override int GoalCount { get { return 1; } }

        public override void SubscribeProgress() {
            Notifier.TreasureClear += OnClear;
        }

        public override void UnsubscribeProgress() {
            Notifier.TreasureClear -= OnClear;
        }

        private void OnClear(int level) {
            if (isCleared)
                return;

            // The event's level replaces the count instead of adding to it, so clearing level 7
            // against a goal of 5 completes the mission. goalCount, not the level, is then
            // reported to the server.
            currentCount = level;

            if (CheckComplete()) {
                Singleton<NetworkManager>.Instance.RequestEventMissionProgress(evtID, id, goalCount);
                OnMissionComplete();
            }
        }

        public override void GoToMission() {
            POPUP_DEFINE.Add(PopupType.TREASURE_MAP);
        }
    }

    public class CollectMedalMission : BaseMission {
        public CollectMedalMission(NetworkManager.MissionInfoResult rawInfo) : base(rawInfo) { }

        public override void SubscribeProgress() {
            Notifier.EarnMedal += OnProgress;
        }

        public override void UnsubscribeProgress() {
            Notifier.EarnMedal -= OnProgress;
        }

        public override void GoToMission() {
            POPUP_DEFINE.Add(PopupType.MEDAL_MAP);
        }
    }

    public class EarnCrystalTrophyMission : BaseMission {
        public EarnCrystalTrophyMission(NetworkManager.MissionInfoResult rawInfo) : base(rawInfo) { }

        public override void SubscribeProgress() {
            Notifier.EarnCrystalTrophy += OnProgress;
        }

        public override void UnsubscribeProgress() {
            Notifier.EarnCrystalTrophy -= OnProgress;
        }

        public override void GoToMission() {
            var maxLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
            // Searches downward from the player's level for the highest level with a star point of
            // 3. For example, game_level 10 with 3 stars first found at level 8 opens level 8. If
            // no level matches, nothing opens.
            for (int i = maxLevel; i >= 0; i--) {
                if (Singleton<GameDataManager>.Instance.GetStarPoint(i) == 3) {
                    GameGlobalData.NowPlayLevel = i;
                    GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.QUEST;
                    GameGlobalData.isChampLeagueLevel = false;
                    POPUP_DEFINE.Add(PopupType.GAME_BOARD);
                    break;
                }
            }
        }
    }

    public class RequestLifeMission : BaseMission {
        public RequestLifeMission(NetworkManager.MissionInfoResult rawInfo) : base(rawInfo) { }

        public override void SubscribeProgress() {
            Notifier.LifeRequest += OnProgress;
        }

        public override void UnsubscribeProgress() {
            Notifier.LifeRequest -= OnProgress;
        }

        public override void GoToMission() {
            POPUP_DEFINE.Add(PopupType.LIFE_POPUP);
        }
    }

    public class UseShareMission : BaseMission {
        public UseShareMission(NetworkManager.MissionInfoResult rawInfo) : base(rawInfo) { }

        public override void SubscribeProgress() {
            Notifier.UseShare += OnProgress;
        }

        public override void UnsubscribeProgress() {
            Notifier.UseShare -= OnProgress;
        }

        public override void GoToMission() {
            POPUP_DEFINE.Add(PopupType.SHARE_OR_CONNECT);
        }
    }
}
