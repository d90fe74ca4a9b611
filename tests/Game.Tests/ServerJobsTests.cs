using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Jobs that talk to the game server: the game-server stand-in on a free port and the
	// program at the wall clock's pace, as its replies come in real time.
	public class ServerJobsTests
	{
		const string Agree = "wait 3\nclick btnAgreed\nwait 1\n";

		// A finger tries every pair of neighbouring cells of the 5×6 board of level 1: a swap that matches is taken.
		static readonly string Sweep = string.Join("\n", from x in Enumerable.Range(0, 5) from y in Enumerable.Range(0, 6)
			from d in new[] { (0, 1), (1, -1), (1, 0), (1, 1) } where x + d.Item1 < 5 && y + d.Item2 >= 0 && y + d.Item2 < 6
			select $"call GameManager.SwapBlock {x} {y} {x + d.Item1} {y + d.Item2}");

		// Sends the commands again until what they print passes (at most tries times); returns the last print.
		internal static string Until(HostProcess.Live game, string commands, Func<string, bool> done, int tries = 40)
		{
			string output = "";
			for (int i = 0; i < tries && !done(output = game.Do(commands)); i++) { }
			return output;
		}

		// The popup on screen (0: none) and whether others wait in the queue, a second on.
		internal static (int, bool) Popups(HostProcess.Live game)
		{
			string[] lines = game.Do("wait 1\ncall POPUP_DEFINE.GetNowPopupState\ncall POPUP_DEFINE.IsEmpty").Trim().Split('\n');
			return (int.Parse(lines[^2]), lines[^1].Trim() == "False");
		}

		// An account this device played before, made by the server at auth: at that level with every level below it cleared
		// (3 stars) and the gacha tried, then changed as the test needs. Returns the server's state file.
		internal static string ReturningPlayer(string device, int level, Action<JsonObject> change = null)
		{
			string stateFile;
			using (var first = new GameServerProcess())
			{
				first.Post($"{{\"cmd\":\"auth\",\"id\":0,\"params\":{{\"ca_uid\":\"none\",\"device_id\":\"{device}\",\"app_version\":\"1.0.0\"}}}}");
				stateFile = first.StateFile;
			}
			JsonObject state = JsonNode.Parse(File.ReadAllText(stateFile)).AsObject();
			JsonObject player = state["players"].AsObject().Single().Value.AsObject();
			player["game_level"] = level;
			player["gacha"]["draws"] = 1;
			for (int gid = 1; gid < level; gid++)
				player["best"][gid.ToString()] = new JsonObject { ["score"] = 5000, ["star"] = 3 };
			change?.Invoke(player);
			File.WriteAllText(stateFile, state.ToJsonString());
			return stateFile;
		}

		internal static string Text(string screen, string name) => Regex.Match(screen, "\\b" + Regex.Escape(name) + " \"([^\"]*)\"").Groups[1].Value;

		// The device of a ReturningPlayer account (a new data folder holding its id), past the privacy popup and the guest button.
		internal static HostProcess.Live ReturningGuest(string device, GameServerProcess server)
		{
			string data = HostProcess.NewDataFolder();
			File.WriteAllText(Path.Combine(data, "device_id"), device);
			var game = new HostProcess.Live(data, server.Url, fast: false);
			game.Do(Agree + "call Login.LoginWithGuest");
			return game;
		}

		// A new guest, past the privacy popup and the guest button, in level 1 once its start slide has passed.
		internal static HostProcess.Live NewGuestInLevel1(string data, GameServerProcess server)
		{
			var game = new HostProcess.Live(data, server.Url, fast: false);
			game.Do(Agree + "call Login.LoginWithGuest");
			Assert.Contains("scene GamePlay", Until(game, "wait 1\nscreen", s => s.Contains("txtLevel \"Level 1\"")));
			game.Do("wait 3");
			return game;
		}

		[Fact]
		public void GuestLogInMakesAnAccountThatTheNextStartFindsAgain()
		{
			using var server = new GameServerProcess();
			string data = HostProcess.NewDataFolder();
			NewGuestInLevel1(data, server).Dispose();

			// One account for this device; the game keeps its id and the game init the server sent (500 coins;
			// the bundled first-run data has none).
			JsonObject state = server.State;
			string caUID = HostProcess.Prefs(data)["strings"]["CAUID"].ToString();
			Assert.Single(state["players"].AsObject());
			Assert.Equal(caUID, state["devices"][File.ReadAllText(Path.Combine(data, "device_id")).Trim()].ToString());
			string init = Encoding.UTF8.GetString(ZipUtil.DecompressBytesFromFile(Path.Combine(data, "gameinit.z")));
			Assert.Contains($"\"ca_uid\":\"{caUID}\"", init);
			Assert.Contains("\"coin\":500,", init);
			Assert.Matches("\\[auth\\] -> 200 .*\"ca_uid\":\"" + caUID, server.Log);
			Assert.Contains("[game_init] -> 200", server.Log);
			Assert.Contains("[game_start] -> 200", server.Log);

			// The next start shows no log-in buttons: the same account signs in again and level 1 goes on.
			using (var game = new HostProcess.Live(data, server.Url, fast: false))
				Assert.Contains("scene GamePlay", Until(game, "wait 1\nscreen", s => s.Contains("txtLevel \"Level 1\"")));
			state = server.State;
			Assert.Single(state["players"].AsObject());
			Assert.Equal(2, (int)state["players"][caUID]["connect_count"]);
			Assert.Equal(2, Regex.Matches(server.Log, "\\[auth\\] -> 200 .*\"ca_uid\":\"" + caUID).Count);
			Assert.Equal(caUID, HostProcess.Prefs(data)["strings"]["CAUID"].ToString());
		}

		[Fact]
		public void Level1StartAndResultReachTheServerAndTheMapMovesOn()
		{
			using var server = new GameServerProcess();
			using var game = NewGuestInLevel1(HostProcess.NewDataFolder(), server);
			// Swaps until the goal is met and the clear popup shows; its Next button leads back to the map.
			Until(game, Sweep + "\nwait 0.5\ncall LevelClearPopup.NextButton", s => s.Contains("no active GameManager"), 120);
			const string Open2 = "imgBall \\[levelballSpriteList\\[1\\]\\]\\s+txt \"2\"";
			string lobby = Until(game, "wait 1\nscreen", s => Regex.IsMatch(s, Open2));

			JsonObject player = server.State["players"].AsObject().Single().Value.AsObject();
			Assert.Equal(2, (int)player["game_level"]);
			Assert.Equal(1, (int)player["game_success_count"]);
			Assert.InRange((int)player["best"]["1"]["star"], 1, 3);
			Assert.Contains("[game_start] -> 200", server.Log);
			Assert.Contains("[game_result,quest_process] -> 200", server.Log);
			// The lobby sends the age agreed at the privacy popup (30 years: this month's date 30 years back) as the
			// birth year and month that the consent check reads back from get_gdpr ("year,month").
			Assert.Equal($"{DateTime.Now.Year - 30},{DateTime.Now.Month}", (string)player["coppa"]);
			// On the map level 1 wears its trophy, level 2 is open, level 3 still locked; coins as the server keeps them.
			Assert.Matches("imgBall \\[levelballSpriteList\\[[3-6]\\]\\]\\s+txt \"1\"", lobby);
			Assert.Matches(Open2, lobby);
			Assert.Matches("imgBall \\[levelballSpriteList\\[0\\]\\]\\s+txt \"3\"", lobby);
			Assert.Equal(player["coin"].ToString(), Text(lobby, "textCoin"));
		}

		[Fact]
		public void LobbyStartUpRequestsAreAnsweredAndItsPopupsRunThrough()
		{
			// An account this device played before, made by the server at auth: every level (1–45) cleared, gacha tried.
			string device = Guid.NewGuid().ToString("N"), stateFile = ReturningPlayer(device, 46, p => p["coin"] = 1234);

			using var server = new GameServerProcess(stateFile);
			using var game = ReturningGuest(device, server);
			Assert.Equal("1234", Text(Until(game, "wait 1\nscreen", s => s.Contains("scene Lobby")), "textCoin"));

			// Once every start-up reply is in, the start-up popups come one at a time; each is closed with Back (the
			// gacha popup, which Back leaves open, with its close button) until none is open or queued.
			var shown = new List<int>();
			for (int i = 0, idle = 0; i < 40 && idle < 3; i++)
			{
				var (popup, queued) = Popups(game);
				idle = popup == 0 && !queued && shown.Count > 0 ? idle + 1 : 0;
				if (popup != 0 && !shown.Contains(popup))
					shown.Add(popup);
				if (popup != 0)
					game.Do(popup == POPUP_DEFINE.POPUP__GACHA ? "call GachaPopup.Close" : "key Escape");
			}
			// The champion league's news, then its level offer: this player has cleared every level.
			Assert.Contains(POPUP_DEFINE.POPUP_CHAMPLEAGUE_INFO, shown);
			Assert.True(shown.IndexOf(POPUP_DEFINE.POPUP_CHAMPLEAGUE_INFO) < shown.IndexOf(POPUP_DEFINE.POPUP_LEVELINFO), string.Join(",", shown));
			Assert.Equal((0, false), Popups(game));
			foreach (string request in new[] { "get_costume_info", "get_gacha_info,get_spec_gacha", "league_check", "get_dormant_info", "champ_check", "get_piggy_info", "get_welrolin_happiness" })
				Assert.Matches("\\[" + request + "\\] -> 200 \\[\\{\"id\":0", server.Log);
		}

		[Fact]
		public void NewGuestPlaysLevel2AfterLevel1AsANormalLevel()
		{
			// Below the crown league's range: after level 1 the lobby offers level 2 (no crown popup, no join), on a map of
			// three stages, and level 2 starts as itself.
			using var server = new GameServerProcess();
			using var game = NewGuestInLevel1(HostProcess.NewDataFolder(), server);
			game.Do("call GamePlay.ClearBtn 3\nwait 5\ncall LevelClearPopup.NextButton");
			string lobby = Until(game, "wait 1\nscreen", s => s.Contains("scene Lobby") && s.Contains("txtLevel \"Level 2\""));
			Assert.Equal((POPUP_DEFINE.POPUP_LEVELINFO, false), Popups(game));
			Assert.False(TitleJobsTests.Shown(lobby, "CrownInfoPopup"));
			Assert.Matches("txt \"45\"[\\s\\S]*txtStage \"3\"", lobby);

			game.Do("call LevelInfoPopup.OnClickPlay");
			string level = Until(game, "wait 1\nscreen", s => s.Contains("scene GamePlay") && s.Contains("txtLevel \"Level 2\""));
			Assert.Contains("moveText \"20\"", level);
			Assert.Matches("goalCounts\\[0\\] \"10\"\\s+goalCounts\\[1\\] \"10\"", level);
			Assert.Equal(2, Regex.Matches(server.Log, "\\[game_start\\] -> 200").Count);
			Assert.DoesNotContain("champ_join", server.Log);
			Assert.DoesNotContain("champ_game_start", server.Log);
		}

		[Fact]
		public void PastTheLastLevelTheSeasonRewardArrivesAndACrownLevelIsPlayed()
		{
			// A player past the last level (45) who took part in last week's crown league (1 point).
			int coins = 0;
			string device = Guid.NewGuid().ToString("N"), stateFile = ReturningPlayer(device, 46, p =>
			{
				p["champ"] = new JsonObject { ["season"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / (7 * 86400) - 1, ["seq"] = 1, ["level"] = 1, ["point"] = 1, ["rewarded"] = 0 };
				coins = (int)p["coin"];
			});

			using var server = new GameServerProcess(stateFile);
			using var game = ReturningGuest(device, server);
			Until(game, "wait 1\nscreen", s => s.Contains("scene Lobby"));

			// The start-up popups: the season's reward (88: first of 300 coins and 2 UFOs), then this season's join (87).
			string reward = null;
			for (int i = 0, idle = 0; i < 40 && idle < 3; i++)
			{
				var (popup, queued) = Popups(game);
				idle = popup == 0 && !queued ? idle + 1 : 0;
				if (popup == POPUP_DEFINE.POPUP_CHAMPLEAGUE_REWARD)
					reward ??= game.Do("screen");
				if (popup != 0)
					game.Do("key Escape");
			}
			Assert.Matches("txtRank \"#1\"[\\s\\S]*txtCount \"x300\"[\\s\\S]*txtCount \"x2\"", TitleJobsTests.Under(reward ?? "", "CrownRewardPopup") ?? "");
			Assert.Equal((coins + 300).ToString(), Text(game.Do("screen"), "textCoin"));
			Assert.Contains("[champ_join] -> 200", server.Log);
			Assert.Matches("\\[get_champ_map\\] -> 200 .*\"gid\":1,", server.Log);

			// The champion stage's play button offers crown level 1; it loads, is cleared and reported.
			game.Do("call Stage.OnClickCrownPlayButton\nwait 2\ncall LevelInfoPopup.OnClickPlay");
			Assert.Contains("moveText \"20\"", Until(game, "wait 1\nscreen", s => s.Contains("scene GamePlay") && s.Contains("moveText")));
			game.Do("wait 3\ncall GamePlay.ClearBtn 3");
			Until(game, "wait 1", s => server.Log.Contains("[champ_game_result] -> 200"), 10);
			Assert.Contains("[champ_game_start] -> 200", server.Log);
			Assert.Equal(1, (int)server.State["players"].AsObject().Single().Value["champ"]["point"]);
			// Back on the map, the champion stage offers the next crown level.
			Until(game, "wait 1\ncall LevelClearPopup.NextButton\nwait 1\nscreen", s => s.Contains("scene Lobby") && s.Contains("txtChampPlayButton \"Level 2\""));
			Assert.Contains("txtChampPlayButton \"Level 2\"", game.Do("screen"));
		}

		[Fact]
		public void BoosterUsedOfflineMidLevelIsSyncedBackOnline()
		{
			using var server = new GameServerProcess();
			string data = HostProcess.NewDataFolder();
			using (var game = NewGuestInLevel1(data, server))
			{
				string caUID = server.State["players"].AsObject().Single().Key;
				// Offline: the punch gun breaks a block; the game counts it down and keeps the use for later.
				Until(game, "offline\nwait 1\ncall UIManager.UseItem 2\nwait 0.5\ncall GameManager.TouchBlock 2 2", s => Regex.IsMatch(s, "(?m)^True\r?$"), 20);
				Assert.Equal("2", Text(Until(game, "wait 1\nscreen", o => Text(o, "Item1Text") == "2", 10), "Item1Text"));
				Assert.Equal(3, (int)server.State["players"][caUID]["items"]["2"]);
				Assert.DoesNotContain("item_use", server.Log);

				// Back online: the connection check passes and the kept use is synced.
				Until(game, "online\nwait 1", s => server.Log.Contains("[game_offline_sync] -> 200 [{\"id\":0,\"success\":true"), 20);
				Assert.Contains("GET /blank.html -> 200", server.Log);
				Assert.Equal(2, (int)server.State["players"][caUID]["items"]["2"]);
			}
			Assert.Equal("none", HostProcess.Prefs(data)["strings"]["offlineData"].ToString());
		}

		[Fact]
		public void TheServersNewerVersionForcesOrOffersTheUpdate()
		{
			// The version check tells of version 2 (this build is 1): the returning player's title shows the update prompt.
			foreach (int force in new[] { 1, 0 })
			{
				using var server = new GameServerProcess(catalogue: c => c["version"] = new JsonObject
					{ ["version"] = 2, ["force"] = force, ["title"] = "Update", ["message"] = "Version 2 is out", ["link"] = "market://details" });
				using var game = new HostProcess.Live(LobbyJobsTests.Returning(), server.Url, fast: false);
				string title = Until(game, "wait 1\nscreen", s => TitleJobsTests.Shown(s, "ForceUpdatePopup"), 20);
				string popup = TitleJobsTests.Under(title, "ForceUpdatePopup");
				Assert.True(TitleJobsTests.Child(popup, "desText \"Version 2 is out\"") && TitleJobsTests.Child(popup, "txtButton \"Update\""));
				Assert.Equal(force == 0, TitleJobsTests.Child(popup, "CloseObject"));
				if (force == 1)
				{
					// Forced: no close, Back leaves it open, and the player stays on the title past the 20 s wait.
					title = game.Do("key Escape\nwait 25\nscreen");
					Assert.True(title.Contains("scene Title") && !title.Contains("scene Lobby"));
					Assert.True(TitleJobsTests.Shown(title, "ForceUpdatePopup"));
				}
				else
				{
					// Optional: closed, the player goes on (this server makes the device a new account: level 1) and is not
					// offered the update again.
					game.Do("wait 1\ncall ForceUpdatePopup.Close");
					Assert.Contains("scene GamePlay", Until(game, "wait 1\nscreen", s => s.Contains("txtLevel \"Level 1\""), 40));
					Assert.False(TitleJobsTests.Shown(game.Do("wait 3\nscreen"), "ForceUpdatePopup"));
				}
			}
		}

		[Fact]
		public void WhereTheServerSkipsThePrivacyPopupTheAgeWheelAndTheGDPRConsentAsk()
		{
			// The server skips the privacy popup (tilting 0), asks the age at log-in, and places this machine in the
			// country given: Germany asks GDPR consent of an adult; in the US a child of 8 is not asked it.
			foreach (string country in new[] { "DE", "US" })
			{
				using var server = new GameServerProcess(catalogue: c =>
				{
					c["tiltingPP"] = "0";
					c["countries"] = new JsonObject { ["127.0.0.1"] = country };
					c["gdpr"]["coppa_policy"] = 1;
				});
				string data = HostProcess.NewDataFolder();
				int years = country == "DE" ? 1 : 47;   // up from the wheel's "----": 1972 or 2018
				string[] s = HostProcess.Screens(HostProcess.Run(data, "wait 4\nscreen\nclick btnMonthUp\nclick btnMonthUp\nclick btnDateUp\n"
					+ string.Concat(Enumerable.Repeat("click btnYearUp\n", years)) + "call CoppaPopup2.OnClickOK\nwait 2\nscreen\n"
					+ "click _btnOK_On\nclick _btnAccpet\nclick _btnOK_On\nwait 2\nscreen", server.Url, fast: false));
				Assert.True(TitleJobsTests.Shown(s[0], "CoppaPopup2") && !s[0].Contains("prefabPrivacyPopup(Clone)"));
				Assert.False(TitleJobsTests.Shown(s[1], "CoppaPopup2"));
				Assert.Equal(country == "DE" ? 1972 : 2018, TitleJobsTests.Int(data, "COPPA_YEAR"));
				Assert.Equal(2, TitleJobsTests.Int(data, "COPPA_MONTH"));
				Assert.Equal(country == "DE", TitleJobsTests.Shown(s[1], "GDPR_Popup"));
				Assert.False(TitleJobsTests.Shown(s[2], "GDPR_Popup"));
				Assert.True(TitleJobsTests.Child(TitleJobsTests.Under(s[2], "Login"), "GuestButton"));
				Assert.Equal(country == "DE", TitleJobsTests.Child(TitleJobsTests.Under(s[2], "Login"), "LoginButton"));
				Assert.Equal(country == "DE" ? 1 : 0, (int?)HostProcess.Prefs(data)["ints"]["PPAgree"] ?? 0);
			}
		}

		[Fact]
		public void TheLevelTutorialAsksItsMovesAndTheObstacleButtonOpensItsTutorial()
		{
			// A player past level 11 who has tried the gacha: the quests, a treasure level and level 2 are open to him.
			string device = Guid.NewGuid().ToString("N"), stateFile = ReturningPlayer(device, 12);
			using var server = new GameServerProcess(stateFile);
			using var game = ReturningGuest(device, server);
			// The lobby's start-up popups, closed one by one until the level popup, the last, has been closed.
			void CloseStartUpPopups()
			{
				Until(game, "wait 1\nscreen", s => s.Contains("scene Lobby"));
				for (int i = 0, idle = 0, level = 0; i < 40 && idle < 2; i++)
				{
					var (popup, queued) = Popups(game);
					level |= popup == POPUP_DEFINE.POPUP_LEVELINFO ? 1 : 0;
					idle = level == 1 && popup == 0 && !queued ? idle + 1 : 0;
					if (popup != 0)
						game.Do(popup == POPUP_DEFINE.POPUP__GACHA ? "call GachaPopup.Close" : "key Escape");
				}
			}
			CloseStartUpPopups();

			// The quest popup shows each quest's text.
			string quests = game.Do("call PopupManager.Showpopup 36\nwait 1\nscreen\ncall PopupManager.ClosePopup 36\nwait 1");
			Assert.Equal(new[] { "Clear 30 levels", "Pop 30 red blocks", "Play 3 levels" }, new[] { 0, 1, 2 }.Select(i => Text(quests, $"txtDesc[{i}]")));

			// The first treasure map has colour paper: its tutorial opens by itself once; closed, the obstacle button
			// stays and opens it again.
			game.Do("call PopupManager.Showpopup 51\nwait 1\ncall TreasureBoxLevelInfoPopup.OnClickPlay");
			string paper = Until(game, "wait 1\nscreen", s => TitleJobsTests.Shown(s, "TutorialPlayPopup"));
			Assert.True(TitleJobsTests.Child(TitleJobsTests.Under(paper, "TutorialPlayPopup"), "tutoPages[4]"));
			Assert.False(TitleJobsTests.Child(TitleJobsTests.Under(paper, "GamePlay"), "ObstacleTutorialButtonObject"));
			string button = game.Do("call TutorialPlayPopup.Close\nwait 1\nscreen");
			Assert.False(TitleJobsTests.Shown(button, "TutorialPlayPopup"));
			Assert.True(TitleJobsTests.Child(TitleJobsTests.Under(button, "GamePlay"), "ObstacleTutorialButtonObject"));
			Assert.True(TitleJobsTests.Shown(game.Do("call UIManager.ClickObstacleTutorialButton\nwait 1\nscreen"), "TutorialPlayPopup"));
			game.Do("call TutorialPlayPopup.Close\nwait 1\ncall GamePlay.ClearBtn 3\nwait 5\ncall LevelTreasureClearPopup.Close");
			CloseStartUpPopups();

			// Level 2's tutorial: Bunny's word (Next), Teddy asks for one swap, then Bunny's last word; only that swap is taken.
			game.Do("call Lobby.GameStart 2\nwait 1\ncall LevelInfoPopup.OnClickPlay");
			string step = Until(game, "wait 1\nscreen", s => TitleJobsTests.Shown(s, "TutorialManager"));
			Assert.Equal("Level 2", Text(step, "txtLevel"));
			Assert.Equal(("Bunny", "Line up three or more blocks of one colour to pop them!"), (Text(step, "characterName"), Text(step, "desText")));
			Assert.StartsWith("False", game.Do("call GameManager.SwapBlock 0 3 1 3").Trim());
			step = game.Do("call TutorialManager.CLoseNextStep\nwait 1\nscreen");
			Assert.Equal(("Teddy", "Swipe the glowing blue block into the line to make three blues."), (Text(step, "characterName"), Text(step, "desText")));
			Assert.StartsWith("False", game.Do("call GameManager.SwapBlock 2 1 3 1").Trim());
			Assert.StartsWith("True", game.Do("call GameManager.SwapBlock 1 3 0 3").Trim());
			step = Until(game, "wait 1\nscreen", s => Text(s, "desText").StartsWith("Pop the blocks"), 10);
			Assert.Equal(("Bunny", "19"), (Text(step, "characterName"), Text(step, "moveText")));
			step = game.Do("call TutorialManager.CLoseNextStep\nwait 1\nscreen");
			Assert.False(TitleJobsTests.Shown(step, "TutorialManager"));
			Assert.Contains("True", Until(game, Sweep, s => s.Contains("True"), 3));
		}

		// In the lobby, closes what opens (Back) until no popup shows or waits; returns what was printed meanwhile.
		internal static string IdleLobby(HostProcess.Live game)
		{
			var output = new StringBuilder();
			for (int i = 0, idle = 0; i < 40 && idle < 3; i++)
			{
				string[] now = game.Do("wait 1\nscreen\ncall POPUP_DEFINE.GetNowPopupState\ncall POPUP_DEFINE.IsEmpty").Trim().Split('\n');
				output.AppendLine(string.Join("\n", now));
				bool lobby = now.Any(l => l.StartsWith("scene Lobby")), free = now[^2].Trim() == "0" && now[^1].Trim() == "True";
				idle = lobby && free ? idle + 1 : 0;
				if (lobby && now[^2].Trim() != "0")
					game.Do("key Escape");
			}
			return output.ToString();
		}

		// Level 1 started again: the commands, then until the server has one more game_start and the new level's scene shows
		// no loading popup; what was printed meanwhile.
		static string Start(HostProcess.Live game, GameServerProcess server, string commands)
		{
			int Starts() => Regex.Matches(server.Log, Regex.Escape("[game_start] -> 200")).Count;
			int before = Starts();
			var output = new StringBuilder(game.Do(commands));
			for (int i = 0; i < 40; i++)
			{
				string s = game.Do("wait 1\nscreen");
				output.Append(s);
				if (Starts() > before && s.StartsWith("scene GamePlay") && !TitleJobsTests.Shown(s, "InGameLoadingPopup"))
					break;
			}
			return output + game.Do("wait 3");
		}

		// Plays the lobby's first level again from its ball.
		static string PlayFromTheMap(HostProcess.Live game, GameServerProcess server) => Start(game, server, "call LevelBall.OnClick\nwait 1\ncall LevelInfoPopup.OnClickPlay");

		// A level lost: out of moves, the continue offer declined, then Retry and Play from the level popup.
		static string LoseAndRetry(HostProcess.Live game, GameServerProcess server) => Start(game, server, "call GamePlay.CHEAT_ClickMove0\nwait 3\n"
			+ "call ComtinuePopup.Close\nwait 6\ncall LevelFailPopup.RetryButton\nwait 3\ncall LevelInfoPopup.OnClickPlay");

		[Fact] // On the stand-in's own data (this machine in KR, no consent steps); the promotion's icon as a file
		public void LobbyOffersAndInterstitialsAfterTheSecondWinTheSecondLossAndAQuit()
		{
			string data = HostProcess.NewDataFolder(), icon = Path.Combine(data, "icon.png");
			File.WriteAllBytes(icon, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4z8DwHwAFAAH/iZk9HQAAAABJRU5ErkJggg=="));
			using var server = new GameServerProcess(catalogue: c => c["init"]["optionList"].AsArray().Add(
				new JsonObject { ["oid"] = 100, ["option_id"] = "crosspromotion_icon_small", ["option_value"] = new Uri(icon).AbsoluteUri }));
			using var game = NewGuestInLevel1(data, server);
			string first = game.Do("call GamePlay.ClearBtn 3\nwait 5\ncall LevelClearPopup.Close") + IdleLobby(game);

			// The starter pack shows its hour of free lives and its discount.
			string starter = game.Do("call PopupManager.Showpopup 39\nwait 1\nscreen\ncall PopupManager.ClosePopup 39\nwait 1");
			Assert.Equal("1 Hour", Text(starter, "freeLifeText"));
			Assert.Equal("70% OFF", Text(starter, "saleRateText"));

			// The cross promotion: its button shows its icon; the store tap opens the promoted app's address and the popup closes.
			Assert.True(TitleJobsTests.Child(TitleJobsTests.Under(game.Do("screen"), "Lobby"), "CrossButtonObj"));
			Assert.True(TitleJobsTests.Shown(game.Do("call Lobby.ClickCrossPromotion\nwait 1\nscreen"), "CrossPromotionPopup"));
			string store = game.Do("call CrossPromotionPopup.ClickAppStore\nwait 1\nscreen");
			Assert.Contains("OpenURL: market://details?id=com.example.promoted", store);
			Assert.False(TitleJobsTests.Shown(store, "CrossPromotionPopup"));

			// The remove-ads offer after the lobby's video (the starter pack and coin pack 1); the store declines its purchase.
			string offer = game.Do("call Lobby.ClickTestVideo\nwait 2\nscreen");
			Assert.True(TitleJobsTests.Shown(offer, "RemoveAdPopup"));
			Assert.Equal("300", Text(offer, "txtStarterCoin"));
			string declined = game.Do("call RemoveAdPopup.OnClickBuyPackage\nwait 2\nscreen");
			Assert.True(TitleJobsTests.Shown(declined, "IAPFailPopup"));
			Assert.Contains("purchase tp_starter_pack: declined", declined);
			IdleLobby(game);

			// Interstitials: none after the first win; one after the second win, the second loss and a quit.
			Assert.DoesNotContain("ShowInterstitialAd", first);
			string win = PlayFromTheMap(game, server) + game.Do("call GamePlay.ClearBtn 3\nwait 5\ncall LevelClearPopup.Close") + IdleLobby(game);
			Assert.Contains("[MoPub stand-in] ShowInterstitialAd", win);
			string loss = PlayFromTheMap(game, server) + LoseAndRetry(game, server);
			Assert.DoesNotContain("ShowInterstitialAd", loss);
			loss = LoseAndRetry(game, server);
			Assert.Contains("[MoPub stand-in] ShowInterstitialAd", loss);
			string quit = game.Do("call UIManager.PauseButton\nwait 1\ncall InGameOptionPopup.GameQuit") + IdleLobby(game);
			Assert.Contains("[MoPub stand-in] ShowInterstitialAd", quit);
			foreach (string shown in new[] { "game_continue_success_view_ad", "game_continue_fail_view_ad", "game_quit_view_ad" })
				Assert.Single(Regex.Matches(server.Log, Regex.Escape("[" + shown + "] -> 200")));
		}
	}
}
