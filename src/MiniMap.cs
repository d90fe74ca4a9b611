/*
 * Controls the slide-in stage map. It lists stages from the highest at the top down to stage 1.
 * Each row shows how many of the stage's 15 levels earned a gold or a crystal trophy. Initialize
 * counts the trophies from the level rankings. It spawns nine pooled MiniMapSlot rows and hands
 * them to a recycling scroll rect, which calls GetReplaceObject to rebind rows by index. ShowMap
 * and HideMap slide the map along x using animation curves, and isPlayingAnim blocks overlapping
 * moves. Tapping a slot or the home button makes StageManager jump to that stage, then hides the
 * map.
 */
using Dorteria.UnityEngine.UI.Ext;
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MiniMap : Singleton<MiniMap>, IEventDynamicScrollRect
{
    public GameObject @switch;
    public RectTransform map;
    public GameObject blocker;

    public GameObject goHomeButton;
	public AnimationCurve curveShow;
    public AnimationCurve curveHide;

    public DynamicScrollRectVertical dynamicScrollRect;

    List<GameObject> listSlots = new List<GameObject>();

    private bool isPlayingAnim = false;

	public float height;
	public float heightSpacing;

    public RectTransform FrameBg;
    public RectTransform ContensBg;

    [Header("만렙 리그 바로 가기 ")]
    [SerializeField] private Text txtCrownCount;
    [SerializeField] private GameObject goChampLock;

    /// <summary>
    /// Per-stage counts indexed by stage minus one; a gold trophy means 3 or more stars and a
    /// crystal trophy means exactly 4.
    /// </summary>
    int[] arrayGoldTrophies;
    int[] arrayCrystalTrophies;
    int totalStage;
    private int playerLastStage;

    /// <summary>
    /// Holds the running scroll coroutine; it is null when idle, and OnSlotMoveToClick ignores taps
    /// while it is set.
    /// </summary>
    Coroutine coroutineScroll;
	public float scrollToTime;
	public float scrollToSpeed;

	bool firstScrolled = false;

    bool bOpenByContest = false;

    protected MiniMap()
    {
    }

    private void Awake()
    {
        @switch.SetActive(false);
        blocker.SetActive(false);

		// Start at x 400; mapMove later drives x from the show and hide curves.
		map.anchoredPosition = new Vector2(400f, 0);
    }

    public void Initialize()
	{
        // One less than VisibleMaxStage; the map has no slot for the top visible stage, which
        // OnSlotMoveToChamp reaches instead.
        totalStage = GameGlobalData.VisibleMaxStage - 1;
        // Fifteen levels per stage: level 1-15 gives stage 1, level 31 gives 30/15+1 = 3.
        playerLastStage = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;

		arrayGoldTrophies = new int[totalStage];
		arrayCrystalTrophies = new int[totalStage];

		for (int i = GameDataManager.GameData.gameLevelRankingList.Count, j = 0; j < i; j++)
		{
			GameRankList gameLevelRanking = GameDataManager.GameData.gameLevelRankingList[j];
			if (gameLevelRanking == null)
				continue;
			if (gameLevelRanking.gid <= GameGlobalData.GameMaxLevel)
			{
				// Same fifteen-level grouping, zero-based: gid 16 gives index 1, which is stage 2.
				int stageCount = (gameLevelRanking.gid - 1) / 15;
				if (gameLevelRanking.ranking == null)
					continue;
				if (Singleton<NetworkManager>.Instance.userInfo == null)
					continue;
				// Levels above the stages on the map are ignored, which keeps the index inside the
				// arrays.
				if (stageCount >= totalStage)
                    continue;
				int starPoint = Singleton<GameDataManager>.Instance.GetStarPoint(gameLevelRanking.gid);

				if (starPoint >= 3)
				{
                    arrayGoldTrophies[stageCount]++;
                }
				// A 4-star level also passed the gold check above, so it counts toward both
				// trophies.
				if (starPoint == 4)
				{
                    arrayCrystalTrophies[stageCount]++;
                }
			}
		}

		// Nine slots are spawned for the highest stages; e.g. with totalStage 20 they are stages
		// 20 down to 12, and the scroll rect recycles them for the rest.
		int length = 9;
		for (int i = 0; i < length; i++)
		{
            int s = totalStage - i;
			// When fewer than nine stages exist, the extra indexes give s below 1 and are skipped.
			if (s < 1)
				continue;
			
			Transform obj = PoolManager.Pools["PoolManager_Stage"].Spawn("MiniMapSlot");
			obj.SetParent(dynamicScrollRect.content.transform, false);
			MiniMapSlot slot = obj.GetComponent<MiniMapSlot>();
            slot.Initialize(s, arrayGoldTrophies[s - 1], arrayCrystalTrophies[s - 1], playerLastStage);
			listSlots.Add(obj.gameObject);
		}

        // The row count is the stage count, so the scroll range covers every stage even though
        // only listSlots exist; the last argument gives a larger size of 1.5 row heights.
        dynamicScrollRect.Init(
			this,
			0,
            listSlots,
			0,
            arrayGoldTrophies.Length,
			height,
			heightSpacing,
			1,
			0F,
			0F,
            height * 1.5F
		);
        JumpToStage(1);
	}

	void ScrollToStage(int stage)
	{
		// The target is clamped to 1..totalStage so the computed offset stays within the list.
		if (stage > totalStage)
			stage = totalStage;
		if (stage < 1)
			stage = 1;
		// A running scroll is stopped first, so only one coroutine writes the content position.
		if (coroutineScroll != null)
			StopCoroutine(coroutineScroll);
		coroutineScroll = StartCoroutine(scrollTo(stage, () =>
        {
            coroutineScroll = null;
        }));
    }

    IEnumerator scrollTo(int stage, System.Action OnFinish)
    {
        float elapsedTime = 0f;
        // Rows run from the highest stage down, so stage s sits (totalStage - s) rows below the
        // top; with totalStage 20 and height 100, stage 5 is at y 1500.
        Vector2 toPos = new Vector2(0f, ((totalStage - stage) * height));
        while (elapsedTime < scrollToTime)
        {
            yield return null;

            elapsedTime += Time.deltaTime * scrollToSpeed;
            // Lerps from the current position rather than a fixed start, and the factor reaches 1
            // on the last frame, so the scroll ends exactly on toPos.
            dynamicScrollRect.content.anchoredPosition = Vector2.Lerp(dynamicScrollRect.content.anchoredPosition, toPos, elapsedTime / scrollToTime);
        }
        if (OnFinish != null)
            OnFinish();
    }

    void JumpToStage(int stage)
    {
        if (stage > totalStage)
            stage = totalStage;
        if (stage < 1)
            stage = 1;
        // Same offset as scrollTo but set at once, without animation.
        dynamicScrollRect.content.anchoredPosition = new Vector2(0f, ((totalStage - stage) * height));
    }

    #region IEventDynamicScrollRect 구현부
    //IEventDynamicScrollRect//
    //재사용 오브젝트가 리턴될때 오브젝트 갱신//
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        MiniMapSlot slot = replaceObj.GetComponent<MiniMapSlot>();
        // Index 0 is the top row, so index maps to stage totalStage - index, the same order
        // Initialize spawns.
        int s = totalStage - index;
        slot.Initialize(s, arrayGoldTrophies[s - 1], arrayCrystalTrophies[s - 1], playerLastStage);

        return replaceObj;
    }
    #endregion

    public void ShowMap(bool crystalContest = false)
	{
        if (isPlayingAnim == true)
            return;
        
        #region 만렙리그 
        InitChampSlot();
        #endregion

        isPlayingAnim = true;
        @switch.SetActive(true);

        // This is computed the same way as playerLastStage; the contest branch below may change
        // it.
        int lastStage = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
        
        if (Singleton<StageManager>.Instance.stageRectOcclusion.CurrentStage == playerLastStage)
        {
            goHomeButton.SetActive(false);
        }
        else
        {
            goHomeButton.SetActive(true);
        }

        bOpenByContest = crystalContest;

        if (bOpenByContest)
        {
            firstScrolled = true;
            // The first stage whose crystal count is under 15 is found, then the jump goes four
            // stages above it; e.g. index 2 (stage 3) gives 7, and JumpToStage clamps to
            // totalStage.
            for (int i = 0; i < arrayCrystalTrophies.Length; i++)
            {
                if (arrayCrystalTrophies[i] < 15)
                {
                    lastStage = i + 1 + 4;
                    break;
                }
            }

            JumpToStage(lastStage);

        }
        else if (!firstScrolled)
        {
            // Only the first ordinary open scrolls; later opens keep the previous scroll position.
            firstScrolled = true;
            // don't bother to scroll if you just started the game and you are in first 5 stages
            if (playerLastStage + 1 > 5)
                ScrollToStage(lastStage + 1);
        }

        // Lock frames are refreshed on each open because the level may have risen since the slots
        // were bound.
        for (int i = 0; i < listSlots.Count; i++)
        {
            listSlots[i].GetComponent<MiniMapSlot>().UpdateLocked((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1);
        }

        blocker.SetActive(true);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.MINIMAP;

		// The flag is cleared when the show curve ends, which allows HideMap and slot taps again.
		StartCoroutine(mapMove(curveShow, delegate
        {
            isPlayingAnim = false;
        }));
    }

    public void OnBlockerClick()
    {
        int stage = Singleton<StageManager>.Instance.stageRectOcclusion.CurrentStage;
        string eventValue = stage.ToString();
        // Analytics report "HOME" instead of a number when the stage view is on the player's
        // current stage.
        if (stage == playerLastStage)
            eventValue = "HOME";

        // The second argument marks the closing source: "1" here for the blocker, "0" for the
        // close button, "2" for a slot tap.
        Singleton<FacebookManager>.Instance.SendAppEventMiniMap(playerLastStage.ToString(), "1", eventValue);

		HideMap();
    }

    public void OnCloseButtonClick()
    {
        int stage = Singleton<StageManager>.Instance.stageRectOcclusion.CurrentStage;
        string eventValue = stage.ToString();
        if (stage == playerLastStage)
            eventValue = "HOME";

        Singleton<FacebookManager>.Instance.SendAppEventMiniMap(playerLastStage.ToString(), "0", eventValue);

        HideMap();
    }

    public void OnHomeButtonClick()
    {
        if (isPlayingAnim == true)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // 챔피언리그 끝내면 최상층 열려있음.
        if(Singleton<MetaContentsManager>.Instance.champLeagueManager.IsUserClearAllLevel())
            OnSlotMoveToClick(GameGlobalData.VisibleMaxStage, true);
        else
		    OnSlotMoveToClick(playerLastStage, true);
	}

    public void HideMap()
    {
        if (isPlayingAnim == true)
            return;

        isPlayingAnim = true;

        StartCoroutine(mapMove(curveHide, delegate
        {
            isPlayingAnim = false;
            this.@switch.SetActive(false);
            this.blocker.SetActive(false);
            POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
        }));
    }

	IEnumerator mapMove(AnimationCurve curve, System.Action OnFinish = null)
	{
		// The animation length is the time of the curve's last key; each frame x is set to the
		// curve value at the elapsed time.
		float finishTime = curve.keys[curve.length - 1].time;
		float elapsedTime = 0f;
		Vector2 pos = map.anchoredPosition;
		while (elapsedTime < finishTime)
		{
			elapsedTime += Time.deltaTime;
            yield return null;

			float value = curve.Evaluate(elapsedTime);
            pos.x = value;
            map.anchoredPosition = pos;
        }
        if (OnFinish != null)
            OnFinish();
    }

    public void OnSlotMoveToClick(int targetStage, bool isOnHome = false)
    {
        if (isPlayingAnim == true)
            return;
        
        // A tap is ignored while the opening scroll is still moving the list.
        if (coroutineScroll != null)
            return;

        isPlayingAnim = true;
        Singleton<StageManager>.Instance.stageRectOcclusion.StopLerp();
        Singleton<StageManager>.Instance.JumpToStage(targetStage, isOnHome);

        string eventValue = targetStage.ToString();
        if (targetStage == playerLastStage)
            eventValue = "HOME";

        Singleton<FacebookManager>.Instance.SendAppEventMiniMap(playerLastStage.ToString(),"2", eventValue);

        // The chosen stage is stored only when the map was opened for the crystal contest.
        if (bOpenByContest)
            GameGlobalData.crystalMiniMapStage = targetStage;

        // The flag is cleared again before HideMap, because HideMap returns at once while it is
        // set.
        isPlayingAnim = false;

        HideMap();
    }

    float prevDragPosX;

    public void OnDragStart(BaseEventData eventData)
    {
        PointerEventData pointer = (PointerEventData)eventData;
        prevDragPosX = pointer.position.x;
    }

    public void OnDraging(BaseEventData eventData)
    {
        PointerEventData pointer = (PointerEventData)eventData;

        prevDragPosX = pointer.position.x;
    }

    public void OnDragEnd(BaseEventData eventData)
    {
        PointerEventData pointer = (PointerEventData)eventData;
    }

    #region 만렙 리그 전환

    /// <summary>
    /// 만렙리그 갯수들 초기화
    /// </summary>
    void InitChampSlot()
    {        
        // The crown count shows only for players in the league; otherwise the lock shows.
        txtCrownCount.gameObject.SetActive(Singleton<MetaContentsManager>.Instance.champLeagueManager.IsPlayerJoinedLeague());      //만렙리그 입장여부 
        goChampLock.SetActive(!Singleton<MetaContentsManager>.Instance.champLeagueManager.IsPlayerJoinedLeague());      //만렙리그 입장여부 
        
        if (Singleton<MetaContentsManager>.Instance.champLeagueManager.IsPlayerJoinedLeague())
        {
            txtCrownCount.text = Singleton<MetaContentsManager>.Instance.champLeagueManager.LeagueData.MyLeaguePoint().ToString();
        }
    }

    /// <summary>
    /// 만렙 리그로 이동 
    /// </summary>
    public void OnSlotMoveToChamp()
    {      
        // Jumps to the top visible stage, the one the slot list leaves out.
        OnSlotMoveToClick(GameGlobalData.VisibleMaxStage);
    }
    #endregion
}
