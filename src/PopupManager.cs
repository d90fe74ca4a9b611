/*
 * Translates integer popup ids into opening or closing a particular popup singleton, and spawns
 * pooled popup prefabs under the current scene's popup root. Showpopup and ClosePopup are each a
 * long if-else chain on the id; an id not in a chain does nothing. Many branches read shared state
 * first: GameGlobalData flags, network reachability, event or tutorial status. The two chains are
 * not mirror images. Ids 46, 30, 33, 73 and 84 only open, ids 34, 35, 45, 69, 90 and 91 only
 * close, and closing 28, 29, 31, 32, 65 or 74 is ignored.
 */
using PathologicalGames;
using UnityEngine;

public class PopupManager : Singleton<PopupManager>
{
	protected PopupManager()
	{
	}

	/// <summary>
	/// Spawns the named prefab from the "PoolManager_Popup" pool and attaches it to the popup root
	/// of the scene in GameGlobalData.CURRENT_SCENE. In any other scene the spawned transform keeps
	/// its parent.
	/// </summary>
	public Transform MakePopupPrefab(string popup)
	{
		Transform transform = PathologicalGames.PoolManager.Pools["PoolManager_Popup"].Spawn(popup);
		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
		{
			// In the lobby the scale is reset to one.
			transform.SetParent(Singleton<Lobby>.Instance.PopupTrans);
			transform.localScale = Vector3.one;
		}
		else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
		{
			transform.SetParent(Singleton<GamePlay>.Instance.PopupTr);
			// In game x and y are divided by 100 and z is kept, e.g. a scale of (1,1,1) becomes
			// (0.01,0.01,1).
			transform.localScale = new Vector3(transform.localScale.x / 100f, transform.localScale.y / 100f, transform.localScale.z);
		}
		else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.MAIN_SCENE)
		{
			// In the main scene only the parent changes; the scale is left as spawned.
			transform.SetParent(Singleton<Login>.Instance.PopupTrans);
		}
		// SetParent with one argument keeps the world position, so the local position is zeroed
		// afterwards to centre the popup on its parent. A sizeDelta of zero makes a RectTransform
		// as large as the area spanned by its anchors.
		transform.localPosition = Vector3.zero;
		RectTransform component = transform.GetComponent<RectTransform>();
		if (component != null)
		{
			component.sizeDelta = Vector2.zero;
		}
		return transform;
	}

	/// <summary>
	/// Opens the popup for popupID. Most ids call ShowPopup on one PopupSingleton, but some are
	/// guarded, wait a step or act on the lobby instead.
	/// </summary>
	public void Showpopup(int popupID)
	{
		// Id 46 goes through Singleton rather than PopupSingleton, unlike the other popups here.
		if (popupID == 46)
		{
			Singleton<ForceUpdatePopup>.Instance.ShowPopup(null);
		}
		else if (popupID == 9)
		{
			PopupSingleton<LobbyItemShopPopup>.Instance.ShowPopup();
		}
		else if (popupID == 1)
		{
			// NowPlayLevel 0 opens nothing.
			if (GameGlobalData.NowPlayLevel == 0)
			{
				return;
			}
			// In a champ league level outside the treasure map, the level info opens only when
			// champMapDatatList covers the level. For example, level 12 with 10 entries shows
			// nothing.
			if (GameGlobalData.isChampLeagueLevel && !GameGlobalData.isTreasureMap)
			{
				if (Singleton<NetworkManager>.Instance.champMapDatatList.Count >= GameGlobalData.NowPlayLevel)
				{
					PopupSingleton<LevelInfoPopup>.Instance.ShowPopup(GameGlobalData.NowPlayLevel);
				}
			}
			else
			{
				PopupSingleton<LevelInfoPopup>.Instance.ShowPopup(GameGlobalData.NowPlayLevel);
			}
		}
		else if (popupID == 7)
		{
			PopupSingleton<LifeShopPopup>.Instance.ShowPopup();
		}
		else if (popupID == 3)
		{
			// Offline, the coin shop is replaced by the connection popup.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
			}
			else if (GameGlobalData.showBeforeCoinshop.IsBeforePopupExist())
			{
				// When popups are queued before the coin shop, the first call only pushes them and
				// records COIN_STORE. A second call, with the flag set, clears the flag and opens
				// the shop, so the shop needs two calls.
				if (!GameGlobalData.showBeforeCoinshop.IsBeforePopupsPushed)
				{
					GameGlobalData.showBeforeCoinshop.PushBeforePopups();
					GameGlobalData.specialPkgWhere = GameGlobalData.eSpecialPkgWhere.COIN_STORE;
				}
				else
				{
					GameGlobalData.showBeforeCoinshop.ResetPushBeforePopupFlag();
					// showNewCoinShop 0 picks CoinShopPopup; any other value picks
					// PackageCoinShop. ClosePopup reads the same flag.
					if (GameGlobalData.showNewCoinShop == 0)
					{
						PopupSingleton<CoinShopPopup>.Instance.ShowPopup();
					}
					else
					{
						PopupSingleton<PackageCoinShop>.Instance.ShowPopup(null);
					}
				}
			}
			else if (GameGlobalData.showNewCoinShop == 0)
			{
				PopupSingleton<CoinShopPopup>.Instance.ShowPopup();
			}
			else
			{
				PopupSingleton<PackageCoinShop>.Instance.ShowPopup(null);
			}
		}
		else if (popupID == 63)
		{
			PopupSingleton<CoinShopADPopup>.Instance.ShowPopup();
		}
		else if (popupID == 10)
		{
			PopupSingleton<MessagePopup>.Instance.ShowPopup();
		}
		else if (popupID == 15)
		{
			PopupSingleton<AskLifePopup>.Instance.ShowPopup();
		}
		else if (popupID == 6)
		{
			PopupSingleton<ItemUnLockPopup>.Instance.ShowPopup();
		}
		else if (popupID == 22)
		{
			PopupSingleton<FBLoginSuccessPopup>.Instance.ShowPopup();
		}
		else if (popupID == 13)
		{
			PopupSingleton<SendLifePopup>.Instance.ShowPopup();
		}
		else if (popupID == 5)
		{
			// Offline, id 5 closes the level info and adds 1 (only when a level is set) and then 4
			// to POPUP_DEFINE. This method maps those ids to LevelInfoPopup and ConnetionPopup.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupSingleton<LevelInfoPopup>.Instance.Close();
				if (GameGlobalData.NowPlayLevel != 0)
				{
					POPUP_DEFINE.Add(1);
				}
				POPUP_DEFINE.Add(4);
			}
			else
			{
				PopupSingleton<InvitePopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 4)
		{
			PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
		}
		else if (popupID == 11)
		{
			PopupSingleton<OptionPopup>.Instance.ShowPopup();
		}
		else if (popupID == 12)
		{
			PopupSingleton<RankingPopup>.Instance.ShowPopup();
		}
		else if (popupID == 23)
		{
			PopupSingleton<LifeFullPopup>.Instance.ShowPopup();
		}
		else if (popupID == 25)
		{
			PopupSingleton<FBLoginPopup>.Instance.ShowPopup();
		}
		else if (popupID == 26)
		{
			PopupSingleton<FreeLifePopup>.Instance.ShowPopup();
		}
		else if (popupID == 28)
		{
			// Ids 28, 29 and 30 open the same LeagueInformPopup with arguments 0, 1 and 2. Id 33
			// passes 3.
			PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(0);
		}
		else if (popupID == 29)
		{
			PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(1);
		}
		else if (popupID == 30)
		{
			PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(2);
		}
		else if (popupID == 33)
		{
			// When league_reduce_target is set, LeagueNoticePopup shows first and opens
			// LeagueInformPopup(3) from its callback.
			if (GameGlobalData.league_reduce_target)
			{
				PopupSingleton<LeagueNoticePopup>.Instance.ShowPopup(delegate
				{
					PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(3);
				});
			}
			else
			{
				PopupSingleton<LeagueInformPopup>.Instance.ShowPopup(3);
			}
		}
		else if (popupID == 27)
		{
			PopupSingleton<LeagueRankingPopup>.Instance.ShowPopup();
		}
		else if (popupID == 31)
		{
			PopupSingleton<LeagueRewardPopup>.Instance.ShowPopup();
		}
		else if (popupID == 32)
		{
			PopupSingleton<LeagueResultPopup>.Instance.ShowPopup();
		}
		else if (popupID == 38)
		{
			PopupSingleton<BunnyQuestPopup>.Instance.ShowPopup();
		}
		else if (popupID == 36)
		{
			PopupSingleton<QuestPopup>.Instance.ShowPopup();
		}
		else if (popupID == 39)
		{
			// Skipped whenever GameUtils.IgnoreStartPack returns true.
			if (!GameUtils.IgnoreStartPack())
			{
				PopupSingleton<StarterPackPopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 40)
		{
			PopupSingleton<ReviewPopup>.Instance.ShowPopup();
		}
		else if (popupID == 41)
		{
			PopupSingleton<ReviewSorryPopup>.Instance.ShowPopup();
		}
		else if (popupID == 42)
		{
			PopupSingleton<CrossPromotionPopup>.Instance.ShowPopup();
		}
		else if (popupID == 43)
		{
			PopupSingleton<AdRewardPopup>.Instance.ShowPopup();
		}
		else if (popupID == 44)
		{
			PopupSingleton<AdExhaustedPopup>.Instance.ShowPopup(null);
		}
		else if (popupID == 48)
		{
			PopupSingleton<TrophyContestPopup>.Instance.ShowPopup();
		}
		else if (popupID == 49)
		{
			PopupSingleton<LobbyItemRecommedPopup>.Instance.ShowPopup();
		}
		else if (popupID == 50)
		{
			PopupSingleton<CoinSaleInfoPopup>.Instance.ShowPopup();
		}
		else if (popupID == 51)
		{
			PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.ShowPopup();
		}
		else if (popupID == 52)
		{
			PopupSingleton<TreasureOpenPopup>.Instance.ShowPopup();
		}
		else if (popupID == 55)
		{
			PopupSingleton<TreasureRewardInfoPopup>.Instance.ShowPopup();
		}
		else if (popupID == 58)
		{
			PopupSingleton<TreasureEndPopup>.Instance.ShowPopup();
		}
		else if (popupID == 92)
		{
			PopupSingleton<DailyMissionInfoPopup>.Instance.ShowPopup(null);
		}
		else if (popupID == 47)
		{
			// Id 47 shows the lobby map rather than a popup; ClosePopup hides it with the same id.
			Singleton<Lobby>.Instance.map.ShowMap(true);
		}
		else if (popupID == 79)
		{
			// Shown only when challenge info exists and remain_time.Value is above zero. The
			// already-shown flag is set before the popup opens.
			if (GameGlobalData.awsChallengeInfo != null && GameGlobalData.awsChallengeInfo.remain_time.Value > 0)
			{
				GameGlobalData.isAlreadyShowAwsChallengeInfo = true;
				PopupSingleton<AwsChallengeInfoPopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 80)
		{
			PopupSingleton<AwsChallengeProgressPopup>.Instance.ShowPopup();
		}
		else if (popupID == 81)
		{
			PopupSingleton<AwsChallengeRewardPopup>.Instance.ShowPopup();
		}
		else if (popupID == 65)
		{
			PopupSingleton<WelcomeBackPopup>.Instance.ShowPopup();
		}
		else if (popupID == 67)
		{
			PopupSingleton<OneClearPopup>.Instance.ShowPopup();
		}
		else if (popupID == 68)
		{
			PopupSingleton<NoticePopup>.Instance.ShowPopup();
		}
		else if (popupID == 70)
		{
			PopupSingleton<AskPushPopup>.Instance.ShowPopup(null);
		}
		else if (popupID == 71)
		{
			PopupSingleton<GachaPopup>.Instance.ShowPopup();
		}
		else if (popupID == 72)
		{
			PopupSingleton<CostumePopup>.Instance.ShowPopup();
		}
		else if (popupID == 73)
		{
			// Id 73 only turns on the lobby gacha tutorial and has no close branch.
			Singleton<Lobby>.Instance.SetActiveGachaTutorial(true);
		}
		else if (popupID == 74)
		{
			PopupSingleton<WelcomeBackOver7DaysRewardPopup>.Instance.ShowPopup();
		}
		else if (popupID == 75)
		{
			PopupSingleton<WelcomeBackOver7DaysInformPopup>.Instance.ShowPopup();
		}
		else if (popupID == 76)
		{
			PopupSingleton<InviteFriendsPopup>.Instance.ShowPopup();
		}
		else if (popupID == 77)
		{
			PopupSingleton<ShareIntroPopup>.Instance.ShowPopup();
		}
		else if (popupID == 78)
		{
			PopupSingleton<ShareRewardPopup>.Instance.ShowPopup();
		}
		else if (popupID == 86)
		{
			// Ids 86 to 89 (crown popups) open nothing while on the treasure map; closing them has
			// no such check.
			if (!GameGlobalData.isTreasureMap)
			{
				PopupSingleton<CrownComingSoonPopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 87)
		{
			if (!GameGlobalData.isTreasureMap)
			{
				PopupSingleton<CrownInfoPopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 88)
		{
			if (!GameGlobalData.isTreasureMap)
			{
				PopupSingleton<CrownRewardPopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 89)
		{
			if (!GameGlobalData.isTreasureMap)
			{
				PopupSingleton<CrownRankingPopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 83)
		{
			// Online, id 83 does nothing unless the event is on. It shows the completion popup
			// when everything is bought and a reward is still due, else the sale popup.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
			}
			else if (Singleton<EventSaleManager>.Instance.IsEventOn())
			{
				if (Singleton<EventSaleManager>.Instance.IsPurchasedAll() && Singleton<EventSaleManager>.Instance.NeedToReward())
				{
					PopupSingleton<EventSaleCompletePopup>.Instance.ShowPopup();
				}
				else
				{
					PopupSingleton<EventSalePopup>.Instance.ShowPopup();
				}
			}
		}
		else if (popupID == 84)
		{
			// Id 84 opens the completion popup directly and has no close branch.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
			}
			else
			{
				PopupSingleton<EventSaleCompletePopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 85)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupSingleton<ConnetionPopup>.Instance.ShowPopup();
			}
			else
			{
				PopupSingleton<OptimoveTargetingPopup>.Instance.ShowPopup();
			}
		}
		else if (popupID == 94)
		{
			PopupSingleton<RestorePurchasePopup>.Instance.ShowPopup();
		}
		else if (popupID == 95)
		{
			PopupSingleton<TelviLixCrossPromotionPopup>.Instance.ShowPopup();
		}
		else if (popupID == 97)
		{
			PopupSingleton<PiggyBankPopup>.Instance.ShowPopup();
		}
		else if (popupID == 98)
		{
			PopupSingleton<EventMissionPopup>.Instance.ShowPopup();
		}
		else if (popupID == 99)
		{
			PopupSingleton<Buy2Get1Popup>.Instance.ShowPopup();
		}
		else if (popupID == 100)
		{
			PopupSingleton<RemoveAdPopup>.Instance.ShowPopup();
		}
	}

	/// <summary>
	/// Closes the popup for popupID. Some ids return early, some do nothing, and some close only
	/// when no tutorial or sub-view is showing.
	/// </summary>
	public void ClosePopup(int popupID)
	{
		if (popupID == 9)
		{
			PopupSingleton<LobbyItemShopPopup>.Instance.Close();
			return;
		}
		if (popupID == 1)
		{
			// Closing is refused while the level info tutorial is active.
			if (PopupSingleton<LevelInfoPopup>.Instance.uiLevelInfo.IsActiveTutorial)
			{
				return;
			}
			PopupSingleton<LevelInfoPopup>.Instance.Close();
			return;
		}
		if (popupID == 7)
		{
			PopupSingleton<LifeShopPopup>.Instance.Close();
			return;
		}
		if (popupID == 3)
		{
			// Chooses the shop with the same showNewCoinShop test that Showpopup used to open it.
			if (GameGlobalData.showNewCoinShop == 0)
			{
				PopupSingleton<CoinShopPopup>.Instance.Close();
			}
			else
			{
				PopupSingleton<PackageCoinShop>.Instance.Close();
			}
			return;
		}
		if (popupID == 63)
		{
			PopupSingleton<CoinShopADPopup>.Instance.Close();
			return;
		}
		if (popupID == 10)
		{
			PopupSingleton<MessagePopup>.Instance.Close();
			return;
		}
		if (popupID == 15)
		{
			PopupSingleton<AskLifePopup>.Instance.Close();
			return;
		}
		if (popupID == 6)
		{
			PopupSingleton<ItemUnLockPopup>.Instance.Close();
			return;
		}
		if (popupID == 22)
		{
			PopupSingleton<FBLoginSuccessPopup>.Instance.Close();
			return;
		}
		if (popupID == 13)
		{
			PopupSingleton<SendLifePopup>.Instance.Close();
			return;
		}
		if (popupID == 5)
		{
			PopupSingleton<InvitePopup>.Instance.Close();
			return;
		}
		if (popupID == 4)
		{
			PopupSingleton<ConnetionPopup>.Instance.Close();
			return;
		}
		if (popupID == 11)
		{
			// While the language sub-popup is open, only it closes; a second call closes the
			// options popup.
			if (PopupSingleton<OptionPopup>.Instance.languagePopup.activeSelf)
			{
				PopupSingleton<OptionPopup>.Instance.OnLanguagePopupClose();
			}
			else
			{
				PopupSingleton<OptionPopup>.Instance.Close();
			}
			return;
		}
		if (popupID == 12)
		{
			PopupSingleton<RankingPopup>.Instance.OnClose(true);
			return;
		}
		if (popupID == 23)
		{
			PopupSingleton<LifeFullPopup>.Instance.Close();
			return;
		}
		if (popupID == 25)
		{
			PopupSingleton<FBLoginPopup>.Instance.Close();
			return;
		}
		if (popupID == 26)
		{
			PopupSingleton<FreeLifePopup>.Instance.Close();
			return;
		}
		if (popupID == 28 || popupID == 29)
		{
			return;
		}
		// Ids 34 and 35 both close LeagueInformPopup through its OKButton path.
		if (popupID == 34)
		{
			PopupSingleton<LeagueInformPopup>.Instance.OKButton();
			return;
		}
		if (popupID == 35)
		{
			PopupSingleton<LeagueInformPopup>.Instance.OKButton();
			return;
		}
		if (popupID == 27)
		{
			PopupSingleton<LeagueRankingPopup>.Instance.Close();
			return;
		}
		if (popupID == 31 || popupID == 32)
		{
			return;
		}
		if (popupID == 38)
		{
			PopupSingleton<BunnyQuestPopup>.Instance.Close();
		}
		else if (popupID == 36)
		{
			// The quest popup stays open while isExtaraPopup is set.
			if (!PopupSingleton<QuestPopup>.Instance.isExtaraPopup)
			{
				PopupSingleton<QuestPopup>.Instance.Close();
			}
		}
		else if (popupID == 39)
		{
			PopupSingleton<StarterPackPopup>.Instance.Close(false);
		}
		else if (popupID == 40)
		{
			PopupSingleton<ReviewPopup>.Instance.OnCloseClick();
		}
		else if (popupID == 41)
		{
			PopupSingleton<ReviewSorryPopup>.Instance.OnCloseClick();
		}
		else if (popupID == 42)
		{
			PopupSingleton<CrossPromotionPopup>.Instance.Close();
		}
		else if (popupID == 43)
		{
			PopupSingleton<AdRewardPopup>.Instance.Close();
		}
		else if (popupID == 44)
		{
			PopupSingleton<AdExhaustedPopup>.Instance.Close();
		}
		else if (popupID == 45)
		{
			// Id 45 (QuitPopup) can be closed here but has no show branch in this class.
			PopupSingleton<QuitPopup>.Instance.Close();
		}
		else if (popupID == 47)
		{
			Singleton<Lobby>.Instance.map.HideMap();
		}
		else if (popupID == 48)
		{
			PopupSingleton<TrophyContestPopup>.Instance.OnClose();
		}
		else if (popupID == 49)
		{
			PopupSingleton<LobbyItemRecommedPopup>.Instance.Close();
		}
		else if (popupID == 50)
		{
			PopupSingleton<CoinSaleInfoPopup>.Instance.Close();
		}
		else if (popupID == 51)
		{
			PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.Close();
		}
		else if (popupID == 52)
		{
			PopupSingleton<TreasureOpenPopup>.Instance.Close();
		}
		else if (popupID == 55)
		{
			PopupSingleton<TreasureRewardInfoPopup>.Instance.Close();
		}
		else if (popupID == 58)
		{
			PopupSingleton<TreasureEndPopup>.Instance.Close();
		}
		else if (popupID == 79)
		{
			PopupSingleton<AwsChallengeInfoPopup>.Instance.Close();
		}
		else if (popupID == 80)
		{
			PopupSingleton<AwsChallengeProgressPopup>.Instance.Close();
		}
		else if (popupID == 81)
		{
			PopupSingleton<AwsChallengeRewardPopup>.Instance.Close();
		}
		else
		{
			if (popupID == 65)
			{
				return;
			}
			if (popupID == 67)
			{
				PopupSingleton<OneClearPopup>.Instance.Close();
			}
			else if (popupID == 68)
			{
				PopupSingleton<NoticePopup>.Instance.Close();
			}
			else if (popupID == 69)
			{
				// Id 69 closes IAPFailPopup and has no show branch here.
				PopupSingleton<IAPFailPopup>.Instance.OnClose();
			}
			else if (popupID == 70)
			{
				PopupSingleton<AskPushPopup>.Instance.OnClose();
			}
			else if (popupID == 71)
			{
				// The gacha popup closes only when neither of its tutorial objects is active.
				if (!PopupSingleton<GachaPopup>.Instance.TutorialCostumeObject.activeSelf && !PopupSingleton<GachaPopup>.Instance.TutorialObject.activeSelf)
				{
					PopupSingleton<GachaPopup>.Instance.Close();
				}
			}
			else if (popupID == 72)
			{
				PopupSingleton<CostumePopup>.Instance.Close();
			}
			else
			{
				if (popupID == 74)
				{
					return;
				}
				if (popupID == 75)
				{
					PopupSingleton<WelcomeBackOver7DaysInformPopup>.Instance.Close();
				}
				else if (popupID == 76)
				{
					PopupSingleton<InviteFriendsPopup>.Instance.Close();
				}
				else if (popupID == 77)
				{
					PopupSingleton<ShareIntroPopup>.Instance.Close();
				}
				else if (popupID == 78)
				{
					PopupSingleton<ShareRewardPopup>.Instance.Close();
				}
				else if (popupID == 83)
				{
					PopupSingleton<EventSalePopup>.Instance.Close();
				}
				else if (popupID == 86)
				{
					PopupSingleton<CrownComingSoonPopup>.Instance.Close();
				}
				else if (popupID == 87)
				{
					PopupSingleton<CrownInfoPopup>.Instance.Close();
				}
				else if (popupID == 88)
				{
					PopupSingleton<CrownRewardPopup>.Instance.Close();
				}
				else if (popupID == 89)
				{
					// When the crown tutorial's Switch object is active, that tutorial closes
					// instead of the ranking popup.
					if (PopupSingleton<CrownTutorialPopup>.Instance.Switch.activeSelf)
					{
						PopupSingleton<CrownTutorialPopup>.Instance.Close();
					}
					else
					{
						PopupSingleton<CrownRankingPopup>.Instance.Close();
					}
				}
				else if (popupID == 85)
				{
					PopupSingleton<OptimoveTargetingPopup>.Instance.Close();
				}
				else if (popupID == 90)
				{
					PopupSingleton<SuccessSharePopup>.Instance.Close();
				}
				else if (popupID == 91)
				{
					PopupSingleton<LeagueNoticePopup>.Instance.Close();
				}
				else if (popupID == 94)
				{
					// Several popups close through ClosePopup, OnClickClose or OnClose rather than
					// Close, so each branch calls the method that popup provides.
					PopupSingleton<RestorePurchasePopup>.Instance.ClosePopup();
				}
				else if (popupID == 95)
				{
					PopupSingleton<TelviLixCrossPromotionPopup>.Instance.Close();
				}
				else if (popupID == 97)
				{
					PopupSingleton<PiggyBankPopup>.Instance.ClosePopup();
				}
				else if (popupID == 98)
				{
					PopupSingleton<EventMissionPopup>.Instance.ClosePopup();
				}
				else if (popupID == 92)
				{
					PopupSingleton<DailyMissionInfoPopup>.Instance.ClosePopup();
				}
				else if (popupID == 99)
				{
					PopupSingleton<Buy2Get1Popup>.Instance.OnClickClose();
				}
				else if (popupID == 100)
				{
					PopupSingleton<RemoveAdPopup>.Instance.OnClickClose();
				}
			}
		}
	}
}
