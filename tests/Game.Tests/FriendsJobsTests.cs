using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.ServerJobsTests;

namespace Game.Tests
{
	// Friends, Facebook, sharing and reminders in one run with the game-server stand-in: a guest
	// logs in with the Facebook stand-in's account; a Facebook friend of that account and a Facebook player who is nobody's
	// friend play beside it (their requests sent to the server as their clients would).
	public class FriendsJobsTests
	{
		// Closes the popups on screen and queued, one at a time, until none is left.
		static void CloseAll(HostProcess.Live game)
		{
			for (int i = 0; i < 30 && Popups(game) is var (popup, queued) && (popup != 0 || queued); i++)
				game.Do(popup == POPUP_DEFINE.POPUP__GACHA ? "call GachaPopup.Close" : "key Escape");
		}

		// The popup on screen once it is the one awaited (or the last seen).
		static int Shown(HostProcess.Live game, int popup) =>
			int.Parse(Until(game, "wait 1\ncall POPUP_DEFINE.GetNowPopupState", s => s.Trim() == popup.ToString(), 30).Trim());

		[Fact]
		public void FacebookFriendsLivesSharingAndATappedReminder()
		{
			// The champion league is off, so that the lobby's levels are the player's own.
			using var server = new GameServerProcess(catalogue: c =>
			{
				foreach (JsonNode option in c["init"]["optionList"].AsArray())
					if ((string)option["option_id"] == "champ_league_on")
						option["option_value"] = "N";
			});
			string Send(string cmd, string player, string fields) => server.Post($"{{\"cmd\":\"{cmd}\",\"id\":0,\"params\":{{\"ca_uid\":\"{player}\",{fields}}}}}");
			string friend = (string)JsonNode.Parse(Send("auth", "none", "\"device_id\":\"friend\",\"fb_uid\":\"100000000000002\""))[0]["result"]["ca_uid"];
			string stranger = (string)JsonNode.Parse(Send("auth", "none", "\"device_id\":\"stranger\",\"fb_uid\":\"100000000000009\""))[0]["result"]["ca_uid"];
			Send("game_result", friend, "\"gid\":1,\"clear\":1,\"score\":12345");
			Send("game_result", stranger, "\"gid\":1,\"clear\":1,\"score\":22345");

			string data = HostProcess.NewDataFolder();
			using var game = NewGuestInLevel1(data, server);
			game.Do("call GamePlay.ClearBtn 3\nwait 5\ncall LevelClearPopup.Close");
			Until(game, "wait 1\nscreen", s => s.Contains("scene Lobby"));
			CloseAll(game);

			// Logged in from the inbox, the lobby comes back with the success notice, and the inbox opens again.
			game.Do("call PopupManager.Showpopup 10\nwait 1\ncall MessagePopup.FBLoginButton");
			Assert.Equal(POPUP_DEFINE.POPUP__SUCCESS_LOGIN, Shown(game, POPUP_DEFINE.POPUP__SUCCESS_LOGIN));
			CloseAll(game);
			game.Do("call Lobby.ShowMessage");
			Assert.Equal(POPUP_DEFINE.MAILLIST, Shown(game, POPUP_DEFINE.MAILLIST));
			CloseAll(game);
			// Out and in again from the options.
			game.Do("call PopupManager.Showpopup 11\nwait 1\ncall OptionPopup.FacebookButton\nwait 2\ncall PopupManager.Showpopup 11\nwait 1\ncall OptionPopup.FacebookButton");
			Assert.Equal(POPUP_DEFINE.POPUP__SUCCESS_LOGIN, Shown(game, POPUP_DEFINE.POPUP__SUCCESS_LOGIN));
			CloseAll(game);
			string me = HostProcess.Prefs(data)["strings"]["CAUID"].ToString();
			Assert.Equal("100000000000001", (string)server.State["players"][me]["fb_uid"]);

			// The friend asks for a life; answered from the inbox, the friend has one life to take.
			Send("message_send", friend, "\"recvURL\":\"{\\\"request\\\":\\\"1\\\",\\\"to\\\":[\\\"100000000000001\\\"]}\",\"message_type\":2,\"message_form\":0");
			game.Do("call PopupManager.Showpopup 10\nwait 3\ncall MessageItem.OnPressMessageButton\nwait 3");
			Assert.Empty(server.State["players"][me]["messages"].AsArray());
			JsonArray lives = server.State["players"][friend]["messages"].AsArray();
			Assert.Equal(me, (string)Assert.Single(lives)["sender"]);
			CloseAll(game);

			// The friend, and not the stranger, in the rankings' friends tab and on level 1's popup.
			string ranking = game.Do("call PopupManager.Showpopup 12\nwait 2\nscreen");
			Assert.Contains($"TextUserName \"Player {friend}\"", ranking);
			Assert.DoesNotContain($"Player {stranger}", ranking);
			CloseAll(game);
			string level = game.Do("call Lobby.GameStart 1\nwait 3\nscreen");
			Assert.Matches("TextScore \"12,?345\"", level);
			Assert.DoesNotMatch("22,?345", level);
			CloseAll(game);

			// The share button hands the image and text to the share sheet; the share reward follows the options.
			string shared = game.Do("call PopupManager.Showpopup 11\nwait 1\nclick shareButtonScript\nwait 2");
			Assert.Matches("\\[NativeShare stand-in\\] share image .*1x1, text \"[^\"]+\"", shared);
			game.Do("key Escape");
			Assert.Equal(78, Shown(game, 78));
			int coins = (int)server.State["players"][me]["coin"];
			game.Do("call ShareRewardPopup.OnClickClaimButton\nwait 3");
			Assert.Equal(coins + 30, (int)server.State["players"][me]["coin"]);
			CloseAll(game);

			// Away from the game, a reminder shows; tapped, the game sends its event.
			string tapped = game.Do("tap\nwait 1");
			Assert.Matches("tapped reminder #\\d+", tapped);
			Assert.Contains("app event PUSH_NOTI_LOCAL_OPENED_M", tapped);
		}
	}
}
