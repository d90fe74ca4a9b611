using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.ServerJobsTests;
using static Game.Tests.TitleJobsTests;

namespace Game.Tests
{
	// Out of moves past level 10 with the game-server stand-in (P9, S2): the in-game starter pack and the quest continue.
	public class OutOfMovesJobsTests
	{
		[Fact]
		public void P9_S2_OutOfMovesOffersTheStarterPackThenTheCoinShopAndGivingUpTheQuestContinue()
		{
			// A level-16 player with 50 coins (too few for +5 moves), the one-try event on at step 2; crown league and gacha off.
			string device = Guid.NewGuid().ToString("N"), stateFile = ReturningPlayer(device, 16, p => p["coin"] = 50);

			using var server = new GameServerProcess(stateFile, c =>
			{
				foreach (JsonNode option in c["init"]["optionList"].AsArray())
				{
					if ((string)option["option_id"] == "champ_league_on")
						option["option_value"] = "N";
					if ((string)option["option_id"] == "gacha_start_level")
						option["option_value"] = "99";
				}
				c["init"]["oneClearInfo"] = new JsonObject { ["oneClearStep"] = 2, ["oneClearReainTime"] = 86400 };
				c["init"]["oneClearRewardInfo"] = JsonNode.Parse("[{\"step\":1,\"reward_ids\":\"2\",\"reward_values\":\"1\"},{\"step\":2,\"reward_ids\":\"2,3\",\"reward_values\":\"1,1\"}]");
			});
			string data = HostProcess.NewDataFolder();
			File.WriteAllText(Path.Combine(data, "device_id"), device);
			using var game = new HostProcess.Live(data, server.Url, fast: false);
			game.Do("wait 3\nclick btnAgreed\nwait 1\ncall Login.LoginWithGuest");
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
