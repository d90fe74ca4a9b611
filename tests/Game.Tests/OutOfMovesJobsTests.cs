using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.ServerJobsTests;
using static Game.Tests.TitleJobsTests;

namespace Game.Tests
{
	// Levels past 10 with the game-server stand-in: the start-booster offer; out of moves, the in-game starter pack
	// and the quest continue.
	public class OutOfMovesJobsTests
	{
		// The crown league and the gacha off.
		static void LeagueAndGachaOff(JsonObject c)
		{
			foreach (JsonNode option in c["init"]["optionList"].AsArray())
			{
				if ((string)option["option_id"] == "champ_league_on")
					option["option_value"] = "N";
				if ((string)option["option_id"] == "gacha_start_level")
					option["option_value"] = "99";
			}
		}

		// The level popup's play, until the start slide shows the start-booster offer.
		static void PlayToTheOffer(HostProcess.Live game) =>
			Assert.Matches("(?m)^ *InGameStartBooster\\r?$", Until(game, "wait 1\nscreen", s => Regex.IsMatch(s, "(?m)^ *InGameStartBooster\\r?$"), 15));

		[Fact]
		public void TheStartBoosterOfferClosesOnASkipOrABuyAndTheLevelPlaysWithTheBoughtBooster()
		{
			// A level-15 player who signed up 200 days ago and never paid, with 500 coins: the offer's player.
			string device = Guid.NewGuid().ToString("N"), stateFile = ReturningPlayer(device, 15, p => p["reg"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 200 * 86400);
			using var server = new GameServerProcess(stateFile, LeagueAndGachaOff);
			using var game = ReturningGuest(device, server);
			IdleLobby(game);

			// Skipped: the offer closes, a matching swap is taken and the pause opens the options.
			game.Do("call Lobby.GameStart 15\nwait 1\ncall LevelInfoPopup.OnClickPlay");
			PlayToTheOffer(game);
			string screen = game.Do("call InGameStartBoosterAD.OnClickSkip\nwait 3\nscreen");
			Assert.DoesNotMatch("(?m)^ *InGameStartBooster\\r?$", screen);
			Assert.Equal("25", Text(screen, "moveText"));
			Assert.Contains("True", game.Do(BoardJobsTests.FindSwap(BoardJobsTests.Board(screen), c => true)));
			Assert.True(Shown(Until(game, "wait 2\ncall UIManager.PauseButton\nwait 2\nscreen", s => Shown(s, "InGameOptionPopup"), 5), "InGameOptionPopup"));

			// Restarted from the pause and bought with coins: the server spends 30 once, and the booster drawn (Move+3, Move+1,
			// or a boomerang, rocket or TNT block) is on the board.
			game.Do("call InGameOptionPopup.ReStart");
			Until(game, "wait 1\ncall POPUP_DEFINE.GetNowPopupState", s => s.Trim() == "1", 10);
			game.Do("call LevelInfoPopup.OnClickPlay");
			PlayToTheOffer(game);
			screen = game.Do("call InGameStartBoosterAD.OnClickCoin\nwait 4\nscreen");
			Assert.True(Text(screen, "moveText") is "28" or "26" || Regex.IsMatch(screen, "Block \\d,\\d \\w+ (HeartBlock|Stripe\\d|Triangle)"), screen);
			Assert.Equal(470, (int)server.State["players"].AsObject().Single().Value["coin"]);
		}

		[Fact]
		public void OutOfMovesOffersTheStarterPackThenTheCoinShopAndGivingUpTheQuestContinue()
		{
			// A level-16 player with 50 coins (too few for +5 moves), the one-try event on at step 2; crown league and gacha off.
			string device = Guid.NewGuid().ToString("N"), stateFile = ReturningPlayer(device, 16, p => p["coin"] = 50);

			using var server = new GameServerProcess(stateFile, c =>
			{
				LeagueAndGachaOff(c);
				c["init"]["oneClearInfo"] = new JsonObject { ["oneClearStep"] = 2, ["oneClearReainTime"] = 86400 };
				c["init"]["oneClearRewardInfo"] = JsonNode.Parse("[{\"step\":1,\"reward_ids\":\"2\",\"reward_values\":\"1\"},{\"step\":2,\"reward_ids\":\"2,3\",\"reward_values\":\"1,1\"}]");
			});
			using var game = ReturningGuest(device, server);
			IdleLobby(game);
			game.Do("call Lobby.GameStart 10\nwait 2\ncall LevelInfoPopup.OnClickPlay");
			Until(game, "wait 1\nscreen", s => s.Contains("scene GamePlay") && s.Contains("txtLevel \"Level 10\""));
			Assert.True(Shown(Until(game, "wait 2\ncall GamePlay.CHEAT_ClickMove0\nwait 2\nscreen", s => Shown(s, "ComtinuePopup"), 5), "ComtinuePopup"));

			// +5 moves with too few coins: the in-game starter pack, whose purchase the store declines; then the coin shop.
			Assert.True(Shown(game.Do("call ComtinuePopup.ContinueButton\nwait 3\nscreen"), "InGameStarterPackPopup"));
			game.Do("call InGameStarterPackPopup.BuyButton");
			string declined = Until(game, "wait 1\nscreen", s => Shown(s, "IAPFailPopup"), 10);
			Assert.Equal("The purchase did not go through. Nothing was charged.", Text(Under(declined, "IAPFailPopup"), "txtDesc"));
			game.Do("call IAPFailPopup.OnClose\nwait 2\ncall InGameStarterPackPopup.Close\nwait 3");
			Assert.True(Shown(game.Do("screen"), "PackageCoinShop"));

			// Back to the continue popup; giving up there opens the quest continue, and giving that up sends the fail.
			Assert.True(Shown(game.Do("call PackageCoinShop.Close\nwait 3\nscreen"), "ComtinuePopup"));
			Assert.True(Shown(game.Do("call ComtinuePopup.Close\nwait 3\nscreen"), "QuestContinuePopup"));
			game.Do("call QuestContinuePopup.Close");
			Until(game, "wait 1", s => server.Log.Contains("[game_result"), 10);
			JsonObject player = server.State["players"].AsObject().Single().Value.AsObject();
			Assert.Equal(1, (int)player["game_again_fail_count"]);
			Assert.Equal(50, (int)player["coin"]);
		}
	}
}
