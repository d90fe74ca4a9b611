/*
 * Lays out one reused map stage from currentStageNumber. Refresh either shows the crown stage,
 * when the number passes GameGlobalData.GameMaxStage, or tops the ball list up to 15 pooled balls
 * and sets each ball's level, visibility and sprite. It then seats friends on the balls of the
 * levels they are at. The crown-button methods fire Animator triggers and relabel the button, and
 * the locale subscription made in Awake keeps that label current until OnDestroy. The mascot is
 * spawned by a coroutine, and welrolinFX, welrolinIdle and welrolinPending are shared between
 * ShowWelrolin, SpawnWelrolin and DestroyWelrolinFX.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stage of the map (15 levels), recycled by the stage scroll: Refresh lays out its level balls
/// for currentStageNumber. The stage after the last one is the crown (champ league) stage, with its
/// play button, top ranker and cloud instead of balls. The stage in view shows the mascot.
/// </summary>
public class Stage : MonoBehaviour
{
	public const int LEVELS_PER_STAGE = 15;
	const string POOL = "PoolManager_Stage";

	public int currentStageNumber;
	public Transform myPicture;
	// Parent of the balls; StageManager finds it by this name.
	public Transform LevelBalls;
	[HideInInspector]
	public List<Transform> levelBallList = new List<Transform>();

	[Header("Crown league stage")]
	public GameObject goCrownStage;
	public GameObject goCrownPlayButton;
	public Animator animCrownPlayButton;
	public GameObject goComingSoon;
	public Text txtChampPlayButton;
	public GameObject goTopRanker;
	public UIPortrait topRankerPortrait;
	public Text txtTopRankerName;
	public Animator animCloud;

	[Header("Mascot")]
	public Transform pivotWelrolin;

	private Transform welrolinFX;
	private bool welrolinIdle;
	private bool welrolinPending;

	void Awake()
	{
		Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLocaleChange);
	}

	void OnDestroy()
	{
		if (Singleton<LocaleManager>.Instance != null)
			Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange(OnLocaleChange);
	}

	// The crown button's label is a formatted locale string: a language change redoes it.
	void OnLocaleChange()
	{
		if (goCrownStage.activeSelf)
			UpdateChampPlayButtonText();
	}

	public void Refresh()
	{
		bool isCrown = currentStageNumber > GameGlobalData.GameMaxStage;
		goCrownStage.SetActive(isCrown);
		LevelBalls.gameObject.SetActive(!isCrown);
		if (isCrown)
		{
			UpdateChampPlayButtonText();
			return;
		}

		StageManager manager = Singleton<StageManager>.Instance;
		// Drops entries whose ball is destroyed or no longer under LevelBalls, so the top-up below
		// counts only balls that are still in place.
		levelBallList.RemoveAll(ball => ball == null || ball.parent != LevelBalls);
		while (levelBallList.Count < LEVELS_PER_STAGE)
		{
			Transform ball = PoolManager.Pools[POOL].Spawn("LevelBall", LevelBalls);
			int index = levelBallList.Count;
			// A ball past the end of StageManager's position list keeps whatever position the pool
			// spawned it at.
			if (index < manager.levelballPositionList.Count)
				ball.localPosition = manager.levelballPositionList[index];
			ball.localScale = Vector3.one;
			levelBallList.Add(ball);
		}

		int myLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
		for (int i = 0; i < levelBallList.Count; i++)
		{
			// Stage 3 gives levels 31 for i = 0 through 45 for i = 14.
			int level = (currentStageNumber - 1) * LEVELS_PER_STAGE + i + 1;
			LevelBall ball = levelBallList[i].GetComponent<LevelBall>();
			// The ball is reset before it is set again, because a pooled ball still carries the
			// previous stage's state.
			ball.OnDespawn();
			// Balls past GameMaxLevel stay in the list but are hidden, so the last stage can show
			// fewer than 15.
			levelBallList[i].gameObject.SetActive(level <= GameGlobalData.GameMaxLevel);
			ball.SetLevel(level);
			ball.outline.enabled = true;
			ball.SetActiveLevelBallImage(true);
			ball.SetActiveHardLevelBottom(Singleton<HardLevelManager>.Instance.IsHardLevel(level));

			// Sprites: 0 locked, 1 open, 3 to 6 the trophy of a cleared level (1 to 4 stars).
			int sprite = level > myLevel ? 0 : 1;
			// Example with myLevel 40: level 41 gives 0, level 40 gives 1, and level 31 with 5
			// stars clamps to 4, which gives sprite 6. Without a ranking manager every cleared
			// level shows sprite 3.
			if (level < myLevel)
				sprite = (GameDataManager.LevelRnakingManager != null ? Mathf.Clamp(Singleton<GameDataManager>.Instance.GetStarPoint(level), 1, 4) : 1) + 2;
			if (sprite < manager.levelballSpriteList.Count)
				ball.SetLevelBallImage(manager.levelballSpriteList[sprite], sprite > 2 ? new Vector2(0f, 6.1f) : Vector2.zero);
		}

		// Friends wait on the ball of the level they are playing.
		List<UserInfo_Jons> friends = Singleton<NetworkManager>.Instance.friendsList;
		if (friends == null)
			return;
		foreach (UserInfo_Jons friend in friends)
		{
			// A friend at level 33 on stage 3 maps to index 33 - 30 - 1 = 2, the third ball.
			// Friends on the player's own level are skipped.
			int index = friend.game_level - (currentStageNumber - 1) * LEVELS_PER_STAGE - 1;
			if (index >= 0 && index < levelBallList.Count && friend.game_level != myLevel)
				manager.SpawnFriendPicture(friend.fb_uid, levelBallList[index]);
		}
	}

	public void OnClickCrownPlayButton()
	{
		// Clicks are ignored while any popup state is set or while the picture is moving.
		if (POPUP_DEFINE.POPUP_STATE != 0 || Singleton<StageManager>.Instance.isPicMove)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		var champ = Singleton<MetaContentsManager>.Instance.champLeagueManager;
		// A player who has joined the league gets the start popup; any other player gets the info
		// popup.
		if (champ.IsPlayerJoinedLeague())
			champ.ShowChampLeagueStartPopup();
		else
			champ.ShowChampInfoPopup();
	}

	public void ShowCloudOutAnitmaion()
	{
		if (goCrownStage.activeSelf)
			animCloud.SetTrigger("Out");
	}

	public void MakeCloudFX()
	{
		animCloud.gameObject.SetActive(true);
		animCloud.SetTrigger("Idle");
	}

	public void SetActiveCrownPlayButton(bool bActive)
	{
		goCrownPlayButton.SetActive(bActive);
	}

	public void ShowPlayButtonIdle(bool isIdle)
	{
		goComingSoon.SetActive(false);
		goCrownPlayButton.SetActive(true);
		animCrownPlayButton.SetTrigger(isIdle ? "Idle" : "Show");
		UpdateChampPlayButtonText();
	}

	public void ShowPlayButtonLevelStart()
	{
		goCrownPlayButton.SetActive(true);
		animCrownPlayButton.SetTrigger("LevelStart");
		UpdateChampPlayButtonText();
	}

	public void ShowPlayButtonLevelUp()
	{
		goCrownPlayButton.SetActive(true);
		animCrownPlayButton.SetTrigger("LevelUp");
		UpdateChampPlayButtonText();
	}

	public void ChangeCrownPlayButtonToComingSoon()
	{
		goCrownPlayButton.SetActive(false);
		goComingSoon.SetActive(true);
	}

	public void SetTopRankerProfile(string fb_uid, string name)
	{
		goTopRanker.SetActive(true);
		topRankerPortrait.Initialize(fb_uid);
		txtTopRankerName.text = name;
	}

	/// <summary>
	/// The crown button names the champ level the player plays next.
	/// </summary>
	public void UpdateChampPlayButtonText()
	{
		int level = Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel();
		txtChampPlayButton.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), level);
	}

	/// <summary>
	/// The mascot's greeting, after delay seconds; nothing happens while it already shows.
	/// </summary>
	public void ShowWelrolinFX(float delay = 0f)
	{
		ShowWelrolin(false, delay);
	}

	public void ShowWelrolinIdle(float delay = 0f)
	{
		ShowWelrolin(true, delay);
	}

	void ShowWelrolin(bool idle, float delay)
	{
		// Returns while a spawn is still waiting, or when the same variant already shows. Asking
		// for the other variant replaces the current one.
		if (welrolinPending || (welrolinFX != null && welrolinIdle == idle))
			return;

		DestroyWelrolinFX();
		welrolinPending = true;
		StartCoroutine(SpawnWelrolin(idle, delay));
	}

	IEnumerator SpawnWelrolin(bool idle, float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		// The flag is cleared before spawning, so a later request is accepted once this one has
		// run.
		welrolinPending = false;
		STMManger stm = Singleton<MetaContentsManager>.Instance.stmManager;
		int feeling = stm != null ? (int)stm.WelrolinFeeling : 0;
		// The prefab name is built from 4 minus the feeling. A feeling of 1 gives
		// "FX_Lobby_Welrolin03", with "iDle" appended for the idle variant; with no stmManager the
		// name ends in 04.
		welrolinFX = PoolManager.Pools["PoolManager_Welrolin"].Spawn(string.Format("FX_Lobby_Welrolin0{0}{1}", 4 - feeling, idle ? "iDle" : string.Empty), pivotWelrolin);
		welrolinFX.localPosition = Vector3.zero;
		welrolinFX.localScale = Vector3.one;
		welrolinIdle = idle;
	}

	public void DestroyWelrolinFX()
	{
		// This cancels a delayed SpawnWelrolin that has not run yet, so no mascot appears after
		// being destroyed.
		StopAllCoroutines();
		welrolinPending = false;
		// The IsSpawned check keeps an instance the pool has already taken back from being
		// despawned a second time.
		if (welrolinFX != null && PoolManager.Pools["PoolManager_Welrolin"].IsSpawned(welrolinFX))
			PoolManager.Pools["PoolManager_Welrolin"].Despawn(welrolinFX);
		welrolinFX = null;
	}
}
