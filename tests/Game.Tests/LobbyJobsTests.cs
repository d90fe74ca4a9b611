using System;
using System.IO;
using System.Linq;
using Xunit;
using static Game.Tests.TitleJobsTests;

namespace Game.Tests
{
	// Lobby and map with no game server, for a returning player who has cleared level 1: the lobby opens on the
	// saved data after the title's 20 s wait for the server, with the level-info popup of level 2 on top.
	public class LobbyJobsTests
	{
		static readonly Lazy<string> returning = new Lazy<string>(() =>
		{
			// A new guest signs in with the game-server stand-in (its account id marks the device as a returning player's),
			// clears level 1 (the developer panel's clear), goes back to the lobby and quits. Later starts have no server.
			string data = HostProcess.NewDataFolder();
			using var server = new GameServerProcess();
			using (var game = new HostProcess.Live(data, server.Url, fast: false))
			{
				game.Do(Agree + "call Login.LoginWithGuest");
				for (int i = 0; i < 60 && !game.Do("wait 1\nscreen").Contains("txtLevel \"Level 1\""); i++) { }
				game.Do("wait 3\ncall GamePlay.ClearBtn 3\nwait 5\ncall LevelClearPopup.Close");
				for (int i = 0; i < 60 && !game.Do("wait 1\nscreen").Contains("scene Lobby"); i++) { }
				game.Do("wait 3");
			}
			Assert.Equal(2, (int)server.State["players"][HostProcess.Prefs(data)["strings"]["CAUID"].ToString()]["game_level"]);
			return data;
		});

		/// <summary>A fresh copy of the returning player's data folder.</summary>
		internal static string Returning()
		{
			string data = HostProcess.NewDataFolder();
			foreach (string file in Directory.GetFiles(returning.Value))
				File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
			return data;
		}

		// The lobby with its start-up level popup closed, then the commands.
		static string[] InLobby(string commands, string data = null) =>
			HostProcess.Screens(HostProcess.Run(data ?? Returning(), "wait 25\nkey Escape\nwait 1\n" + commands));

		[Fact] // The coins are the 500 the server's account gave (saved with its game init)
		public void LobbyShowsLivesCoinsAndTheMap()
		{
			string lobby = InLobby("screen").Single();
			Assert.True(Child(Under(lobby, "Lobby"), "textLifeCount \"5\"") && Child(Under(lobby, "Lobby"), "textCoin \"500\""));
			string map = Under(lobby, "StageManager");
			Assert.All(Enumerable.Range(1, 15), level => Assert.Contains($"txt \"{level}\"", map));
			Assert.True(Child(map, "myPicture"));
		}

		[Fact] // One popup at a time, the last queued on top; Back closes the top one; with none open Back asks to quit
		public void PopupsOpenOneAtATimeAndBackClosesTheTopOne()
		{
			string[] s = HostProcess.Screens(HostProcess.Run(Returning(), "wait 25\ncall POPUP_DEFINE.Add 7\nwait 1\nscreen\nkey Escape\nwait 1\nscreen\n"
				+ "key Escape\nwait 1\nscreen\nkey Escape\nwait 1\nscreen"));
			Assert.True(Shown(s[0], "LevelInfoPopup") && !Shown(s[0], "LifeShopPopup"));
			Assert.True(Shown(s[1], "LifeShopPopup") && !Shown(s[1], "LevelInfoPopup"));
			Assert.False(Shown(s[2], "LifeShopPopup") || Shown(s[2], "QuitPopup"));
			Assert.True(Shown(s[3], "QuitPopup"));
		}

		[Fact] // Away from home the mini map offers the way back; the home jump takes it away
		public void MapJumpsToAStageAndHome()
		{
			string[] s = InLobby("call StageManager.JumpToStage 2 false\ncall Lobby.OnMapShowButtonClick\nwait 1\nscreen\ncall MiniMap.OnCloseButtonClick\nwait 1\n"
				+ "call StageManager.JumpToHome\ncall Lobby.OnMapShowButtonClick\nwait 1\nscreen");
			Assert.True(Child(Under(s[0], "map"), "goHomeButton"));
			Assert.False(Child(Under(s[1], "map"), "goHomeButton"));
		}

		[Fact]
		public void MiniMapOpensAndJumpsToAStage()
		{
			string[] s = InLobby("call Lobby.OnMapShowButtonClick\nwait 1\nscreen\ncall MiniMapSlot.OnMoveToClick\nwait 1\nscreen");
			string map = Under(s[0], "map");
			Assert.True(Child(map, "switch") && Child(map, "blocker"));
			Assert.Contains("txtStage \"1\"", map);
			Assert.Contains("txtGold \"1/15\"", map);
			Assert.False(Child(Under(s[1], "map"), "switch"));
		}

		[Fact]
		public void TappingALevelOpensItsInfo()
		{
			string info = Under(InLobby("call Lobby.GameStart 2\nwait 1\nscreen").Single(), "LevelInfoPopup");
			Assert.True(Child(info, "Switch") && Child(info, "txtLevel \"Level 2\""));
			Assert.Contains("txtMoves \"20\"", info);
		}

		[Fact] // Play spends a life and loads level 2 through the loading popup
		public void PlayLoadsTheLevelThroughTheLoadingPopup()
		{
			string data = Returning();
			string game = InLobby("call Lobby.GameStart 2\nwait 1\ncall LevelInfoPopup.OnClickPlay\nwait 3\nscreen", data).Single();
			Assert.StartsWith("scene GamePlay", game);
			Assert.Contains("txtLevel \"Level 2\"", game);
			Assert.Equal(4, Int(data, "HeartCount"));
		}

		[Fact] // The options turn the music off and change the language, both kept on the device; the menu offers the
		// languages that have a table, and the lobby's and popups' texts take the chosen one at once and on the next start
		public void OptionsTurnTheMusicOffAndChangeTheLanguage()
		{
			string data = Returning();
			string[] s = InLobby("call PopupManager.Showpopup 11\nwait 1\ncall OptionPopup.SoundOnButton\ncall OptionPopup.OnLanguageButtonClick\nwait 1\n"
				+ "call OptionPopup.OnLanguageSelect 1\nwait 2\nscreen\ncall OptionPopup.Close\nwait 1\ncall Lobby.GameStart 2\nwait 1\nscreen", data);
			Assert.True(Child(Under(s[0], "OptionPopup"), "langToggles[1] (toggle on)") && !s[0].Contains("langToggles[2]"));
			Assert.True(Child(Under(s[0], "Lobby"), "questUnlockText \"레벨 7\"") && s[0].Contains("txtChampPlayButton \"레벨 1\""));
			Assert.True(Child(Under(s[1], "LevelInfoPopup"), "txtLevel \"레벨 2\""));
			Assert.Equal("ko", (string)HostProcess.Prefs(data)["strings"]["LocaleCode"]);
			Assert.Equal(1, Int(data, "BgmData"));

			s = HostProcess.Screens(HostProcess.Run(data, "wait 25\nscreen\nkey Escape\nwait 1\ncall PopupManager.Showpopup 11\nwait 1\n"
				+ "call OptionPopup.OnLanguageButtonClick\nwait 1\ncall OptionPopup.OnLanguageSelect 0\nwait 2\nscreen"));
			Assert.True(Child(Under(s[0], "LevelInfoPopup"), "txtLevel \"레벨 2\"") && Child(Under(s[0], "Lobby"), "treasureUnlockText \"레벨 10\""));
			Assert.True(Child(Under(s[1], "Lobby"), "questUnlockText \"Level 7\"") && s[1].Contains("txtChampPlayButton \"Level 1\""));
			Assert.Equal("en", (string)HostProcess.Prefs(data)["strings"]["LocaleCode"]);
		}
	}
}
