using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Each lobby popup opens from its id through PopupManager.Showpopup and closes, walked in one run with no game
	// server. An id that ClosePopup leaves to the popup's own button (28-33, 65, 84) is closed by that button. The
	// rankings (12) need the server, so their failed requests close them and the connection popup takes their place (closed
	// at once, as its tween is still running).
	// In game, each id queued in POPUP_DEFINE opens its in-game popup (GameManager) and closes.
	public class PopupJobsTests
	{
		const string Popups = "1 LevelInfoPopup,3 CoinShopPopup,4 ConnetionPopup,5 InvitePopup,7 LifeShopPopup,9 LobbyItemShopPopup,"
			+ "10 MessagePopup,11 OptionPopup,12 ConnetionPopup.TweenCompClose,13 SendLifePopup,15 AskLifePopup,22 FBLoginSuccessPopup,23 LifeFullPopup,"
			+ "25 FBLoginPopup,26 FreeLifePopup,27 LeagueRankingPopup,28 LeagueInformPopup.OKButton,29 LeagueInformPopup.OKButton,"
			+ "30 LeagueInformPopup.OKButton,31 LeagueRewardPopup.Close,32 LeagueResultPopup.Close,33 LeagueInformPopup.OKButton,"
			+ "36 QuestPopup,38 BunnyQuestPopup,39 StarterPackPopup,40 ReviewPopup,41 ReviewSorryPopup,42 CrossPromotionPopup,"
			+ "43 AdRewardPopup,44 AdExhaustedPopup,47 map,48 TrophyContestPopup,49 LobbyItemRecommedPopup,51 TreasureBoxLevelInfoPopup,"
			+ "52 TreasureOpenPopup,55 TreasureRewardInfoPopup,58 TreasureEndPopup,63 CoinShopADPopup,65 WelcomeBackPopup.Close,"
			+ "67 OneClearPopup,70 AskPushPopup,71 GachaPopup,72 CostumePopup,"
			+ "76 InviteFriendsPopup,77 ShareIntroPopup,78 ShareRewardPopup,80 AwsChallengeProgressPopup,"
			+ "84 EventSaleCompletePopup.Close,86 CrownComingSoonPopup,87 CrownInfoPopup,89 CrownRankingPopup,92 DailyMissionInfoPopup";

		// The level-fail popup closes to the lobby, so it comes last; 104 (treasure clear) needs a treasure level.
		const string InGamePopups = "3 PackageCoinShop.Close,4 TreasureConnectionPopup.Close,7 InGameLifeShopPopup.Close,"
			+ "10 InGameMessagePopup.Close,26 InGameFreeLifePopup.Close,39 InGameStarterPackPopup.Close,49 InGameItemRecommedPopup.Close,"
			+ "105 LevelTreasureFailPopup.Close1,21 LevelFailPopup.Close";

		// A popup is on screen when its Switch child is (the mini map's is "switch").
		static bool Shown(string screen, string popup) => Regex.IsMatch(screen, "(?m)^( *)" + popup + "\\r?\\n(\\1  .*\\r?\\n)*?\\1  [Ss]witch\\r?$");

		// Opens each popup with `call <open> <id>` and closes it, after the start commands; each opens in the scene and
		// no lobby is made in game.
		static void Walk(string start, string popups, string open, string scene)
		{
			string[][] ps = popups.Split(',').Select(p => p.Split(' ')).ToArray();
			string walk = string.Concat(ps.Select(p => $"call {open} {p[0]}\nwait 1\nscreen\n"
				+ (p[1].Contains('.') ? "call " + p[1] : "call PopupManager.ClosePopup " + p[0]) + "\nwait 1\nscreen\n"));
			string[] s = HostProcess.Screens(HostProcess.Run(HostProcess.NewDataFolder(), "wait 3\nclick btnAgreed\nwait 2\n"
				+ "call Login.LoginWithGuest\nwait 25\n" + start + walk));
			Assert.Equal(ps.Length * 2, s.Length);
			for (int i = 0; i < ps.Length; i++)
			{
				string id = ps[i][0], name = ps[i][1].Split('.')[0];
				Assert.True(s[2 * i].StartsWith("scene " + scene) && Shown(s[2 * i], name), $"id {id}: {name} did not open");
				Assert.True(scene == "Lobby" || !Regex.IsMatch(s[2 * i], "(?m)^Lobby\\r?$"), $"id {id}: a lobby was made in game");
				Assert.False(Shown(s[2 * i + 1], name), $"id {id}: {name} did not close");
			}
		}

		// A new guest clears level 1 (the developer panel's clear) and is back in the lobby; Back closes the level-2 popup.
		[Fact]
		public void EachLobbyPopupOpensFromItsIdAndCloses() => Walk("call GamePlay.ClearBtn 3\nwait 5\ncall LevelClearPopup.Close\nwait 10\n"
			+ "key Escape\nwait 1\n", Popups, "PopupManager.Showpopup", "Lobby");

		// A new guest plays level 1.
		[Fact]
		public void EachInGamePopupOpensFromItsQueuedIdAndCloses() => Walk("wait 3\n", InGamePopups, "POPUP_DEFINE.Add", "GamePlay");

		// Id 73 is the gacha tutorial's pointer over the lobby, with no Back: it ends when the gacha it points at opens.
		[Fact]
		public void TheGachaTutorialOpensFromItsIdAndEndsWhenTheGachaOpens()
		{
			string[] s = HostProcess.Screens(HostProcess.Run(LobbyJobsTests.Returning(), "wait 25\nkey Escape\nwait 1\ncall PopupManager.Showpopup 73\nwait 1\n"
				+ "screen\ncall PopupManager.Showpopup 71\nwait 1\nscreen"));
			Assert.Matches("(?m)^  GachaTutorialObject\r?$", s[0]);
			Assert.True(!s[1].Contains("GachaTutorialObject") && Shown(s[1], "GachaPopup"));
		}

		// Opened only when the account or the server's data makes them active (restored purchases 94 and buy-2-get-1 99 follow
		// a paid purchase: PurchaseJobsTests; the AWS challenge's 79/81 need a running challenge, and the lobby no longer
		// starts one; the welcome-back box 74 and its progress 75 need the days away). The update prompt (46) has only its
		// own close.
		const string ServerPopups = "46 ForceUpdatePopup.Close,50 CoinSaleInfoPopup,67 OneClearPopup,68 NoticePopup,83 EventSalePopup,85 OptimoveTargetingPopup,95 TelviLixCrossPromotionPopup,"
			+ "97 PiggyBankPopup,98 EventMissionPopup,100 RemoveAdPopup,75 WelcomeBackOver7DaysInformPopup";

		// A player at level 46 (the levels before cleared) and, for this run, a catalogue with a coin sale, a notice, an event
		// sale of three packages, a targeted plus pack, the studio cross promotion (its pictures as files) and the remove-ads
		// products; the piggy bank and the event mission are the server's own at this level. The start-up popups are closed
		// first; then each id opens and closes in the lobby, and in a treasure level the life-full notice (23) and the
		// treasure clear (104).
		[Fact]
		public void EachServerActivatedPopupOpensFromItsIdAndCloses()
		{
			string device = Guid.NewGuid().ToString("N"), data = HostProcess.NewDataFolder(), pictures = Path.Combine(data, "pictures"), stateFile;
			Directory.CreateDirectory(pictures);
			foreach (string name in new[] { "promo", "title", "bg", "btn" })
				File.WriteAllBytes(Path.Combine(pictures, name + ".png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4z8DwHwAFAAH/iZk9HQAAAABJRU5ErkJggg=="));
			stateFile = ServerJobsTests.ReturningPlayer(device, 46, p => p["last_login"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10 * 86400);
			File.WriteAllText(Path.Combine(data, "device_id"), device);

			string url = new Uri(pictures).AbsoluteUri;
			using var server = new GameServerProcess(stateFile, c =>
			{
				JsonObject init = c["init"].AsObject();
				foreach (var (id, value) in new[] { ("common_sale_img_url", url), ("common_sale_img_title_name", "title.png"), ("common_sale_img_bg_name", "bg.png"),
					("common_sale_img_btn_name", "btn.png"), ("pc_crosspromotion_show", "1"), ("pc_crosspromotion_img", url + "/promo.png"),
					("pc_crosspromotion_url_aos", "http://127.0.0.1/promo"), ("pc_crosspromotion_level", "1"), ("remove_ad_pid", "12"), ("remove_ad_cid", "1") })
					init["optionList"].AsArray().Add(new JsonObject { ["oid"] = 100, ["option_id"] = id, ["option_value"] = value });
				init["coinSaleInfo"] = JsonNode.Parse("""{"subject_text":"Coin sale","cont_imgsrc":"","content_text":"More coins","content_value":"+50%","btn_text":"Shop","remain_time":86400}""");
				init["notice"] = JsonNode.Parse("""[{"nid":1,"is_activate":1,"is_force":0,"reward_1":9,"reward_1_num":10,"remain_time":86400,"top_title":"Notice","desc_title":"News","desc":"Hello","desc_img_src":""}]""");
				init["ev_labor_expose_info"] = JsonNode.Parse("""{"pack_remain_time":86400,"group":"a"}""");
				init["ev_labor_expose_list"] = JsonNode.Parse("""[{"pid":17,"package_type":4,"name":"tp_exclusive_199","coin":300,"price":199,"unlimit_life_time":3600,"bundle_1_id":2,"bundle_1_cnt":1},"""
					+ """{"pid":18,"package_type":4,"name":"tp_exclusive_399","coin":700,"price":399,"bundle_1_id":0,"discountrate_tag":30},"""
					+ """{"pid":27,"package_type":4,"name":"free","coin":0,"price":0,"unlimit_life_time":3600,"bundle_1_id":2,"bundle_1_cnt":1}]""");
				init["ev_optimove_expose_info"] = JsonNode.Parse("""{"pack_remain_time":86400,"is_view":0,"is_once":0,"is_before_coinshop":0,"show_playcount":0}""");
				init["oneClearInfo"]["oneClearStep"] = 1;
				init["oneClearInfo"]["oneClearReainTime"] = 86400;
				init["oneClearRewardInfo"] = JsonNode.Parse("""[{"step":1,"reward_ids":"2","reward_values":"1"},{"step":2,"reward_ids":"3","reward_values":"1"},{"step":3,"reward_ids":"4","reward_values":"1"}]""");
				init["ev_optimove_expose_list"] = new JsonArray(init["packageList"].AsArray().Single(p => (int)p["pid"] == 12).DeepClone());
			});
			using var game = new HostProcess.Live(data, server.Url, fast: false);
			game.Do("wait 3\nclick btnAgreed\nwait 1\ncall Login.LoginWithGuest");
			for (int i = 0; i < 40 && !game.Do("wait 1\nscreen").Contains("scene Lobby"); i++) { }
			// Ten days away: the welcome-back box (74, closed by its own button) is among them, with its five rewards.
			string box = null;
			for (int i = 0, idle = 0; i < 40 && idle < 3; i++)
			{
				string[] now = game.Do("wait 1\ncall POPUP_DEFINE.GetNowPopupState\ncall POPUP_DEFINE.IsEmpty").Trim().Split('\n');
				idle = now[^2].Trim() == "0" && now[^1].Trim() == "True" ? idle + 1 : 0;
				if (now[^2].Trim() == "74")
					box = game.Do("screen\ncall WelcomeBackOver7DaysRewardPopup.Close");
				else if (now[^2].Trim() != "0")
					game.Do("key Escape");
			}
			Assert.Equal(5, Regex.Matches(TitleJobsTests.Under(box ?? "", "FX_WelcomeBoxOpenA(Clone)") ?? "", "(?m)^imgIcon ").Count);

			string[][] ps = ServerPopups.Split(',').Select(p => p.Split(' ')).ToArray();
			foreach (string[] p in ps)
			{
				string name = p[1].Split('.')[0], open = game.Do($"call PopupManager.Showpopup {p[0]}\nwait 1\nscreen");
				string closed = game.Do((p[1].Contains('.') ? "call " + p[1] : "call PopupManager.ClosePopup " + p[0]) + "\nwait 1\nscreen");
				Assert.True(open.Contains("scene Lobby") && Shown(open, name), $"id {p[0]}: {name} did not open");
				Assert.False(Shown(closed, name), $"id {p[0]}: {name} did not close");
			}

			// The share reward: its coins are the player's once the server gives them.
			int Coins(string screen) => int.Parse(Regex.Match(screen, "textCoin \"(\\d+)\"").Groups[1].Value);
			int coins = Coins(game.Do("screen"));
			Assert.Equal(coins + 30, Coins(game.Do("call PopupManager.Showpopup 78\nwait 1\ncall ShareRewardPopup.OnClickClaimButton\nwait 4\nscreen")));

			// The event sale's free package: taken from the server and marked bought.
			string sale = game.Do("call PopupManager.Showpopup 83\nwait 1\ncall EventSalePopup.Buy 2\nwait 3\nscreen\ncall PopupManager.ClosePopup 83\nwait 1");
			Assert.Matches("(?m)^ *listCompleteMark\\[2\\]\\r?$", sale);
			Assert.Contains("[buy_labor_package,user_info,user_item] -> 200", server.Log);

			// The treasure level, started from its level popup as the lobby does.
			game.Do("call PopupManager.Showpopup 51\nwait 1\ncall TreasureBoxLevelInfoPopup.OnClickPlay");
			for (int i = 0; i < 40 && !game.Do("wait 1\nscreen").Contains("scene GamePlay"); i++) { }
			string life = game.Do("wait 2\ncall POPUP_DEFINE.Add 23\nwait 1\nscreen");
			Assert.True(Shown(life, "LifeFullPopup") && !Regex.IsMatch(life, "(?m)^Lobby\\r?$"), "id 23: LifeFullPopup did not open in game");
			Assert.False(Shown(game.Do("call PopupManager.ClosePopup 23\nwait 1\nscreen"), "LifeFullPopup"), "id 23: LifeFullPopup did not close");
			Assert.True(Shown(game.Do("call POPUP_DEFINE.Add 104\nwait 1\nscreen"), "LevelTreasureClearPopup"), "id 104: LevelTreasureClearPopup did not open");
			Assert.False(Shown(game.Do("call LevelTreasureClearPopup.Close\nwait 1\nscreen"), "LevelTreasureClearPopup"), "id 104: LevelTreasureClearPopup did not close");
			Assert.Contains("[game_tbox_start] -> 200", server.Log);

			// Back in the lobby, an event mission's Go plays the crown level, whose clear advances the mission.
			for (int i = 0; i < 40 && !game.Do("wait 1\nscreen").Contains("scene Lobby"); i++) { }
			game.Do("wait 2\nkey Escape\nwait 1\ncall PopupManager.Showpopup 98\nwait 1\ncall EventMissionSlot.OnClickGo\nwait 2\ncall LevelInfoPopup.OnClickPlay");
			for (int i = 0; i < 40 && !game.Do("wait 1\nscreen").Contains("scene GamePlay"); i++) { }
			game.Do("call GamePlay.ClearBtn 3\nwait 5");
			Assert.Contains("[set_event_mission_progress] -> 200", server.Log);
		}
	}
}
