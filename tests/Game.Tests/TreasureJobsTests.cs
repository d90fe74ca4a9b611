using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.ServerJobsTests;
using static Game.Tests.TitleJobsTests;

namespace Game.Tests
{
	// The treasure map with the game-server stand-in, at the wall clock's pace.
	public class TreasureJobsTests
	{
		[Fact]
		public void TreasureLevelsAdvanceOnTheMapAndTheLastOnesChestPays()
		{
			// An account this device played before: at level 11 (levels 1–10 cleared, gacha tried), the treasure map open to it.
			string device = Guid.NewGuid().ToString("N"), stateFile = ReturningPlayer(device, 11);

			using var server = new GameServerProcess(stateFile);
			using var game = ReturningGuest(device, server);
			IdleLobby(game);

			// The map's stage opens its level popup; each clear moves the map on to the next level.
			game.Do("call Lobby.CilckTreasureBoxButton\nwait 2");
			string caUID = server.State["players"].AsObject().Single().Key;
			for (int level = 1; level <= 5; level++)
			{
				string info = Until(game, "call TreasureboxManager.OnClickStage\nwait 1\nscreen", s => Shown(s, "TreasureBoxLevelInfoPopup"), 10);
				Assert.Equal($"Level {level}", Text(Under(info, "TreasureBoxLevelInfoPopup"), "txtLevel"));
				game.Do("call TreasureBoxLevelInfoPopup.OnClickPlay");
				Until(game, "wait 1\nscreen", s => s.Contains("scene GamePlay") && s.Contains("moveText"));
				game.Do("wait 2");
				if (level == 2)
				{
					// Out of moves past the first treasure level, giving up the normal continue leads to the treasure one; five moves are bought there.
					string screen = Until(game, "call GamePlay.CHEAT_ClickMove0\nwait 2\ncall ComtinuePopup.Close\nwait 2\nscreen", s => Shown(s, "TreasureContinuePopup"), 3);
					Assert.True(Shown(screen, "TreasureContinuePopup"));
					Assert.Equal("5", Text(game.Do("call TreasureContinuePopup.BuyContinueButton\nwait 3\nscreen"), "moveText"));
				}
				string clear = game.Do("call GamePlay.ClearBtn 3\nwait 3\nscreen\ncall LevelTreasureClearPopup.Close\nwait 2\nscreen");
				Assert.Equal($"Level {level}", Text(Under(clear, "LevelTreasureClearPopup"), "levelText"));
				if (level == 5)
				{
					// The last level's chest shows what the server gave and pays it.
					string chest = Under(HostProcess.Screens(clear)[1], "TreasureRewardPopup");
					Assert.True(Child(chest, "Switch"));
					Assert.Contains("txtCount \"x30\"", chest);
					game.Do("call TreasureRewardPopup.Close");
				}
				// The second win's interstitial is followed by the day's remove-ads offer, closed here.
				if (Shown(Until(game, "wait 1\nscreen", s => s.Contains("scene Lobby") && s.Contains("tBoxUIObject") || Shown(s, "RemoveAdPopup")), "RemoveAdPopup"))
					Until(game, "call RemoveAdPopup.OnClickClose\nwait 1\nscreen", s => s.Contains("scene Lobby") && s.Contains("tBoxUIObject"));
				Assert.Equal(level + 1, (int)server.State["players"][caUID]["game_level_tbox"]);
			}

			// The coins (500, less the 5 moves, plus the chest's 30) and the chest's item, on screen and on the server;
			// the map is done, and Back leaves it for the lobby's main map.
			JsonObject player = server.State["players"][caUID].AsObject();
			Assert.Equal(2, (int)player["items"]["6"]);
			string lobby = game.Do("wait 2\nscreen");
			Assert.Equal(player["coin"].ToString(), Text(lobby, "textCoin"));
			Assert.Equal(500 - 90 + 30, (int)player["coin"]);
			Assert.False(Shown(game.Do("call TreasureboxManager.OnClickStage\nwait 1\nscreen"), "TreasureBoxLevelInfoPopup"));
			lobby = game.Do("key Escape\nwait 2\nscreen");
			Assert.Contains("scene Lobby", lobby);
			Assert.True(Child(Under(lobby, "Lobby"), "MainStageObject") && !Child(Under(lobby, "Lobby"), "TreasureMapObject"));
		}
	}
}
