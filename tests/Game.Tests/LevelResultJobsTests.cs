using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.ServerJobsTests;

namespace Game.Tests
{
	// What a level's start and result feed: the daily mission, the win-streak share, the piggy bank and
	// the one-try event, played from level 5 with the game-server stand-in at the wall clock's pace.
	public class LevelResultJobsTests
	{
		// Closes the popups that come up, one at a time, until none is open or queued: the piggy bank's with its close button
		// once its clip has played (a full bank's Buy tried first, and the store's refusal closed), the daily mission's gift
		// after it is opened; each popup's id with what the screen showed (the piggy's, then the popup open after its close).
		static List<(int id, string screen)> CloseAll(HostProcess.Live game)
		{
			var shown = new List<(int, string)>();
			for (int i = 0, idle = 0; i < 40 && idle < 4; i++)
			{
				var (popup, queued) = Popups(game);
				idle = popup == 0 && !queued ? idle + 1 : 0;
				if (popup == POPUP_DEFINE.POPUP__PIGGY_BANK)
				{
					string piggy = game.Do("wait 2\nscreen");
					if (Regex.IsMatch(piggy, "(?m)^ *goBtnBuy\\r?$"))
						piggy += game.Do("call PiggyBankPopup.OnClickBuyButton\nwait 3\nscreen\ncall IAPFailPopup.OnClose\nwait 1");
					shown.Add((popup, piggy + game.Do("call PiggyBankPopup.OnClickCloseButton\nwait 1\ncall POPUP_DEFINE.GetNowPopupState")));
				}
				else if (popup == 93)
				{
					shown.Add((popup, Until(game, "wait 1\nscreen", s => s.Contains("goBtnRewardOpen"), 10)));
					game.Do("call DailyMissionPopup.OnClickRewardOpen\nwait 3\ncall DailyMissionPopup.OnClickRewardContinue\nwait 1\ncall DailyMissionPopup.OnClickClose");
				}
				else if (popup != 0)
				{
					shown.Add((popup, game.Do("screen")));
					// The remove-ads offer after an interstitial shows in the level too, where Back pauses instead.
					game.Do(popup == 100 ? "call RemoveAdPopup.OnClickClose" : "key Escape");
				}
			}
			return shown;
		}

		// Starts the level from its level popup; the screen once its start slide (and the start boosters) have passed.
		static string Play(HostProcess.Live game, int level)
		{
			game.Do($"call Lobby.GameStart {level}\nwait 1\ncall LevelInfoPopup.OnClickPlay");
			Until(game, "wait 1\nscreen", s => s.Contains($"txtLevel \"Level {level}\""));
			return game.Do("wait 4\nscreen");
		}

		// Wins the level with the play level's clear button; the screen once the clear popup is closed.
		static string Win(HostProcess.Live game) => game.Do("call GamePlay.ClearBtn 3\nwait 5\n" + CloseClear);

		const string CloseClear = "call LevelClearPopup.Close\nwait 3\nscreen";

		static void ToLobby(HostProcess.Live game) => Until(game, "wait 1\nscreen", s => s.Contains("scene Lobby"));

		static bool Box(string screen, int level) => Regex.IsMatch(screen, $"txt \"{level}\"\\s+outline \"{level}\"\\s+FX_DailyMissionLobbyBox");

		static IEnumerable<string> Coins(string piggy) => Regex.Matches(piggy, "txtCollectedCoins \"([^\"]*)\"").Select(m => m.Groups[1].Value);

		static bool Sharing(string screen) => Regex.IsMatch(screen, "(?m)^ *SuccessSharePopup\\r?$");

		[Fact]
		public void LevelResultsStartTheDailyMissionOfferTheShareFillThePiggyBankAndMoveTheOneTryStep()
		{
			// A player at level 5. This run's catalogue: the daily mission from level 3 (its gap to the last level off: only 15
			// levels exist), a share after 2 wins in a row from level 1, the piggy bank from level 3, no crown league, and the
			// one-try event on, whose step 1 gives a Move+3 (iid 8).
			string device = Guid.NewGuid().ToString("N"), stateFile = ReturningPlayer(device, 5, p => p["piggy"]["saved"] = 560);
			string caUID = JsonNode.Parse(File.ReadAllText(stateFile))["players"].AsObject().Single().Key;
			using var server = new GameServerProcess(stateFile, c =>
			{
				JsonArray options = c["init"]["optionList"].AsArray();
				foreach (var (id, value) in new[] { ("stm_start_level", "3"), ("stm_max_gap", "0"), ("share_function_popup_level", "1"), ("hw_share_success", "2"),
					("piggy_start_level", "3"), ("champ_league_on", "N") })
				{
					options.Where(o => (string)o["option_id"] == id).ToList().ForEach(o => options.Remove(o));
					options.Add(new JsonObject { ["oid"] = 100, ["option_id"] = id, ["option_value"] = value });
				}
				c["init"]["oneClearInfo"]["oneClearReainTime"] = 86400;
				c["init"]["oneClearRewardInfo"] = JsonNode.Parse("""[{"step":1,"reward_ids":"8","reward_values":"1"},{"step":2,"reward_ids":"8,6","reward_values":"1,1"},{"step":3,"reward_ids":"8,6,7","reward_values":"1,1,1"}]""");
			});
			string data = HostProcess.NewDataFolder();
			File.WriteAllText(Path.Combine(data, "device_id"), device);
			using var game = new HostProcess.Live(data, server.Url, fast: false);
			game.Do(TitleJobsTests.Agree + "call Login.LoginWithGuest");
			ToLobby(game);
			CloseAll(game);
			JsonObject Player() => server.State["players"][caUID].AsObject();

			// Level 5 (25 moves, no one-try step yet) won: the piggy bank's 20 coins (560 saved before) are on the device at once, while the clear
			// popup shows (the bank syncs with the server only in the lobby); the server puts on the first hat. No share after
			// one win.
			Assert.Equal("25", Text(Play(game, 5), "moveText"));
			game.Do("call GamePlay.ClearBtn 3\nwait 5");
			Assert.Equal(580, (int)JsonNode.Parse((string)HostProcess.Prefs(data)["strings"]["piggyBank_Info"])["savedCoin"]);
			Assert.False(Sharing(game.Do(CloseClear)));
			ToLobby(game);
			var shown = CloseAll(game);
			Assert.Equal(1, (int)Player()["oneclear"]);
			// The lobby shows the one-try step-up, and the piggy bank's popup counts up from 560 to the new total as its clip
			// plays; its close button then closes it.
			Assert.Contains(shown, p => p.id == POPUP_DEFINE.POPUP__ONE_CLEAR_INFO);
			string piggy = shown.First(p => p.id == POPUP_DEFINE.POPUP__PIGGY_BANK).screen;
			Assert.Equal(new[] { "580/600" }, Coins(piggy));
			Assert.NotEqual("97", piggy.Trim().Split('\n')[^1].Trim());

			// Level 6 (20 moves) starts with step 1's Move+3 and is lost: the hats come off, and a lost level at the daily
			// mission's start level starts it: the server gives the next three levels, whose gift boxes land on the map.
			Assert.Equal("23", Text(Play(game, 6), "moveText"));
			game.Do("call GamePlay.CHEAT_ClickMove0\nwait 3\ncall ComtinuePopup.Close\nwait 6\ncall LevelFailPopup.Close");
			ToLobby(game);
			Assert.Equal(0, (int)Player()["oneclear"]);
			Assert.Contains("[set_welrolin_happiness_start] -> 200 [{\"id\":0,\"success\":true,\"happinessGids\":\"7,8,9\"}]", server.Log);
			Assert.Contains(CloseAll(game), p => p.id == 92);
			string lobby = game.Do("screen");
			Assert.True(Box(lobby, 7) && Box(lobby, 8) && Box(lobby, 9), lobby);

			// Level 6 again (no step, no booster) won: level 7's gift is due, opened and claimed; one win since the loss, no share.
			// Its 20 coins fill the piggy bank: the popup shows 600/600 with the full bubble and the Buy button, whose purchase the
			// store declines with the failed notice, and its close button closes it; the lobby's piggy shows the new total.
			Assert.Equal("20", Text(Play(game, 6), "moveText"));
			Assert.False(Sharing(Win(game)));
			ToLobby(game);
			shown = CloseAll(game);
			Assert.Contains(shown, p => p.id == 93);
			piggy = shown.First(p => p.id == POPUP_DEFINE.POPUP__PIGGY_BANK).screen;
			Assert.Equal(new[] { "600/600", "600/600" }, Coins(piggy));
			Assert.True(TitleJobsTests.Child(TitleJobsTests.Under(piggy, "PiggyBankPopup"), "goFullTalkBubble"), piggy);
			Assert.Contains("txtDesc \"The purchase did not go through. Nothing was charged.\"", piggy);
			Assert.NotEqual("97", piggy.Trim().Split('\n')[^1].Trim());
			Assert.Equal("600/600", Text(game.Do("screen"), "txtPiggyCoin"));
			Assert.Equal(new[] { 7 }, Player()["welrolin"]["rewarded"].AsArray().Select(g => (int)g));
			lobby = game.Do("screen");
			Assert.True(!Box(lobby, 7) && Box(lobby, 8) && Box(lobby, 9), lobby);

			// Level 7 (22 moves) starts with the hat the last clear gave; its win is the second in a row: the share is offered.
			Assert.Equal("25", Text(Play(game, 7), "moveText"));
			Assert.True(Sharing(Win(game)));
			Assert.Equal(2, (int)Player()["oneclear"]);
		}
	}
}
