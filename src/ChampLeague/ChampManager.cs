/*
 * Drives the champ league flow in the lobby: it decides whether the player qualifies, runs the
 * asynchronous startup network chain, and turns the results into popups, buttons and effects on
 * StageManager and Lobby. Initialize starts a chain of callbacks (reward check, league check, an
 * optional join, then ranking), and each reply handler starts the next request. League and player
 * state live in one DataManager, which InitializeData and SetRewardData fill from server replies.
 * The branches that end the chain set GameGlobalData.isCompleteChampLeagueNetwork, the shared
 * signal that startup network work is done. Most popup methods return early unless the league is
 * activated and the current scene is the lobby.
 */
using System;
using UnityEngine;

namespace ChampLeague
{
    public class ChampManager : MonoBehaviour
    {
        /// <summary>
        /// Set only after the player passes the prepare-level check in Initialize; Reset clears it
        /// again.
        /// </summary>
        bool isInitialize = false;
        /// <summary>
        /// Updated along the Initialize chain to record which qualification branch the player ended
        /// in; it stays UNKONWN until the chain reaches a decision.
        /// </summary>
        public PlayerState playerState = PlayerState.UNKONWN;
        public bool IsInitialized => isInitialize;

        public void Reset()
        {
            isInitialize = false;
        }

        /// <summary>
        /// The single store for league timing, the player's league status and rankings; replies are
        /// written into it and the query methods below read from it.
        /// </summary>
        DataManager leagueData = new DataManager();
        /// <summary>
        /// Set to true when the startup reward check reports a reward; nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool IsJoinedPreviousLeague;

        /// <summary>
        /// Checked by the popup methods and ShowChampButton: while false, they return without
        /// showing anything.
        /// </summary>
        bool isChampLeagueActivated = false;

        public void SetChampLeagueActivate(bool bActivate)
        {
            isChampLeagueActivated = bActivate;
            Debug.Log("리그 활성화 : " + bActivate);
        }

        public bool IsChampLeagueActivated => isChampLeagueActivated;
        public DataManager LeagueData => leagueData;

        bool isUserClearFirstLevel = false;
        public bool IsUserClearFirstLevel => isUserClearFirstLevel;

        public void SetUseClearFirstLevel(bool value)
        {
            isUserClearFirstLevel = value;
        }

        bool isClearLastChampLevel = false;
        public bool IsClearLastChampLevel => isClearLastChampLevel;

        public void SetIsClearLastChampLevel(bool value)
        {
            isClearLastChampLevel = value;
        }

        /// <summary>
        /// True while a ranking request is in flight; NetChampRank sets it and ChampRankHandler
        /// clears it, so at most one ranking request runs at a time.
        /// </summary>
        bool isPullingRankng = false;
        public bool IsPullingRanking => isPullingRankng;
        /// <summary>
        /// Built by SetRewardData from the reward check reply; while it is null, ShowRewardPopup
        /// does nothing.
        /// </summary>
        RewardInfo rewardInfo;
        public RewardInfo RewardInfo => rewardInfo;

        //이전 시즌에 참여했나? 항목 정보가 있다면 이전 시즌에 참여한것임
        public bool IsPlayerJoinPreviousLeague()
        {
            // A null list and an empty list both count as not having joined the previous season.
            if (leagueData.PrevRankingList != null && leagueData.PrevRankingList.Count > 0)
                return true;

            return false;
        }

        public void ClearRewardInfo()
        {
            rewardInfo = null;
        }

        /// <summary>
        /// Returns false when there is no user record, because both checks below read
        /// userInfo.game_level; otherwise true when the player is past the last normal level or
        /// inside the last stage.
        /// </summary>
        public bool NeedToCheckCampLeague()
        {
            if (Singleton<NetworkManager>.Instance.userInfo == null) return false;

            //특수 케이스 : 만렙이거나, 스테이지 마지막 이거나.
            if (IsUserClearAllLevel()) //레벨 기준으로 만렙
            {
                Debug.Log("NeedToCheckCampLeague : Clear All normal levels");
                return true;
            }

            if (IsUserInLastStage())
            {
                Debug.Log("NeedToCheckCampLeague : In last stage");
                return true;
            }

            Debug.Log("NeedToCheckCampLeague : no need to check");

            return false;
        }

        /// <summary>
        /// One-shot guard for ShowComingSoonPopupForNoMoreLevel; OnLeagueJoined re-arms it so a
        /// later failure can show the popup again.
        /// </summary>
        bool isShowComingSoonForNoMoreLevels = false;

        public bool IsUserInLastStage() //게임 레벨 기준으로 체크
        {
            int level = Singleton<NetworkManager>.Instance.userInfo.game_level;
            // A cleared current level counts as the next one, the same adjustment
            // IsUserClearAllLevel makes.
            if (GameGlobalData.isClearLevel) level++;

            // Each stage holds 15 levels: level 15 gives 14/15+1 = 1, level 16 gives 2, and level
            // 31 gives 3.
            int stage = (level - 1) / 15 + 1;

            Debug.LogFormat("IsUserInLastStage : {0} = Uesr:{1} vs Max:{2}", stage >= GameGlobalData.GameMaxStage, stage, GameGlobalData.GameMaxStage);

            return stage >= GameGlobalData.GameMaxStage;
        }

        public bool IsUserClearAllChampLevel()
        {
            // Strictly greater, so a player standing on the last league level has not cleared them
            // all until they advance past it.
            return GetPlayerLeagueLevel() > MaxChampLeagueLevel;
        }

        public bool IsUserClearAllLevel()  //일반 레벨기준으로 체크
        {
            int level = Singleton<NetworkManager>.Instance.userInfo.game_level;
            Debug.LogFormat("GameLevel :{0}   isClear :{1}", level, GameGlobalData.isClearLevel);

            // Example: with GameMaxLevel 1000, game_level 1000 and the level cleared gives 1001 >
            // 1000, so every normal level counts as cleared; without the clear the value stays
            // 1000 and the result is false.
            if (GameGlobalData.isClearLevel) level++;

            Debug.LogFormat("IsUserClearAllLevel : {0} = Uesr:{1} vs Max:{2}", level > GameGlobalData.GameMaxLevel, level, GameGlobalData.GameMaxLevel);

            return level > GameGlobalData.GameMaxLevel;
        }

        public bool IsLeagueOn()
        {
            // The league counts as on while the LeagueInfo countdown is above zero.
            Debug.LogFormat("IsLeagueOn : {0} => remainTime : {1}", leagueData.LeagueInfo.IsLeagueOn(), leagueData.LeagueInfo.RemainTime);
            return leagueData.LeagueInfo.IsLeagueOn();
        }

        public bool IsLeagueJoinable()
        {
            Debug.Log("IsLeagueJoinable : " + leagueData.LeagueInfo.IsLeagueJoinable());
            return leagueData.LeagueInfo.IsLeagueJoinable();
        }

        public bool IsPlayerJoinedLeague()
        {
            return leagueData.MyInfo.IsJoinedLeague();
        }

        public int GetPlayerLeagueLevel()
        {
            return leagueData.MyInfo.LeagueLevel;
        }

        public int MaxChampLeagueLevel
        {
            get
            {
                Debug.LogFormat("Start:{0}    Count:{1}", GameGlobalData.champ_league_start_level, GameGlobalData.champ_league_use_level);
                // The range is inclusive: with start 1001 and 50 levels, the last league level is
                // 1001 + 50 - 1 = 1050.
                return GameGlobalData.champ_league_start_level + GameGlobalData.champ_league_use_level - 1;
            }
        }

        public void IncreaseLeagueLevel()
        {
            // Changes only the local value in MyLeagueInfo; no request is sent from here.
            leagueData.MyInfo.IncreaseLeagueLevel();
        }

        bool IsUserInChampLeaguePrepareLevel()
        {
            // Players more than champLeagueLevelGap levels below the max are marked NOT_QUALIFIED,
            // and the completion flag is set so code waiting on the network chain is not left
            // waiting for one that never starts; e.g. max 1000 with gap 20 rejects level 979 and
            // admits 980.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.GameMaxLevel - GameGlobalData.champLeagueLevelGap)
            {
                playerState = PlayerState.NOT_QUALIFIED;
                GameGlobalData.isCompleteChampLeagueNetwork = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the coming-soon popup when every league level is cleared or the countdown has
        /// ended; otherwise it opens the level-info popup and first marks the next play as a champ
        /// league level with NowPlayLevel set to the league level.
        /// </summary>
        public void ShowChampLeagueStartPopup()
        {
            if (!IsChampLeagueActivated) return;

            Debug.Log("현재 만렙 리그 레벨 : " + GetPlayerLeagueLevel());

            //만레블 클리어 했으면 comming soon
            if (IsUserClearAllChampLevel() || !IsLeagueOn())
            {
                Debug.Log("SHowComingsoon" + POPUP_DEFINE.POPUP_STATE);
                ShowComingSoonPopup();
            }
            else
            {
                Debug.Log("POPUP_LEVELINFO " + POPUP_DEFINE.POPUP_STATE);
                GameGlobalData.isChampLeagueLevel = true;
                GameGlobalData.NowPlayLevel = GetPlayerLeagueLevel();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LEVELINFO);
            }
        }


        public void Initialize()
        {
            Debug.Log("Init 1. 만렙리그 체크 필요한 유저인지 확인 ");

            // Unqualified players stop here: isInitialize stays false and no request is made.
            if (!IsUserInChampLeaguePrepareLevel()) return;

            // Clears the top-champion portrait before any ranking data arrives.
            Singleton<StageManager>.Instance.SetTopChampUser(string.Empty, string.Empty);
            isInitialize = true;
            Debug.Log("Init 2. 보상 확인");

            // Starts the chain; every later step is started from the previous step's reply
            // handler.
            NetCheckLeagueReward(OnCompleteInitNetCheckLeagueReward);
        }

        void OnCompleteInitNetCheckLeagueReward(bool rewardExist)
        {
            //보상이 있으면, 보상 조회 UI를 먼저 표시한다.. 그런 후에 다음 작업을 이어나간다.
            if (rewardExist)
            {
                IsJoinedPreviousLeague = true;
                Debug.Log("Init 2-1. 보상 팝업 표시");
                ShowRewardPopup();
            }
            else
            {
                // Without a reward, the completion flag is set here already, but the league check
                // below still runs.
                GameGlobalData.isCompleteChampLeagueNetwork = true;
            }

            Debug.Log("Init 2-2. 보상 없음 ");

            Debug.Log("Init 3. 리그 상태 확인");
            // The league check runs whether or not a reward was found.
            NetCheckLeague(OnCompleteInitNetCheckLeague);
        }

        /// <summary>
        /// Reads the league and player status held in leagueData and picks one qualification
        /// branch; a failed reply only sets the completion flag.
        /// </summary>
        void OnCompleteInitNetCheckLeague(bool result)
        {
            if (result)
            {
                LogLeagueStatus();
                LogMyStatus();

                // Already joined: set up the joined UI, then fetch the ranking.
                if (leagueData.MyInfo.IsJoinedLeague())
                {
                    playerState = PlayerState.QUALIFIED_JOINED;
                    Debug.LogFormat("Init 3-1. 이미 리그 참가중 : {0}", leagueData.MyInfo.IsJoinedLeague());
                    Debug.Log("Init 3-1-1. 리그참가 UI 설정");
                    OnLeagueAlreadyJoined();

                    Debug.Log("Init 5. 랭킹 정보 가져오기");
                    NetChampRank(OnNetInitCompleteChampRank);
                }
                else
                {
                    Debug.Log("Init 3-2. 리그에 참가하지 않음 ");

                    // Not joined, but the server allows joining: send the join request, and the
                    // chain continues in OnNetInitCompleteJoinLeague.
                    if (leagueData.LeagueInfo.IsLeagueJoinable())
                    {
                        playerState = PlayerState.QUALIFIED_NOT_JOINED;
                        Debug.Log("Init 3-2-1. 리그 참가 가능  ");
                        Debug.Log("Init 4. 리그 참가 요청 ");
                        NetJoinLeague(OnNetInitCompleteJoinLeague);
                    }
                    else
                    {
                        Debug.Log("Init 3-2-2. 리그 참가 불가능");

                        // Not joinable and past the last normal level: what is shown depends on
                        // whether a league is running now or the player took part in the previous
                        // season.
                        if (IsUserClearAllLevel())
                        {
                            playerState = PlayerState.QUALIFIED_NOT_JOINED;
                            Debug.Log("Init 3-2-3. 모든 레벨을 클리어 했음 - 커밍쑨");

                            ShowChampButton();
                            HideCrownPlayButton();

                            if (IsLeagueOn())
                            {
                                //리그가 온중인데, 외부 요인(특별 케이스에 의해)으로 참여 실패시 커밍쑨 표시
                                ShowComingSoonPopupForNoMoreLevel();
                            }
                            else if(IsPlayerJoinPreviousLeague())
                            {
                                // No running league but a previous season exists: keep the champ
                                // button and switch the crown play button to coming soon.
                                ShowChampButton();
                                Singleton<StageManager>.Instance.ChangeCrownPlayButtonToComingSoon();
                                Singleton<StageManager>.Instance.ShowCloudOpenFX();
                            }
                            else
                            {
                                // No running league and no previous season: hide both buttons.
                                HideChampButton();
                                Singleton<StageManager>.Instance.HideCrownPlayButton();
                            }
                        }
                        else if (IsUserInLastStage())
                        {
                            // Short of the last level but inside the last stage: show the champ
                            // button and cloud effect with no crown play button.
                            playerState = PlayerState.NOT_QUALIFIED_LAST_STAGE;
                            Debug.Log("Init 3-2-4. 마지막 스테이지의 유저");
                            Singleton<StageManager>.Instance.ShowCloudOpenFX();
                            ShowChampButton();
                            HideCrownPlayButton();
                        }
                        else
                        {
                            playerState = PlayerState.NOT_QUALIFIED;
                            Debug.Log("Init 3-2-5. 레벨/스테이지 미달");
                        }

                        // Set after every not-joinable branch, because none of them sends another
                        // request.
                        GameGlobalData.isCompleteChampLeagueNetwork = true;
                    }
                }
            }
            else
            {
                //서버 실패
                GameGlobalData.isCompleteChampLeagueNetwork = true;
            }
        }

        /// <summary>
        /// Join reply handler: on success the info popup opens and the ranking is fetched; on
        /// failure the crown play button is hidden, the one-shot coming-soon popup is shown and the
        /// chain ends.
        /// </summary>
        void OnNetInitCompleteJoinLeague(bool result)
        {
            if (result)
            {
                Debug.Log("Init 4-1. 리그 참가 성공 ");
                playerState = PlayerState.QUALIFIED_JOINED;
                LogMyStatus();

                Debug.Log("Init 4-1-1. 리그참가 UI 설정");
                OnLeagueJoined();

                Debug.Log("Init 5. 랭킹 정보 가져오기");
                NetChampRank(OnNetInitCompleteChampRank);
            }
            else
            {
                playerState = PlayerState.QUALIFIED_NOT_JOINED;
                Debug.Log("Init 4-2. 리그 참가 실패 - 커밍쑨 ");
                HideCrownPlayButton();
                ShowComingSoonPopupForNoMoreLevel();
                GameGlobalData.isCompleteChampLeagueNetwork = true;
            }
        }

        /// <summary>
        /// Last step of the chain; the completion flag is set whether or not the ranking arrived.
        /// </summary>
        void OnNetInitCompleteChampRank(bool result)
        {
            if (result)
            {
                Debug.Log("Init 5-1. 랭킹 정보 가져오기 성공");
                leagueData.LogRanking();
                ShowTopRankgerPortrait();
            }
            else
            {
                Debug.Log("Init 5-2. 랭킹 정보 가져오기 실패");
                PullLeagueRank();
            }

            GameGlobalData.isCompleteChampLeagueNetwork = true;
        }

        /// <summary>
        /// Ranking refresh that updates the portrait only on success; it returns at once while
        /// another ranking request is in flight.
        /// </summary>
        public void PullLeagueRank()
        {
            if (IsPullingRanking)
                return;

            NetChampRank((result) =>
            {
                if (result)
                {
                    ShowTopRankgerPortrait();
                }
            });
        }

        public void NetCheckLeagueReward(Action<bool> handler)
        {
            Debug.Log("NetCheckLeagueReward");
            Singleton<NetworkManager>.Instance.RequestChampCheckReward(handler);
        }

        public void NetCheckLeague(Action<bool> handler, System.Action OnNetFail = null) //재화부족
        {
            Debug.Log("NetCheckLeague");
            Singleton<NetworkManager>.Instance.RequestChampCheck(handler, OnNetFail);
        }

        /// <summary>
        /// Holds a single pending caller, so if NetJoinLeague is called again before a reply, that
        /// reply goes to the newer handler.
        /// </summary>
        Action<bool> handlerNetJoinLeague;

        public void NetJoinLeague(Action<bool> handler, System.Action OnFail = null) //재화부족
        {
            handlerNetJoinLeague = handler;
            // The reply goes through JoinLeagueHander first, so the local join status is updated
            // before the caller's handler runs.
            Singleton<NetworkManager>.Instance.RequestChampJoin(JoinLeagueHander, OnFail);
        }

        void JoinLeagueHander(bool result)
        {
            if (result)
            {
                // Marked as joined locally, so IsPlayerJoinedLeague is already true inside the
                // caller's handler.
                leagueData.MyInfo.SetLeagueJoinStatus(true);
                //앱 이벤트 추가.
                // X 이벤트 => Champ League Joined
                Singleton<FacebookManager>.Instance.SendAppEventChampLeagueJoined();
            }

            handlerNetJoinLeague(result);
        }

        Action<bool> handlerNetChampRank;

        /// <summary>
        /// If a request is already in flight, this call fails at once with handler(false) and
        /// nothing is queued; otherwise the handler is stored and called once from
        /// ChampRankHandler.
        /// </summary>
        public void NetChampRank(Action<bool> handler) //재화부족
        {
            if (isPullingRankng)
            {
                handler(false);
                return;
            }

            isPullingRankng = true;
            handlerNetChampRank = handler;
            Singleton<NetworkManager>.Instance.RequestChampRank(ChampRankHandler);
        }

        void ChampRankHandler(bool result)
        {
            handlerNetChampRank(result);
            isPullingRankng = false;
        }

        /// <summary>
        /// Copies a league check reply into leagueData. For a joined player only the join effect
        /// plays, and the previous-season list and top ranker keep their values. Otherwise a
        /// non-null previous ranking replaces the list, and its first entry, if any, becomes the
        /// previous top ranker; a null ranking clears both.
        /// </summary>
        public void InitializeData(ref NetworkManager.ChampCheckResult rawData)
        {
            leagueData.LeagueInfo.Initialize(ref rawData);
            leagueData.MyInfo.Initialize(ref rawData);

            //자신이 리그 참가자라면 이전 시즌 랭커 정보는 비어있는것으로 간주
            if (leagueData.MyInfo.IsJoinedLeague())
            {
                ShowJoinFX();
            }
            else if (rawData.prev_rank_info != null)
            {
                leagueData.PrevRankingList = rawData.prev_rank_info;
                if (rawData.prev_rank_info.Count != 0) previousTopRanker = rawData.prev_rank_info[0];
            }
            else
            {
                previousTopRanker = null;
                leagueData.PrevRankingList.Clear();
            }
        }

        public void SetRewardData(ref NetworkManager.ChampCheckRewardResult rawData)
        {
            // A null reply leaves any earlier rewardInfo in place.
            if (rawData == null)
                return;

            rewardInfo = new RewardInfo();
            rewardInfo.rank = rawData.league_rank;
            rewardInfo.score = rawData.league_point;
            rewardInfo.reward_1_iid = rawData.reward_1_num;
            rewardInfo.reward_1_value = rawData.reward_1_value;
            rewardInfo.reward_2_iid = rawData.reward_2_num;
            rewardInfo.reward_2_value = rawData.reward_2_value;

            // The first entry of the reply's ranking is kept as the season winner; with no
            // entries, winnerInfo is null.
            if (rawData.rankInfo != null && rawData.rankInfo.Count > 0)
            {
                rewardInfo.winnerInfo = rawData.rankInfo[0];
            }
            else
            {
                rewardInfo.winnerInfo = null;
            }
        }

        void LogLeagueStatus()
        {
            // Both status logs print only in dev builds.
            if (!Singleton<Version_TP>.Instance.isDevVersion) return;

            leagueData.LeagueInfo.LogStatus();
        }

        void LogMyStatus()
        {
            if (!Singleton<Version_TP>.Instance.isDevVersion) return;

            leagueData.MyInfo.LogStatus();
        }

        /// <summary>
        /// Set to true by OnLeagueJoined; nothing in this class sets it back to false.
        /// </summary>
        bool joinLeagueNow = false;
        public bool JoinLeagueNow
        {
            get => joinLeagueNow;
            set => joinLeagueNow = value;
        }

        /// <summary>
        /// Read by OnInfoPopupCloseAfterJoin to choose between scrolling to the league stages and
        /// finishing in place.
        /// </summary>
        bool needToScrollToChampStage = false;
        public bool NeedToScrollToChampStage
        {
            get => needToScrollToChampStage;
            set => needToScrollToChampStage = value;
        }

        /// <summary>
        /// Called after a fresh join: it re-arms the one-shot coming-soon guard, records whether
        /// closing the info popup should scroll, then opens the info popup and shows the champ
        /// button.
        /// </summary>
        public void OnLeagueJoined(bool needToScroll = false)
        {
            Debug.Log("Init 4-1-2. 리그 참가 팝업 ");
            JoinLeagueNow = true;
            isShowComingSoonForNoMoreLevels = false;
            
            NeedToScrollToChampStage = needToScroll;
            ShowChampInfoPopup();
            ShowChampButton();
        }

        /// <summary>
        /// Sets up the lobby for a player who was already in the league and sets the completion
        /// flag, even though the init chain fetches the ranking afterwards.
        /// </summary>
        public void OnLeagueAlreadyJoined()
        {
            ShowChampButton();
            Singleton<StageManager>.Instance.ShowPlayButton(false);
            Singleton<StageManager>.Instance.ShowCloudOpenFX();
            ShowTopRankgerPortrait();
            GameGlobalData.isCompleteChampLeagueNetwork = true;
        }

        /// <summary>
        /// Uses the first entry of the current ranking; with an empty ranking, both values passed
        /// are empty strings.
        /// </summary>
        public void ShowTopRankgerPortrait()
        {
            if (leagueData != null)
            {
                Singleton<StageManager>.Instance.SetTopChampUser(leagueData.TopRankerFBUID, leagueData.TopRankerName);
            }
        }

        public void ShowTopRankerPortrait(RankInfo winnerInfo)
        {
            if (winnerInfo == null) return;
            

            // Same fallback as DataManager.TopRankerName: with no Facebook id, a ca_uid of 123 is
            // shown as toy123.
            if(string.IsNullOrEmpty(winnerInfo.fb_uid)) //페북이 없는 경우
            {
                Singleton<StageManager>.Instance.SetTopChampUser(string.Empty, string.Format("toy{0}", winnerInfo.ca_uid));
            }
            else
            {
                Singleton<StageManager>.Instance.SetTopChampUser(winnerInfo.fb_uid, winnerInfo.fname);
            }
        }

        //참여 후 안내창 닫은 후 다음 액션 처리.
        public void OnInfoPopupCloseAfterJoin()
        {
            if (NeedToScrollToChampStage)
            {
                //만렙리그 구간으로 스크롤
                ScrollToLeagueStage();
            }
            else
            {
                // Without a scroll, the same completion step runs at once.
                Singleton<StageManager>.Instance.ShowCloudOpenFX();
                OnScrollToLeagueStageComplete();
            }
        }

        public void ScrollToLeagueStage()
        {
            //GameGlobalData.GameMaxStage + 1 : 일반의 마지막 스테이지 +1. 이전 포탈까지는 일반 스테이지로 
            Singleton<StageManager>.Instance.ScrollToStage(GameGlobalData.GameMaxStage + 1, OnScrollToLeagueStageComplete);
            // The cloud effect starts along with the scroll; the popups wait for
            // OnScrollToLeagueStageComplete.
            Singleton<StageManager>.Instance.ShowCloudOpenFX();
        }

        public void OnScrollToLeagueStageComplete()
        {
            Singleton<StageManager>.Instance.ShowPlayButton(false);
            Singleton<StageManager>.Instance.ShowPlayButtonLevelStart();
            ShowTopRankgerPortrait();
            // The start popup opens 1.5 seconds later through a MetaContentsManager timer.
            Singleton<MetaContentsManager>.Instance.Timer(1.5f, ShowChampLeagueStartPopup);
        }

        public void ShowRewardPopup()
        {
            if (!IsChampLeagueActivated) return;

            Debug.Log("RewardPopup!!");

            if (rewardInfo == null)
            {
                Debug.Log("Reward info is null <<<< ");
                //보상 정보가 없으면 그냥 통과
                return;
            }

            //레벨 인포에서는 팝업 표출 불가
            if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE) return;

            // Before the startup popups have been checked, the popup is queued on the lobby's
            // first-show list; after that it goes straight into the popup queue. The other popup
            // methods below follow the same pattern.
            if (GameGlobalData.isCheckedGameStartUpPopup == false)
            {
                Singleton<Lobby>.Instance.AddFirstShowPopupList(POPUP_DEFINE.POPUP_CHAMPLEAGUE_REWARD);
            }
            else
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_CHAMPLEAGUE_REWARD);

            // The coin-earned event takes its amount from whichever reward slot has item id 9,
            // checking slot 1 first, and sends 0 if neither does; the event is sent even when the
            // popup was only queued.
            int coinAmaount = 0;
            if(rewardInfo.reward_1_iid == 9)
            {
                coinAmaount = rewardInfo.reward_1_value;
            }
            else if (rewardInfo.reward_2_iid == 9)
            {
                coinAmaount = rewardInfo.reward_2_value;
            }

            Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(coinAmaount, "Champ League Reward");
        }

        public void HideCrownPlayButton()
        {
            Singleton<StageManager>.Instance.HideCrownPlayButton();
        }

        public void ShowComingSoonPopupForNoMoreLevel()
        {
            if (isShowComingSoonForNoMoreLevels) return;
            isShowComingSoonForNoMoreLevels = true;
            ShowComingSoonPopup();
        }

        public void ShowComingSoonPopup()
        {
            if (!IsChampLeagueActivated) return;

            if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE) return;

            Debug.Log("Comming Soon popup!!");

            // Once the startup popups have been checked, this popup is added only if it is not
            // already the current popup state, so repeated calls do not stack it.
            if (GameGlobalData.isCheckedGameStartUpPopup == false)
            {
                Singleton<Lobby>.Instance.AddFirstShowPopupList(POPUP_DEFINE.POPUP_COMINGSOON_CHAMPLEAGUE);
            }
            else if (POPUP_DEFINE.GetNowPopupState() != POPUP_DEFINE.POPUP_COMINGSOON_CHAMPLEAGUE)
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_COMINGSOON_CHAMPLEAGUE);
        }

        public void ShowChampInfoPopup()
        {
            if (!IsChampLeagueActivated) return;

            //로비에서만 보여질 수 있음
            if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            {
                return;
            }
            Debug.Log("ShowJoinLeaguePopup!!");
            if (GameGlobalData.isCheckedGameStartUpPopup == false)
            {
                Singleton<Lobby>.Instance.AddFirstShowPopupList(POPUP_DEFINE.POPUP_CHAMPLEAGUE_INFO);
            }
            else
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_CHAMPLEAGUE_INFO);
        }

        /// <summary>
        /// The ranking popup's close callback and tutorial flag are set before it is queued, so
        /// both are in place when it opens.
        /// </summary>
        public void ShowLeagueRankAndTutorialPopup(Action OnRankingClosed)
        {
            if (!IsChampLeagueActivated) return;

            Debug.Log("ShowLeagueRankAndTutorialPopup!!");
            //팝업이 뜨고, 닫힐때 나타나자
            PopupSingleton<CrownRankingPopup>.Instance.OnClosed = OnRankingClosed; ;
            PopupSingleton<CrownRankingPopup>.Instance.isShowChampTutorial = true;
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_CHAMPLEAGUE_RANK);
        }

        /// <summary>
        /// The previous season's first-place entry, set in InitializeData; while it is null,
        /// ShowPreviouseTopRanker clears the portrait.
        /// </summary>
        RankInfo previousTopRanker = null;

        //이전 시즌 1위를 표시한다.
        public void ShowPreviouseTopRanker()
        {
            if (previousTopRanker == null)
            {
                Debug.Log("[Champ] 이전 시즌 1위 정보 없음");
                Singleton<StageManager>.Instance.SetTopChampUser(string.Empty, string.Empty);
            }
            else
            {
                Singleton<StageManager>.Instance.SetTopChampUser(previousTopRanker.fb_uid, previousTopRanker.fname);
            }
        }

        public void ShowChampButton()
        {
            if (!IsChampLeagueActivated) return;

            if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            {
                return; //로비에서만 보여줄 수 있어
            }

            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) Singleton<Lobby>.Instance.ShowChampButton(true);
        }

        public void HideChampButton()
        {
            if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            {
                return; //로비에서만 보여줄 수 있어
            }

            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) Singleton<Lobby>.Instance.ShowChampButton(false);
        }


        /// <summary>
        /// Plays only the cloud effect and, unlike the popup methods, does not check activation or
        /// the scene.
        /// </summary>
        public void ShowJoinFX()
        {
            Singleton<StageManager>.Instance.ShowCloudOpenFX();
        }
    }
}
