/*
 * Runs the popup shown after a level is won. ShowPopup resets state and calls InitPopup, which
 * takes one of three flows: treasure level, champion league level, or normal level. Each flow
 * fills the score and level texts, and the normal flow also rates the clear 1–3 stars (4 for a
 * challenge run), reports results to the network layer and analytics, and credits league medals.
 * The star rating and pending medal counts stay in fields that the ShowScore, ShowFX and ShowFX2
 * coroutines read afterwards to count the score up, play staged trophy sounds and effects, and fly
 * medals to the HUD. Button handlers do nothing while isTween is set, and each one starts a
 * PopupTween close whose completion callback removes pooled effects and chains into push, share
 * and loading popups.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using PathologicalGames;

/// <summary>
/// Singleton popup that also acts as the callback target of the quest DynamicScrollRect; InitPopup
/// passes this to dynamicScrollRect.Init, which is why it implements IEventDynamicScrollRect.
/// </summary>
public class LevelClearPopup : PopupSingleton<LevelClearPopup>, IEventDynamicScrollRect
{
    /// <summary>
    /// Root object shown in ShowPopup and hidden by the close callbacks; ShowMedalAni checks its
    /// activeSelf to tell whether the popup is still open before zeroing the pending medal counts.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    public Transform frameInlcudeLeague;
    public Transform frameNoLeague;
    /// <summary>
    /// Set while a show or close tween runs and cleared by that tween's completion callback; every
    /// button handler returns early while it is true, so a second tap cannot start a second tween.
    /// </summary>
    private bool isTween = false;
    public Text levelText;
    /// <summary>
    /// Text the score count-up writes to; InitPopup retargets this field to txtMedalScore or
    /// txtNoMedalScore depending on which frame is shown, so after a showing it may no longer point
    /// at the Text assigned in the inspector.
    /// </summary>
    public Text socreText;
    public Text txtNoMedalScore;
    public Text txtMedalScore;
    public Text txtMedalCount;
    public GameObject GoldFrame;
    public GameObject DefaultFrame;
    public GameObject Parents;
    public ScrollFriendRankView friendRankView;
    public GameObject MedalAni_A;
    public GameObject MedalAni_B;
    public GameObject ItemBuff;
    public Text medalBuffNumText;
    public GameObject MedalTagObject;

    /// <summary>
    /// fx1 holds the first-stage clear effect spawned from the "PoolManager_GameUI" pool in
    /// InitPopup; fx2 holds the final-stage effect spawned by ShowFX or ShowFX2 and despawned by
    /// the close callbacks.
    /// </summary>
    private Transform fx1;
    private Transform fx2;

    /// <summary>
    /// These initial values are replaced in Awake by the positions authored in the scene and serve
    /// as the layout used when quest results are shown.
    /// </summary>
    private float frameMedalPos = 55f;
    private float fxQuestMedal_A_Pos = -41f;
    private float fxQuestMedal_B_Pos = -48f;
    private float defaultFramePos = -31.7f;
    private float goldFramePos = -44.7f;

    /// <summary>
    /// Star rating of the current clear: 1 to 3 from the score thresholds, 4 for a challenge run.
    /// The frame choice, the FX coroutines and the ranking refresh read it after InitPopup sets it.
    /// </summary>
    private int starPoint = 0;
    /// <summary>
    /// Guards the normal-level scoring block so it runs once per showing; cleared by
    /// BaseClosePopupCompleted and TweenCompClose1.
    /// </summary>
    private bool isShowPopup = false;

    /// <summary>
    /// Medals and buff bonus medals earned by this clear, kept so the FX coroutines know how many
    /// medals to fly; ShowMedalAni and TweenCompClose1 reset them to zero.
    /// </summary>
    private int tempHonorPoint;
    private int tempHonorBuffPoint;

    /// <summary>
    /// Fallback medal table indexed by clear type, used when the server table has no matching
    /// entry: types 1, 2 and 3 give 10 each, type 4 gives 20 and type 0 gives 1.
    /// </summary>
    private readonly int[] offlineMedalCount = { 1, 10, 10, 10, 20 };

    [Header("EarnEffect")]
    public Transform effectStartPos;

    [Header("STRING_ID")]
	[SerializeField] string strID_Level;

    /// <summary>
    /// Protected constructor, so code outside this class hierarchy cannot create instances with
    /// new.
    /// </summary>
    protected LevelClearPopup() {}

	public GameObject QuestSlotObject;
	public GameObject QuestSlotItem;
	public DynamicScrollRect dynamicScrollRect;
	/// <summary>
	/// Quest slot instances built for the current showing, in quest order; indexes 0 to 2 here are
	/// the slots the timers in InitPopup animate.
	/// </summary>
	public List<GameObject> listObj = new List<GameObject> ();
	/// <summary>
	/// Item size and spacing handed to dynamicScrollRect.Init; the timer and slide code below moves
	/// the list by the literal 405 per slot, not by these values.
	/// </summary>
	public float ItemHeightSize;
	public float ItemHeightSpacing;
	public RectTransform ContestList;
    public GameObject LeftSlideObject;
    public GameObject RightSlideObject;

	public Transform trFrameMedal;
	public Transform trFrameNoMedal;

    public GameObject ChampFx;
    public Animator champFXAnimator;

	/// <summary>
	/// Called through IEventDynamicScrollRect; returns the given object unchanged, so the scroll
	/// rect keeps each slot as it was created.
	/// </summary>
	public GameObject GetReplaceObject (GameObject replaceObj, int index)
	{
		return replaceObj;
	}

    /// <summary>
    /// Captures the scene-authored Y positions of the medal frames, medal animations and level
    /// frames before any showing moves them, so UpdateUIPositionByQuestExist(true) can restore them
    /// after a no-quest layout.
    /// </summary>
    private void Awake()
    {
        frameMedalPos = trFrameMedal.transform.localPosition.y;

        fxQuestMedal_A_Pos = MedalAni_A.transform.localPosition.y;
        fxQuestMedal_B_Pos = MedalAni_B.transform.localPosition.y;

        defaultFramePos = DefaultFrame.transform.localPosition.y;
        goldFramePos = GoldFrame.transform.localPosition.y;
    }

    #region quest no exist ui position newly defined

    /// <summary>
    /// Fixed Y positions for the layout without the quest row; each one pairs with the
    /// Awake-captured field of the same base name.
    /// </summary>
    float frameMedalPos_NoQuest = 9f;
    float fxQuestMedal_A_Pos_NoQuest = -90f;
    float fxQuestMedal_B_Pos_NoQuest = -97f;
    float defaultFramePos_NoQuest = -3f;
    float goldFramePos_NoQuest = -16f;

    /// <summary>
    /// Moves six elements to either the captured (quest row shown) or the fixed no-quest Y
    /// positions; both medal frames share one value. Only Y changes, because ChangeLocalPositionY
    /// keeps X and Z.
    /// </summary>
    void UpdateUIPositionByQuestExist(bool isQuestExist)
    {
        float frameMedalPosToApply = isQuestExist ? frameMedalPos : frameMedalPos_NoQuest;

        float fxQuestMedal_A_PosToApply = isQuestExist ? fxQuestMedal_A_Pos : fxQuestMedal_A_Pos_NoQuest;

        float fxQuestMedal_B_PosToApply = isQuestExist ? fxQuestMedal_B_Pos : fxQuestMedal_B_Pos_NoQuest;

        float defaultFramePosToApply = isQuestExist ? defaultFramePos : defaultFramePos_NoQuest;

        float goldFramePosToApply = isQuestExist ? goldFramePos : goldFramePos_NoQuest;

        ChangeLocalPositionY(trFrameMedal, frameMedalPosToApply);
        ChangeLocalPositionY(trFrameNoMedal, frameMedalPosToApply);
        ChangeLocalPositionY(MedalAni_A.transform, fxQuestMedal_A_PosToApply);
        ChangeLocalPositionY(MedalAni_B.transform, fxQuestMedal_B_PosToApply);
        ChangeLocalPositionY(DefaultFrame.transform, defaultFramePosToApply);
        ChangeLocalPositionY(GoldFrame.transform, goldFramePosToApply);
    }

    /// <summary>
    /// Vector3 is a struct, so localPosition is copied, edited and written back; assigning to
    /// target.localPosition.y directly would not compile.
    /// </summary>
    void ChangeLocalPositionY(Transform target, float newY)
    {
        Vector3 newPosition = target.localPosition;
        newPosition.y = newY;
        target.localPosition = newPosition;
    }

    #endregion

    /// <summary>
    /// Fills the popup for the level just won; it runs inside ShowPopup before the open tween
    /// starts. Treasure levels only show the score and report to the treasure ranking. Other levels
    /// set the frames and quest row, then run either the champion league presentation or the full
    /// flow of star rating, league medals and effects.
    /// </summary>
    void InitPopup()
    {
        MedalTagObject.SetActive(false);

        // Treasure branch: the rank refresh sends whatever starPoint holds from the last normal
        // showing, because this branch never assigns it.
        if (GameGlobalData.isTreauseLevel)
        {
            GoldFrame.SetActive(false);
            DefaultFrame.SetActive(true);
            Singleton<LocaleManager>.Instance.UpdateFont(levelText);
            levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), GameGlobalData.NowPlayTreasureLevel.ToString());
            socreText.text = Singleton<ScoreManager>.Instance.currentScore.ToString();
            txtNoMedalScore.text = Singleton<ScoreManager>.Instance.currentScore.ToString();
            // Coroutines started by name, as here, can be stopped by name, unlike those started
            // from an IEnumerator value.
            StartCoroutine("ShowScore");
            Singleton<NetworkManager>.Instance.RefreshRankDataTbox(GameGlobalData.NowPlayTreasureLevel, Singleton<ScoreManager>.Instance.currentScore, starPoint);
        }
        else
        {
            // Any active hard-level loader state is marked as succeeded.
            if(GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE)
            {
                GameGlobalData.SetHardLevelLoaderType(HardLevelLoaderType.SUCCESSED);
            }

            // The buff tag shows whenever isMedalBuff is 1; the champion league branch hides it
            // again further down.
            if(Singleton<LifeManager>.Instance.isMedalBuff == 1)
            {
                ItemBuff.SetActive(true);
            }
            else
            {
                ItemBuff.SetActive(false);
            }

            // The gold frame appears only when the player has reached challengeLevel, starPoint is
            // 3, the level is not the player's newest, and this is not a challenge run. starPoint
            // here is the value left by the previous run, because it is recomputed further down.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.challengeLevel)
            {
                DefaultFrame.SetActive(true);
                GoldFrame.SetActive(false);
            }
            else
            {
                if (starPoint == 3)
                {
                    if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
                    {
                        GoldFrame.SetActive(false);
                        DefaultFrame.SetActive(true);
                    }
                    else if (GameGlobalData.isChallenge)
                    {
                        GoldFrame.SetActive(false);
                        DefaultFrame.SetActive(true);
                    }
                    else
                    {
                        GoldFrame.SetActive(true);
                        DefaultFrame.SetActive(false);
                    }
                }
                else
                {
                    GoldFrame.SetActive(false);
                    DefaultFrame.SetActive(true);
                }
            }

			// Quest rows: questList gets index 0, 1 or 2 for each quest counter above zero, plus
			// one app event per such quest. The code expects questInfoList to hold an entry at
			// every index whose counter is positive.
			if (Singleton<NetworkManager>.Instance.questInfoList.Count > 0)
			{
				questCnt = 0;
				var questList = new List<int>();
				if (Singleton<GameManager>.Instance.quest_cnt_1 > 0) {
					questCnt++;
					questList.Add(0);
                    Singleton<FacebookManager>.Instance.SendAppEventQuestClearLevelSuccess(Singleton<NetworkManager>.Instance.questInfoList[0].qid, Singleton<NetworkManager>.Instance.questInfoList[0].q_order);
				}
				if (Singleton<GameManager>.Instance.quest_cnt_2 > 0) {
					questCnt++;
					questList.Add(1);
                    Singleton<FacebookManager>.Instance.SendAppEventQuestClearLevelSuccess(Singleton<NetworkManager>.Instance.questInfoList[1].qid, Singleton<NetworkManager>.Instance.questInfoList[1].q_order);
				}
				if (Singleton<GameManager>.Instance.quest_cnt_3 > 0) {
					questCnt++;
					questList.Add(2);
                    Singleton<FacebookManager>.Instance.SendAppEventQuestClearLevelSuccess(Singleton<NetworkManager>.Instance.questInfoList[2].qid, Singleton<NetworkManager>.Instance.questInfoList[2].q_order);
				}

				if (questCnt > 0)
				{
					QuestSlotObject.SetActive (true);
                    UpdateUIPositionByQuestExist(true);

                    // Slide arrows are only shown for two or more slots.
                    if (questCnt == 1)
                    {
                        LeftSlideObject.SetActive(false);
                        RightSlideObject.SetActive(false);
                    }
                    else
                    {
                        LeftSlideObject.SetActive(true);
                        RightSlideObject.SetActive(true);
                    }

					// Old slots are removed and the list cleared before new slots are built, so
					// repeated showings do not stack slots.
					dynamicScrollRect.RemoveAllListObjects ();
					listObj.Clear ();
					for (int i=0; i < questList.Count; ++i)
					{
						GameObject quest = GameObject.Instantiate (QuestSlotItem);
						quest.transform.SetParent (dynamicScrollRect.content.transform, false);
						quest.GetComponent<ClearQuestSlot> ().SetSlot (questList[i]);
						listObj.Add (quest);
					}

					dynamicScrollRect.Init (this, 0, listObj, 0, questList.Count, ItemHeightSize, ItemHeightSpacing, 1, 0, 0, ItemHeightSize);
					// After Init the list goes back to X 0, so the first slot is in view.
					ContestList.anchoredPosition = new Vector2 (0, ContestList.anchoredPosition.y);

                    // Two quests: slot 0 animates at once; at 1.5 s the list slides 405 left over
                    // 1 s and slot 1 animates. AddTo ties each timer to this gameObject, so the
                    // timers are disposed with it.
                    if (questList.Count == 2){
						listObj[0].GetComponent<ClearQuestSlot>().SetAnimation();
						Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ => {
							ContestList.DOAnchorPosX(-405 * (questList.Count - 1), 1f, false);
						}).AddTo(gameObject);
						Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ => {
							listObj[1].GetComponent<ClearQuestSlot>().SetAnimation();
						}).AddTo(gameObject);
					}
					else if (questList.Count == 3) {
						// Three quests: slot 0 animates at once. At 1.5 s the list slides to -405
						// and slot 1 animates. At 2.5 s, as the first slide ends, it slides on to
						// -810, and at 3.5 s, when that slide ends, slot 2 animates.
						listObj[0].GetComponent<ClearQuestSlot>().SetAnimation();
						Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ => {
							ContestList.DOAnchorPosX(-405f, 1f, false);
						}).AddTo(gameObject);
						Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ => {
							listObj[1].GetComponent<ClearQuestSlot>().SetAnimation();
						}).AddTo(gameObject);

						Observable.Timer(TimeSpan.FromSeconds(2.5)).Subscribe(_ => {
							ContestList.DOAnchorPosX(-810f, 1f, false);
						}).AddTo(gameObject);
						Observable.Timer(TimeSpan.FromSeconds(3.5)).Subscribe(_ => {
							listObj[2].GetComponent<ClearQuestSlot>().SetAnimation();
						}).AddTo(gameObject);
					}
					else if (questList.Count == 1) {
						listObj[0].GetComponent<ClearQuestSlot>().SetAnimation();
					}
				}
				else
				{
					QuestSlotObject.SetActive (false);
                    UpdateUIPositionByQuestExist(false);
				}
			}
			else
			{
				QuestSlotObject.SetActive (false);
                UpdateUIPositionByQuestExist(false);
			}

            // Both medal animations start hidden on every showing.
            MedalAni_A.SetActive(false);
            MedalAni_B.SetActive(false);

            // Champion league: no friend ranking, no buff tag, the default frame only, and the
            // crown effect. This branch sets no star rating, credits no league medals and starts
            // no trophy FX coroutine.
            if (GameGlobalData.isChampLeagueLevel)
            {
                if (friendRankView != null)
                    friendRankView.gameObject.SetActive(false);
                
                GoldFrame.SetActive(false);
                ItemBuff.SetActive(false);
                DefaultFrame.SetActive(true);

                ChampFx.SetActive(true);
                // champLeagueExceptPoint of 2 fires the "Crown2" trigger; any other value fires
                // "Crown". The sound and trigger wait one frame through WaitForFrame, after
                // ChampFx has been activated above.
                if (GameGlobalData.champLeagueExceptPoint == 2)
                {
                    StartCoroutine(WaitForFrame(()=> {
                        AudioManager.PlayEffect(SoundCommon.CHAMP_LEAGUE_CROWN_GET_2);
                        champFXAnimator.SetTrigger("Crown2");
                    }));
                }
                else
                {
                    StartCoroutine(WaitForFrame(() => {
                        AudioManager.PlayEffect(SoundCommon.CHAMP_LEAGUE_CROWN_GET_1);
                        champFXAnimator.SetTrigger("Crown");
                    }));
                }

                frameNoLeague.gameObject.SetActive(true);
                frameInlcudeLeague.gameObject.SetActive(false);
                Singleton<LocaleManager>.Instance.UpdateFont(levelText);
                levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), GameGlobalData.NowPlayLevel.ToString());
                socreText.text = Singleton<ScoreManager>.Instance.currentScore.ToString();
                txtNoMedalScore.text = Singleton<ScoreManager>.Instance.currentScore.ToString();
                StartCoroutine("ShowScore");
            }
            else
            {
                ChampFx.SetActive(false);

                Singleton<LocaleManager>.Instance.UpdateFont(levelText);
                levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), GameGlobalData.NowPlayLevel.ToString());
                socreText.text = Singleton<ScoreManager>.Instance.currentScore.ToString();
                txtNoMedalScore.text = Singleton<ScoreManager>.Instance.currentScore.ToString();


                // Normal level: the texts were already refreshed above, but everything below
                // (analytics, star rating, ranking refresh, medal credit, FX) runs only once until
                // a close callback clears isShowPopup, so the same clear is not counted twice.
                if (isShowPopup)
                {
                    return;
                }

                isShowPopup = true;
                // Seconds since finaleTime, clamped at zero, so a clock reading earlier than
                // finaleTime reports 0 rather than a negative number.
                float seconds = Mathf.Max(0f, (float)(DateTime.Now - Singleton<GameManager>.Instance.finaleTime).TotalSeconds);
                Singleton<FacebookManager>.Instance.SendAppEventFinaleTime((int)seconds);

                Singleton<FacebookManager>.Instance.SendAppEventSKIP(Singleton<UIManager>.Instance.isSkip, (int)seconds);

                if (Singleton<FacebookManager>.Instance.isFBLogin == false)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventShareButton("0");
                }

                // A GetStarPoint result below zero is treated as 0. A value of 0 later gets no
                // medals on an older level and selects the first-clear label in the medal
                // analytics.
                int prevStartPoint = 0;
                int tempPrevStartPoint = Singleton<GameDataManager>.Instance.GetStarPoint(GameGlobalData.NowPlayLevel);

                if (tempPrevStartPoint >= 0)
                {
                    prevStartPoint = tempPrevStartPoint;
                }

                starPoint = 0;
                tempHonorPoint = 0;
                // Challenge run: always rated 4. A previous rating of 3 spawns the trophy crystal
                // effect and flags showCrystalEarn for this level. A previous rating of 4 spawns
                // the repeat crystal effect. Anything else logs an error and falls back to the
                // trophy effect.
                if (GameGlobalData.isChallenge == true)
                {
                    starPoint = 4;

                    if (prevStartPoint == 3)
                    {
                        fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_TrophyCS");
                        GameGlobalData.showCrystalEarn = true;
                        GameGlobalData.showCrystalLevel = GameGlobalData.NowPlayLevel;
                    }
                    else if (prevStartPoint == 4)
                    {
                        fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_CS02");
                    }
                    else
                    {
                        Debug.LogError("PrevStartPoint is wrong!!");
                        fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_TrophyCS");
                    }
                    // Every fx1 and fx2 is parented to Parents and placed at anchored (0, 47, 0)
                    // with unit scale.
                    fx1.SetParent(Parents.transform);
                    fx1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
                    fx1.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    // Score bands: [star_point_1, star_point_2) rates 1 and [star_point_2,
                    // star_point_3) rates 2; every other score falls to the last branch and rates
                    // 3. With thresholds 1000/2000/3000, a score of 2500 rates 2. In bands 2 and 3
                    // the "Trophy" effects are used only for the player's newest level below
                    // trophy_fx_skip_limit_level, which matches the staged ShowFX chosen at the
                    // end.
                    if (Singleton<ScoreManager>.Instance.currentScore >= GameGlobalData.star_point_1 && Singleton<ScoreManager>.Instance.currentScore < GameGlobalData.star_point_2)
                    {
                        fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_BR02");
                        fx1.SetParent(Parents.transform);
                        fx1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
                        fx1.localScale = new Vector3(1f, 1f, 1f);
                        starPoint = 1;
                    }
                    else if (Singleton<ScoreManager>.Instance.currentScore >= GameGlobalData.star_point_2 && Singleton<ScoreManager>.Instance.currentScore < GameGlobalData.star_point_3)
                    {
                        if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
                        {
                            if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.trophy_fx_skip_limit_level)
                            {
                                fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_TrophySV");
                            }
                            else
                            {
                                fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_SV02");
                            }
                        }
                        else
                        {
                            fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_SV02");
                        }

                        fx1.SetParent(Parents.transform);
                        fx1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
                        fx1.localScale = new Vector3(1f, 1f, 1f);
                        starPoint = 2;
                    }
                    else
                    {
                        if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
                        {
                            if (Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.trophy_fx_skip_limit_level)
                            {
                                fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_TrophyGD");
                            }
                            else
                            {
                                fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_GD02");
                            }
                        }
                        else
                        {
                            fx1 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_GD02");
                        }

                        fx1.SetParent(Parents.transform);
                        fx1.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
                        fx1.localScale = new Vector3(1f, 1f, 1f);
                        starPoint = 3;
                    }
                }

                Debug.LogFormat("StartPoint : 1:{0}  2:{1} :3{2}", GameGlobalData.star_point_1, GameGlobalData.star_point_2, GameGlobalData.star_point_3);
                Debug.LogFormat("Score :{0}  StarPoint :{1}", Singleton<ScoreManager>.Instance.currentScore, starPoint);
                Singleton<NetworkManager>.Instance.RefreshRankData(GameGlobalData.NowPlayLevel, Singleton<ScoreManager>.Instance.currentScore, starPoint);

                // ShowScore starts before socreText may be retargeted below. It reads the field on
                // each step, after its first 0.05 s wait, so it writes into whichever Text the
                // branch below selects.
                StartCoroutine("ShowScore");

                if (friendRankView)
                    friendRankView.SetLevel(GameGlobalData.NowPlayLevel);

                // The league frame needs connectivity, league data, and a player level of at least
                // max(16, leagueStartLevel): 16 when leagueStartLevel is 10, 20 when it is 20. The
                // inner check applies the same floor to the level played unless this is a
                // challenge run.
                if (Application.internetReachability != NetworkReachability.NotReachable && Singleton<NetworkManager>.Instance.includeLeague && Singleton<NetworkManager>.Instance.userInfo.game_level >= Mathf.Max(16, GameGlobalData.leagueStartLevel) && !Singleton<NetworkManager>.Instance.noLeague)
                {
                    if (GameGlobalData.isChallenge == true || GameGlobalData.NowPlayLevel >= Mathf.Max(16, GameGlobalData.leagueStartLevel))
                    {
                        frameInlcudeLeague.gameObject.SetActive(true);
                        frameNoLeague.gameObject.SetActive(false);

                        // From here the count-up writes into the medal frame's score text.
                        socreText = txtMedalScore;
                        int honorPoint = 0;
                        bool isChampLeague = false;

                        // Newest level: medals are the sum over clear types 1 to starPoint, so 3
                        // stars with the offline table give 10+10+10 = 30. With the buff, the
                        // bonus is half of that, rounded down by integer division: 30 gives 15.
                        if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
                        {
                            for (int i = 1; i <= starPoint; i++)
                            {
                                honorPoint += GetMedalCount(i);
                            }

                            if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
                            {
                                tempHonorBuffPoint = honorPoint / 2;
                            }
                            else
                            {
                                tempHonorBuffPoint = 0;
                            }
                        }
                        else if (GameGlobalData.NowPlayLevel < Singleton<NetworkManager>.Instance.userInfo.game_level && prevStartPoint != 0)
                        {
                            // Replaying an older level with a previous rating: a previous 4, or no
                            // better rating than before, sets isChampLeague, which here means no
                            // medals and the no-medal frame. Otherwise each newly gained star adds
                            // GetMedalCount(prevStartPoint + 1), so going from 1 to 3 adds the
                            // type-2 count twice. A previous rating of 0 on an older level earns
                            // nothing.
                            if ((prevStartPoint == 4) || (starPoint <= prevStartPoint))
                            {
                                isChampLeague = true;
                            }
                            else
                            {
                                for (int i = 0; i < (starPoint - prevStartPoint); i++)
                                {
                                    honorPoint += GetMedalCount(prevStartPoint + 1);
                                }

                                if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
                                {
                                    tempHonorBuffPoint = honorPoint / 2;
                                }
                                else
                                {
                                    tempHonorBuffPoint = 0;
                                }
                            }
                        }

                        // Challenge runs report crystal completion with the base medals only,
                        // without the buff bonus.
                        if (GameGlobalData.isChallenge == true)
                        {
                            SendAppEvent_CrystalComplete(honorPoint);
                        }

                        // The no-medal case switches to the no-medal frame and starts ShowFX2
                        // directly, returning before the ShowFX choice at the end.
                        if (isChampLeague == true)
                        {
                            socreText = txtNoMedalScore;
                            frameNoLeague.gameObject.SetActive(true);
                            frameInlcudeLeague.gameObject.SetActive(false);
                            StartCoroutine(ShowFX2());
                            return;
                        }
                        else
                        {
                            // Medals are added to the player's league total; when the league
                            // member list is present, the same total is mirrored into the player's
                            // entry. Each chained assignment first adds to league_honor_point,
                            // then copies the new total into honor_point.
                            if (Singleton<NetworkManager>.Instance.leagueMemberList == null || Singleton<NetworkManager>.Instance.leagueMemberList.Count == 0)
                            {
                                Singleton<NetworkManager>.Instance.userInfo.league_honor_point += honorPoint;
                                Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                            }
                            else
                            {
                                // leagueRank is 1-based, so entry rank-1 is the player's. A rank
                                // of 0 or below makes the code search the list by ca_uid, take the
                                // rank from the match and update that entry; if no entry matches,
                                // no points are added. A rank past the end of the list updates
                                // only the player's total.
                                if (Singleton<NetworkManager>.Instance.userInfo.leagueRank <= Singleton<NetworkManager>.Instance.leagueMemberList.Count)
                                {
                                    if (Singleton<NetworkManager>.Instance.userInfo.leagueRank > 0)
                                    {
                                        Singleton<NetworkManager>.Instance.leagueMemberList[Singleton<NetworkManager>.Instance.userInfo.leagueRank - 1].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += honorPoint;
                                        Singleton<NetworkManager>.Instance.leagueMemberList[Singleton<NetworkManager>.Instance.userInfo.leagueRank - 1].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                                    }
                                    else
                                    {
                                        for (int i = 0; i < Singleton<NetworkManager>.Instance.leagueMemberList.Count; i++)
                                        {
                                            if (Singleton<NetworkManager>.Instance.leagueMemberList[i].ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
                                            {
                                                Singleton<NetworkManager>.Instance.userInfo.leagueRank = Singleton<NetworkManager>.Instance.leagueMemberList[i].leagueRank;
                                                Singleton<NetworkManager>.Instance.leagueMemberList[i].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += honorPoint;
                                                Singleton<NetworkManager>.Instance.leagueMemberList[i].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Singleton<NetworkManager>.Instance.userInfo.league_honor_point += honorPoint;
                                    Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                                }
                            }

                            // tempHonorPoint keeps the base medals for the fly-in. The count text
                            // shows base medals only; the buff bonus appears separately as "(+N)",
                            // with the tag shown only when the bonus is above zero.
                            tempHonorPoint = honorPoint;
                            txtMedalCount.text = honorPoint.ToString();

                            if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
                            {
                                if (tempHonorBuffPoint > 0)
                                {
                                    MedalTagObject.SetActive(true);

                                    medalBuffNumText.text = "(+" + tempHonorBuffPoint.ToString() + ")";
                                }
                                else
                                {
                                    medalBuffNumText.text = string.Empty;
                                }
                            }
                            else
                            {
                                medalBuffNumText.text = string.Empty;
                            }

                            // The total including the buff is stored in GameGlobalData. When base
                            // medals are above zero, the same total goes to the event mission and
                            // analytics, with prevStartPoint 0 choosing the first-clear label.
                            GameGlobalData.teddyLeagueClearPoint = honorPoint + tempHonorBuffPoint;

                            if (honorPoint > 0)
                            {
                                EventMission.Notifier.EarnMedal(honorPoint + tempHonorBuffPoint);
                                Singleton<FacebookManager>.Instance.SendMedalPointEarned(honorPoint + tempHonorBuffPoint, prevStartPoint == 0 ? "Level Clear Reward" : "Second Level Clear Reward");
                            }
                        }
                    }
                    else
                    {
                        socreText = txtNoMedalScore;
                        frameNoLeague.gameObject.SetActive(true);
                        frameInlcudeLeague.gameObject.SetActive(false);
                    }
                }
                else
                {
                    socreText = txtNoMedalScore;
                    frameNoLeague.gameObject.SetActive(true);
                    frameInlcudeLeague.gameObject.SetActive(false);
                }

                // The staged ShowFX (one sound per tier) runs only for the player's newest level
                // below trophy_fx_skip_limit_level, the same condition that chose the "Trophy"
                // effects above; otherwise the single-sound ShowFX2 runs.
                if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level &&
                    Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.trophy_fx_skip_limit_level)
                {
                    StartCoroutine(ShowFX());
                }
                else
                {
                    StartCoroutine(ShowFX2());
                }
            }
        }
    }

    /// <summary>
    /// Medals for a clear type. The server's leagueHonorPointInfo entry with a matching clear_type
    /// wins; without one, offlineMedalCount is used for types 0 to 4. Negative or larger types give
    /// 0.
    /// </summary>
    int GetMedalCount(int clearType)
    {
        if (clearType < 0)
        {
            return 0;
        }

        if (Singleton<NetworkManager>.Instance.leagueHonorPointInfo != null
            && Singleton<NetworkManager>.Instance.leagueHonorPointInfo.Count > 0)
        {
            LeagueHonorInfo_Json honorInfo = Singleton<NetworkManager>.Instance.leagueHonorPointInfo.Find(item => item.clear_type == clearType);
            if (honorInfo != null)
            {
                return honorInfo.honor_point;
            }
        }

        if (clearType < offlineMedalCount.Length)
        {
            return offlineMedalCount[clearType];
        }

        return 0;
    }
    

    /// <summary>
    /// Runs the callback one frame later, because yield return null resumes on the next frame.
    /// </summary>
    private IEnumerator WaitForFrame(Action OnCompleted) {
        yield return null;
        OnCompleted.Invoke();
    }

    /// <summary>
    /// Builds the crystal-completion analytics event. starCount is the stored crystal_star_point
    /// plus one. A positive medal count gives type "Medal" and amount "Medal+N", for example
    /// "Medal+20"; zero gives type "Etc" and amount "None". The entrance label comes from
    /// crystalAccess and stays "etc" when nothing matches.
    /// </summary>
    private void SendAppEvent_CrystalComplete(int earnedMedal)
    {
        int level = GameGlobalData.NowPlayLevel;
        int starCount = Singleton<NetworkManager>.Instance.userInfo.crystal_star_point + 1;
        int maxStarCount01, maxStarCount02, maxStarCount03;
        GameDataManager.LevelRnakingManager.GetStarCount(out maxStarCount01, out maxStarCount02, out maxStarCount03);

        string clearRewardType = "Etc";
        string clearRewardAmount = "Etc";
        if (earnedMedal > 0)
        {
            clearRewardType = "Medal";
            clearRewardAmount = string.Format("Medal+{0}", earnedMedal);
        }
        else if (earnedMedal == 0)
        {
            clearRewardAmount = "None";
        }

        string entranceEvent = "etc";
        switch (GameGlobalData.crystalAccess)
        {
            case (GameGlobalData.CrystalAccess.LOBBY):
                entranceEvent = "Level Icon from Lobby";
                break;
            case (GameGlobalData.CrystalAccess.QUEST):
                entranceEvent = "Go! Icon from Quest Info Popup";
                break;
            case (GameGlobalData.CrystalAccess.CHALLENGE):
                entranceEvent = "Challenge Icon from Level Success Popup";
                break;
            case (GameGlobalData.CrystalAccess.CONTEST):
                entranceEvent = "Level Icon from Trophy Contest & Minimap";
                break;
            case (GameGlobalData.CrystalAccess.RETRY_FROM_FAIL):
                entranceEvent = "Retry from Level Fail Popup";
                break;
            case (GameGlobalData.CrystalAccess.RETRY_OPTION):
                entranceEvent = "Retry from Ingame Option Popup";
                break;
            case (GameGlobalData.CrystalAccess.ETC):
                entranceEvent = "etc";
                break;
        }

        Singleton<FacebookManager>.Instance.SendAppEventCrystalComplete(level, maxStarCount01, maxStarCount02, maxStarCount03, starCount, clearRewardType, clearRewardAmount, entranceEvent);
    }

    /// <summary>
    /// Waits 0.667 + 0.7 = 1.367 s. If the popup is still open then, the pending medal counts are
    /// zeroed, so a later TweenCompClose1 adds nothing for them.
    /// </summary>
    IEnumerator ShowMedalAni()
    {
        yield return new WaitForSeconds(0.667f);
        yield return new WaitForSeconds(0.7f);
        
        if(Switch.activeSelf)
        {
            tempHonorPoint = 0;
            tempHonorBuffPoint = 0;
        }
    }

    /// <summary>
    /// Single-sound sequence: after 0.8 s the main panel shakes and the tier's sound plays; a
    /// rating of 4 plays gold, then crystal 0.6 s later. Both paths reach the medal fly-in 2 s
    /// after the start. Then fx1 is swapped for the tier's final-stage fx2; for a rating of 4, fx1
    /// is kept and no fx2 is spawned.
    /// </summary>
    IEnumerator ShowFX2()
    {
        yield return new WaitForSeconds(0.8f);

        Main.transform.DOShakePosition(0.7f, 5f);

        if (starPoint == 4)
        {
            AudioManager.PlayEffect(SoundCommon.GOLD_TROPHY_CLEAR);
            yield return new WaitForSeconds(0.6f);
            AudioManager.PlayEffect(SoundCommon.CRYSTAL_TROPHY_CLEAR);
            yield return new WaitForSeconds(0.6f);
        }
        else
        {
            if(starPoint == 1)
            {
                AudioManager.PlayEffect(SoundCommon.BRONZE_TROPHY_CLEAR);
            }
            else if(starPoint == 2)
            {
                AudioManager.PlayEffect(SoundCommon.SILVER_TROPHY_CLEAR);
            }
            else if(starPoint == 3)
            {
                AudioManager.PlayEffect(SoundCommon.GOLD_TROPHY_CLEAR);
            }

            yield return new WaitForSeconds(1.2f);
        }

        if(tempHonorPoint > 0)
        {
            // Only ShowFX2 starts ShowMedalAni; the staged ShowFX does not.
            StartCoroutine("ShowMedalAni");

            int idx = 0;
            for (idx = 0; idx < Singleton<LocalDataManager>.Instance.var.EarnMedalLimitsClear.Length; idx++)
            {
                if (tempHonorPoint <= Singleton<LocalDataManager>.Instance.var.EarnMedalLimitsClear[idx])
                {
                    break;
                }
            }

            // The particle count is a tenth of the medals, truncated, with at least one: 30 medals
            // give 3 particles, 5 medals give 1.
            int generatorCount = (int)(tempHonorPoint * 0.1f);
            if(generatorCount <= 0)
            {
                generatorCount = 1;
            }

            float totalTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(generatorCount);
            Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<GamePlay>.Instance.MedalPos, Goods.Type.MEDAL, generatorCount, Singleton<LocalDataManager>.Instance.var.EarnMedalScaleInGame, effectStartPos.position, Singleton<GamePlay>.Instance.MedalPos.position, totalTime, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
        }

        // fx1 is despawned only while the pool still reports it as spawned, and never for a rating
        // of 4, whose crystal effect stays on screen.
        if (fx1 != null && PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx1) && starPoint != 4)
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx1);
        }

        if (starPoint == 1)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_BR03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
            fx2.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (starPoint == 2)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_SV03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
            fx2.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (starPoint == 3)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_GD03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
            fx2.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Staged sequence for the newest level: the bronze sound plays at 0.8 s, then each higher tier
    /// follows after a further wait and shake. A rating of 3 plays bronze, silver 0.8 s later and
    /// gold 1 s after that, reaching the fly-in about 3.2 s in. A rating of 4 plays bronze, then
    /// crystal. The medal fly-in and the effect swap match ShowFX2.
    /// </summary>
    IEnumerator ShowFX()
    {
        yield return new WaitForSeconds(0.8f);
        Main.transform.DOShakePosition(0.7f, 5f);

        AudioManager.PlayEffect(SoundCommon.BRONZE_TROPHY_CLEAR);
        if (starPoint == 1)
        {
            yield return new WaitForSeconds(1.2f);
        }
        else if (starPoint == 2)
        {
            yield return new WaitForSeconds(0.8f);
            Main.transform.DOShakePosition(0.7f, 5f);
            AudioManager.PlayEffect(SoundCommon.SILVER_TROPHY_CLEAR);
            yield return new WaitForSeconds(0.6f);
        }
        else if (starPoint == 3)
        {
            yield return new WaitForSeconds(0.8f);
            Main.transform.DOShakePosition(0.7f, 5f);

            AudioManager.PlayEffect(SoundCommon.SILVER_TROPHY_CLEAR);
            yield return new WaitForSeconds(1f);
            Main.transform.DOShakePosition(0.7f, 5f);

            AudioManager.PlayEffect(SoundCommon.GOLD_TROPHY_CLEAR);
            yield return new WaitForSeconds(0.617f);
        }
        else if (starPoint == 4)
        {
            yield return new WaitForSeconds(0.8f);
            Main.transform.DOShakePosition(0.7f, 5f);

            AudioManager.PlayEffect(SoundCommon.CRYSTAL_TROPHY_CLEAR);
            yield return new WaitForSeconds(0.617f);
        }

        if (tempHonorPoint > 0)
        {
            int idx = 0;
            for (idx = 0; idx < Singleton<LocalDataManager>.Instance.var.EarnMedalLimitsClear.Length; idx++)
            {
                if (tempHonorPoint <= Singleton<LocalDataManager>.Instance.var.EarnMedalLimitsClear[idx])
                {
                    break;
                }
            }

            int generatorCount = (int)(tempHonorPoint * 0.1f);
            if (generatorCount <= 0)
            {
                generatorCount = 1;
            }

            float totalTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(generatorCount);
            Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<GamePlay>.Instance.MedalPos, Goods.Type.MEDAL, generatorCount, Singleton<LocalDataManager>.Instance.var.EarnMedalScaleInGame, effectStartPos.position, Singleton<GamePlay>.Instance.MedalPos.position, totalTime, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
        }

        if (fx1 != null && PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx1) && starPoint != 4)
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx1);
        }

        if (starPoint == 1)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_BR03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
            fx2.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (starPoint == 2)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_SV03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
            fx2.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (starPoint == 3)
        {
            fx2 = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_LvClear_GD03");
            fx2.SetParent(Parents.transform);
            fx2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 47f, 0f);
            fx2.localScale = new Vector3(1f, 1f, 1f);
        }
    }


    /// <summary>
    /// Counts the score up in 40 steps of 0.05 s, 2 s in all, writing (i+1)/40 of the final score
    /// to both texts through GameUtils.SetCommaText: a score of 1000 shows 25, 50 and so on up to
    /// 1000. Then it waits 0.6 s.
    /// </summary>
    IEnumerator ShowScore()
    {
        for (int i = 0; i < 40; i++)
        {
            yield return new WaitForSeconds(0.05f);

            socreText.text = GameUtils.SetCommaText((int)((float)Singleton<ScoreManager>.Instance.currentScore / 40f * (i + 1)));
            txtNoMedalScore.text = GameUtils.SetCommaText((int)((float)Singleton<ScoreManager>.Instance.currentScore / 40f * (i + 1)));
        }

        yield return new WaitForSeconds(0.6f);
    }

    /// <summary>
    /// Number of quests shown this time; the slide buttons use it to allow no step, one step or two
    /// steps.
    /// </summary>
    private int questCnt;

    /// <summary>
    /// Entry point when a level is won. It sends and then clears this level's item use and purchase
    /// histories, and resets the failure streak if this level was the last one failed. It then
    /// blocks input behind the popup, fills it through InitPopup and starts the open tween, whose
    /// completion callback TweenComp clears isTween. Does nothing while a tween is running.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        Singleton<FacebookManager>.Instance.SendAppeventBoosterUseHistory(GameGlobalData.NowPlayLevel);
        Singleton<LocalDataManager>.Instance.ClearStartItemUseHistory(GameGlobalData.NowPlayLevel);
        Singleton<FacebookManager>.Instance.SendAppeventInGameItemUseHistory(GameGlobalData.NowPlayLevel);
        Singleton<LocalDataManager>.Instance.ClearInGameItemUseHistory(GameGlobalData.NowPlayLevel);
        Singleton<FacebookManager>.Instance.SendAppeventInGameItemPurchaseHistory(GameGlobalData.NowPlayLevel);
        Singleton<LocalDataManager>.Instance.ClearInGameItemPurchaseHistory(GameGlobalData.NowPlayLevel);

        // Both frames are hidden first; InitPopup turns the right one on.
        GoldFrame.SetActive(false);
        DefaultFrame.SetActive(false);

        if (GameGlobalData.lastFailedLevel == GameGlobalData.NowPlayLevel)
        {
            GameGlobalData.lastFailedCount = 0;
            GameGlobalData.lastFailedLevel = -1;
        }

        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 20;
        InitPopup();
        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(new System.Action(TweenComp));

        GameGlobalData.NowPlayLevelSuccess = true;
    }

    public void TweenComp()
    {
        isTween = false;
    }

    /// <summary>
    /// Sends a funnel step only while isFirstAppEvent is set, and only for levels 4 to 20. Level 4
    /// gives "07-4. Level 4 : Cleared" and marks the first lobby; level 5 uses step 9; levels 6 to
    /// 20 use step level+5, so level 10 gives "15-2. Level 10 : Cleared". Other levels send
    /// nothing.
    /// </summary>
    private void FacebookAppEvent()
    {
        if(!Singleton<FacebookManager>.Instance.isFirstAppEvent)
            return;

        int step = GameGlobalData.NowPlayLevel;
        int detail = 2;
        if(GameGlobalData.NowPlayLevel == 4)
        {
            step = 7;
            detail = 4;

            InitialLaunchFunnelManager.isFirstLobby = true;
        }
        else if(GameGlobalData.NowPlayLevel == 5)
        {
            step = 9;
            detail = 4;
        }
        else if(6 <= GameGlobalData.NowPlayLevel && GameGlobalData.NowPlayLevel <= 20)
        {
            step = GameGlobalData.NowPlayLevel + 5;
            if(GameGlobalData.NowPlayLevel == 6)
            {
                detail = 3;
            }
            else if(GameGlobalData.NowPlayLevel == 8)
            {
                detail = 5;
            }
            else if(GameGlobalData.NowPlayLevel == 12)
            {
                detail = 4;
            }
            else
            {
                detail = 2;
            }
        }
        else
        {
            return;
        }

        string name = string.Format("{0:D2}-{1}. Level {2} : Cleared", step, detail, GameGlobalData.NowPlayLevel);
        InitialLaunchFunnelManager.SendAppEvent(name);
    }

    /// <summary>
    /// Close button: updates the interstitial counter, stops any medal fly-in, sends the funnel
    /// event, then closes into OnCloseTweenComplete.
    /// </summary>
    public void Close()
    {
        if (isTween)
        {
            return;
        }

        CheckInterstitialContinueSuccess();

        if (Singleton<FacebookManager>.Instance.isFBLogin == false)
        {
            Singleton<FacebookManager>.Instance.SendAppEventShareButton("2");
        }

        Singleton<GoodsEarnManager>.Instance.CancelEarnEffect();
        FacebookAppEvent();
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(new System.Action(OnCloseTweenComplete));
    }

    /// <summary>
    /// Teardown shared by the close callbacks: hides the popup, resets the popup state and
    /// isShowPopup so the next showing scores again, hides the honor HUD and closes the friend
    /// ranking view.
    /// </summary>
    private void BaseClosePopupCompleted()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        isShowPopup = false;

        Singleton<GameManager>.Instance.HonorUI.SetActive(false);

		if (friendRankView != null)
		{
			friendRankView.OnClose ();
		}
    }

    /// <summary>
    /// After Close, champion league levels go straight to the share and loading step. Other levels
    /// despawn fx2 and may first show a push permission popup, checking the last-level case before
    /// the per-level case; that popup's callback continues to the same step.
    /// </summary>
    public void OnCloseTweenComplete()
    {
        BaseClosePopupCompleted();

        // The input blocker is removed only when POPUP_DEFINE reports no other popup.
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
        
        if(GameGlobalData.isChampLeagueLevel)
        {
            CheckSuccessShare(false, false, true);
        }
        else
        {
            if (fx2 != null & PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx2))
            {
                PoolManager.Pools["PoolManager_GameUI"].Despawn(fx2);
            }

            if (Singleton<IosPushManager>.Instance.CheckLastLevelClearPushAsking(GameGlobalData.NowPlayLevel))
            {
                PopupSingleton<AskPushPopup>.Instance.popupType = AskPushPopup.Type.LAST_LEVEL_CLEAR;

                PopupSingleton<AskPushPopup>.Instance.ShowPopup(() =>
                {
                    CheckSuccessShare(false, false, false);
                });
            }
            else if (Singleton<IosPushManager>.Instance.CheckLevelClearPushAsking(GameGlobalData.NowPlayLevel))
            {
                PopupSingleton<AskPushPopup>.Instance.popupType = AskPushPopup.Type.LEVEL_CLEAR;

                PopupSingleton<AskPushPopup>.Instance.ShowPopup(() =>
                {
                    CheckSuccessShare(false, false, false);
                });
            }
            else
            {
                CheckSuccessShare(false, false, false);
            }
        }
    }

    /// <summary>
    /// Last step of every close path: it always ends in InGameLoadingPopup.ShowPopup with the given
    /// flags, possibly after a share popup. A success counter whose IsMultipleOf holds gives a
    /// success share; otherwise a fail counter whose IsGreater holds gives a fail share and is
    /// reset. A no-more-move clear replaces any type except a fail share.
    /// </summary>
    void CheckSuccessShare(bool isRestart = false, bool isTreasure = false, bool isChampLeague = false)
    {
        if (!Singleton<MetaContentsManager>.Instance.hwShareManager.IsActivated)
        {
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, isChampLeague);
            return;
        }

        SuccessSharePopup.ShareType shareType = SuccessSharePopup.ShareType.NONE;
        int number = 0;

        if (!isChampLeague)
        {
            if (Singleton<MetaContentsManager>.Instance.hwShareManager.NormalSuccess.IsMultipleOf())
            {
                number = Singleton<MetaContentsManager>.Instance.hwShareManager.NormalSuccess.Count;
                shareType = SuccessSharePopup.ShareType.CONTINUOUS_SUCCESS;
            }
            else if (Singleton<MetaContentsManager>.Instance.hwShareManager.NormalFail.IsGreater())
            {
                number = Singleton<MetaContentsManager>.Instance.hwShareManager.NormalFail.Count;
                Singleton<MetaContentsManager>.Instance.hwShareManager.NormalFail.Reset();
                shareType = SuccessSharePopup.ShareType.CONTINUOUS_FAIL;
            }
        }
        else
        {
            if (Singleton<MetaContentsManager>.Instance.hwShareManager.ChampSuccess.IsMultipleOf())
            {
                number = Singleton<MetaContentsManager>.Instance.hwShareManager.ChampSuccess.Count;
                shareType = SuccessSharePopup.ShareType.CONTINUOUS_SUCCESS;
            }
            else if (Singleton<MetaContentsManager>.Instance.hwShareManager.ChampFail.IsGreater())
            {
                number = Singleton<MetaContentsManager>.Instance.hwShareManager.ChampFail.Count;
                Singleton<MetaContentsManager>.Instance.hwShareManager.ChampFail.Reset();
                shareType = SuccessSharePopup.ShareType.CONTINUOUS_FAIL;
            }
        }

        if (Singleton<MetaContentsManager>.Instance.hwShareManager.IsNoMoreMoveClear && shareType != SuccessSharePopup.ShareType.CONTINUOUS_FAIL)
        {
            shareType = SuccessSharePopup.ShareType.NO_MORE_MOVE;
        }

        if (shareType != SuccessSharePopup.ShareType.NONE)
        {
            PopupSingleton<SuccessSharePopup>.Instance.ShowPopup(shareType, number, () =>
            {
                PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, isChampLeague);
            });
        }
        else
        {
            PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(isRestart, isTreasure, isChampLeague);
        }
    }

    /// <summary>
    /// Close1 completion: hides the popup, adds the pending medals to the league total, then zeroes
    /// them; if ShowMedalAni has already zeroed them, nothing is added. BaseClosePopupCompleted is
    /// not called, so the honor HUD and friend view are left as they are.
    /// </summary>
    public void TweenCompClose1()
    {
        isTween = false;
        Switch.SetActive(false);

        Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorPoint;
        Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
        tempHonorPoint = 0;
        tempHonorBuffPoint = 0;

        POPUP_DEFINE.POPUP_STATE = 0;
        isShowPopup = false;

        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Challenge path completion: hides the life and coin HUD, despawns fx2, spends one life and
    /// opens the loading popup in restart mode, so the level is played again as a challenge.
    /// </summary>
    public void TweenCompCloseToPlay()
    {
        BaseClosePopupCompleted();

        Singleton<GameManager>.Instance.LifeUI.SetActive(false);
        Singleton<GameManager>.Instance.CoinUI.SetActive(false);

        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }

        if (fx2 != null & PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx2))
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx2);
        }

        Singleton<LifeManager>.Instance.RemoveOneLife();
        CheckSuccessShare(true, false, false);
    }

    /// <summary>
    /// Next button completion: champion league levels go to the share and loading step. On the
    /// player's newest level, if the "skip_lobby_level" game option exists and game_level is at or
    /// below its value, the played level and game_level both go up by one, a life is spent and
    /// loading starts in restart mode; with option value 10 and game_level 8, level 9 starts.
    /// Otherwise the normal loading step follows.
    /// </summary>
    public void OnNextLevelTweenComplete()
    {
        BaseClosePopupCompleted();

        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }


        if (fx2 != null & PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx2))
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(fx2);
        }

        if (GameGlobalData.isChampLeagueLevel)
        {
            CheckSuccessShare(false, false, true);
            return;
        }

        if (Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel &&
            Singleton<NetworkManager>.Instance.gameOptionList != null)
        {           
            if (Singleton<NetworkManager>.Instance.gameOptionList.Find(Item => Item.option_id == "skip_lobby_level") != null)
            {
                if (Singleton<NetworkManager>.Instance.userInfo.game_level <=
                    int.Parse(Singleton<NetworkManager>.Instance.gameOptionList.Find
                    (Item => Item.option_id == "skip_lobby_level").option_value))
                {
                    GameGlobalData.NowPlayLevel++;
                    Singleton<NetworkManager>.Instance.userInfo.game_level++;
                    Singleton<LifeManager>.Instance.RemoveOneLife();
                    CheckSuccessShare(true, false, false);
                    return;
                }
            }
        }

        CheckSuccessShare(false, false, false);
    }

    /// <summary>
    /// Next button: the same bookkeeping as Close, but with share code "3" and without cancelling
    /// the medal fly-in; it closes into OnNextLevelTweenComplete.
    /// </summary>
    public void NextButton()
    {
        if (isTween)
        {
            return;
        }

        CheckInterstitialContinueSuccess();

        if (Singleton<FacebookManager>.Instance.isFBLogin == false)
        {
            Singleton<FacebookManager>.Instance.SendAppEventShareButton("3");
        }

        FacebookAppEvent();
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(new System.Action(OnNextLevelTweenComplete));
    }

    public void OnChallengeButtonClick()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        CloseToChallenge();
    }

    /// <summary>
    /// Raises game_level by one only when the level played is the player's newest, so on a replay
    /// it changes nothing.
    /// </summary>
    public void LevelUpForChallenge()
    {
        if (isTween)
        {
            return;
        }

        if (Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.NowPlayLevel)
        {
            Singleton<NetworkManager>.Instance.userInfo.game_level += 1;
        }
    }

    /// <summary>
    /// Marks the next run as a challenge entered from this popup and closes into
    /// TweenCompCloseToPlay, which restarts the level.
    /// </summary>
    public void CloseToChallenge()
    {
        if (isTween)
        {
            return;
        }

        isTween = true;
        GameGlobalData.isChallenge = true;
        GameGlobalData.showCrystalEarn = false;
        GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.CHALLENGE;

        GetComponent<PopupTween>().ClosePopup(new System.Action(TweenCompCloseToPlay));
    }

    void StartCallback()
    {

    }

    public void Close1()
    {
        if (isTween)
        {
            return;
        }

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(new System.Action(TweenCompClose1));
    }

	bool isSlide;
	/// <summary>
	/// Moves the quest list one slot back toward X 0: from [-405, 0) to 0, and with three quests
	/// from [-810, -405) or from below -810 to -405. Each check reads the position before the new
	/// tween moves it, and isSlide ignores taps until callbackSlideMove runs.
	/// </summary>
	public void LeftSlideButton()
	{
		if (isSlide || questCnt <= 1) return;
		if (ContestList.anchoredPosition.x < 0)
		{
			if (ContestList.anchoredPosition.x >= -405) {
				ContestList.DOAnchorPosX (0, 0.5f, false).OnComplete (callbackSlideMove);
				isSlide = true;
			}
		}
		if (questCnt < 3) return;
		if (ContestList.anchoredPosition.x < -405 && ContestList.anchoredPosition.x >= -810)
		{
			ContestList.DOAnchorPosX (-405, 0.5f, false).OnComplete (callbackSlideMove);
			isSlide = true;
		}
		if (ContestList.anchoredPosition.x < -810)
		{
			ContestList.DOAnchorPosX (-405, 0.5f, false).OnComplete (callbackSlideMove);
			isSlide = true;
		}
	}

	/// <summary>
	/// Moves the list one slot forward: from 0 or above, or from (-405, 0), to -405; with three
	/// quests, from [-810, -405] to -810. A tap at exactly -810 starts a tween to -810 again.
	/// </summary>
	public void RightSlideButton()
	{
		if (isSlide || questCnt <= 1) return;

		if (ContestList.anchoredPosition.x >= 0) {
			ContestList.DOAnchorPosX (-405, 0.5f, false).OnComplete (callbackSlideMove);
			isSlide = true;
		}
		if (ContestList.anchoredPosition.x < 0 && ContestList.anchoredPosition.x > -405)
		{
			ContestList.DOAnchorPosX (-405, 0.5f, false).OnComplete (callbackSlideMove);
			isSlide = true;
		}
		if (questCnt < 3) return;
		if (ContestList.anchoredPosition.x <= -405)
		{
			if(ContestList.anchoredPosition.x >= -810)
			{
				ContestList.DOAnchorPosX (-810, 0.5f, false).OnComplete (callbackSlideMove);
				isSlide = true;
			}
		}
	}

	void callbackSlideMove()
	{
		isSlide = false;
	}

    /// <summary>
    /// Called on each Close and Next. It counts the success and clears the interstitial flag, then
    /// sets the flag again only if the config is enabled, the player level is at least unlockLv,
    /// the player has not paid or payers are allowed, and the country code is known and not
    /// excluded. The target is count_before when reg_since_ago is below since, otherwise
    /// count_after; -1 turns it off. With count_after 3, the flag is set once success_count_for_ad
    /// reaches 3. The counter is not reset here.
    /// </summary>
    private void CheckInterstitialContinueSuccess()
    {
        GameGlobalData.success_count_for_ad++;

        GameGlobalData.ShowContinueSuccesInterstitial = false;

        if (!GameGlobalData.interstitialInfoContinueSuccess.enabled)
        {
            Debug.Log("[TP_AD] Interstitial continue success off");
            return;
        }

        if (Singleton<NetworkManager>.Instance.userInfo != null &&
            Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.interstitialInfoContinueSuccess.unlockLv)
        {
            Debug.Log("[TP_AD] Interstitial not enough level");
            return;
        }

        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0 &&
            !GameGlobalData.interstitialInfoContinueSuccess.shown_to_payer)
        {
            Debug.Log("[TP_AD] Interstitial is not shown to payer");
            return;
        }

		string countryCode = Singleton<LocalDataManager>.Instance.GetCountryCode().ToLower();
        if (string.IsNullOrEmpty(countryCode) || GameGlobalData.interstitialInfoContinueSuccess.listExecludeCountry.Contains(countryCode))
        {
            Debug.Log(string.Format("[TP_AD] Interstitial continue success is exclude : {0}", countryCode));
            return;
        }

        int tagetSuccessCount = -1;
        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < GameGlobalData.interstitialInfoContinueSuccess.since)
        {
            tagetSuccessCount = GameGlobalData.interstitialInfoContinueSuccess.count_before;
        }
        else
        {
            tagetSuccessCount = GameGlobalData.interstitialInfoContinueSuccess.count_after;
        }

        if (tagetSuccessCount != -1 && tagetSuccessCount <= GameGlobalData.success_count_for_ad)
        {
            Debug.Log("[TP_AD] >>> TAGET SUCCESS INTERSTITIAL");
            GameGlobalData.ShowContinueSuccesInterstitial = true;
        }
    }
}
