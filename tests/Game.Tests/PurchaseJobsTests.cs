using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace Game.Tests
{
	// Paid purchases: the store stand-in pays only when a test itself says so, so the paid part runs the host's
	// session in this process; the restore at the next start runs as the host does, unpaid.
	public class PurchaseJobsTests
	{
		// Runs the commands (one a line) and returns what they printed.
		static string Do(Host.Session session, string commands)
		{
			var output = new StringBuilder();
			foreach (string line in commands.Split('\n'))
				output.Append(session.Run(line));
			return output.ToString();
		}

		// Runs the commands and "screen" again until the screen passes (at most 40 times); returns the last screen.
		static string Until(Host.Session session, string commands, Func<string, bool> done)
		{
			string screen = "";
			for (int i = 0; i < 40 && !done(screen); i++)
				screen = Do(session, commands + "\nscreen");
			return screen;
		}

		[Fact]
		public void PaidCoinsAreCreditedOfferBuy2Get1AndAreRestoredWhenTheServerMissedThem()
		{
			// The server's buy-2-get-1 event is on, each coin pack paired with itself.
			string data = HostProcess.NewDataFolder();
			var server = new GameServerProcess();
			string stateFile = server.StateFile;
			SynchronizationContext.SetSynchronizationContext(UnityEngine.Engine.MainContext);
			NetworkManager.ServerSetting.Current = new NetworkManager.ServerSetting { serverURL = server.Url, verifyURL = server.Url + "blank.html" };
			UnityEngine.Purchasing.StoreStandIn.PayForTests(true);
			try
			{
				// A new guest clears level 1 and is in the lobby with the 500 coins of a new account.
				var session = new Host.Session(data) { RealTime = true };
				Do(session, "wait 3\nclick btnAgreed\nwait 1\ncall Login.LoginWithGuest");
				Until(session, "wait 1", s => s.Contains("txtLevel \"Level 1\""));
				Do(session, "call GamePlay.ClearBtn 3\nwait 5\ncall LevelClearPopup.Close");
				string lobby = Until(session, "wait 1\nkey Escape", s => s.StartsWith("scene Lobby") && s.Contains("textCoin \"500\""));
				Assert.Contains("textCoin \"500\"", lobby);

				// Coin pack 1 (60 coins) bought in the coin shop: the server credits it, and closing the shop brings the offer.
				string paid = Do(session, "call PopupManager.Showpopup 3\nwait 1\ncall CoinItem.ClickBuyButton\nwait 2\nscreen");
				Assert.Contains("textCoin \"560\"", paid);
				Assert.Contains("[buy_coin,user_info] -> 200", server.Log);
				Assert.True(TitleJobsTests.Shown(Do(session, "call CoinShopPopup.Close\nwait 2\nscreen"), "Buy2Get1Popup"));

				// Bought again from the offer: the pack and its bonus pack, both credited by the server and shown.
				Do(session, "call Buy2Get1Popup.OnClickBuy");
				string bonus = Until(session, "wait 1", s => s.Contains("textCoin \"680\"") && !TitleJobsTests.Shown(s, "Buy2Get1Popup"));
				Assert.Contains("textCoin \"680\"", bonus);
				Assert.False(TitleJobsTests.Shown(bonus, "Buy2Get1Popup"));
				Assert.Contains("[set_b2g1_bonus,user_info] -> 200", server.Log);
				Assert.Equal("680", server.State["players"].AsObject().Single().Value["coin"].ToString());

				// With the server gone the store's receipt waits on the device.
				server.Dispose();
				Do(session, "call PopupManager.Showpopup 3\nwait 1\ncall CoinItem.ClickBuyButton");
				Assert.True(TitleJobsTests.Shown(Until(session, "wait 2", s => TitleJobsTests.Shown(s, "IAPFailPopup")), "IAPFailPopup"));
				Assert.Contains("\"receipts\":[{", File.ReadAllText(Path.Combine(data, "receipt.json")));
				session.Run("quit");
			}
			finally
			{
				UnityEngine.Purchasing.StoreStandIn.PayForTests(false);
			}

			// A bonus claim the server never answered, kept on the device as the offer keeps it (coin pack 1's bonus).
			JsonObject prefs = HostProcess.Prefs(data);
			prefs["strings"]["buy2get1_restore"] = "1_1";
			File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs.ToJsonString());

			// The next start, server back: the lobby restores the purchase and shows it (id 94); Back closes it. The
			// bonus claim is sent again and its coins credited.
			using var again = new GameServerProcess(stateFile);
			using var game = new HostProcess.Live(data, again.Url, fast: false);
			string restored = "";
			for (int i = 0; i < 40 && !TitleJobsTests.Shown(restored, "RestorePurchasePopup"); i++)
				restored = game.Do("wait 1\nscreen");
			Assert.True(TitleJobsTests.Child(TitleJobsTests.Under(restored, "RestorePurchasePopup"), "listIcons[0]"));
			Assert.Contains("txtCount \"x60\"", TitleJobsTests.Under(restored, "RestorePurchasePopup"));
			Assert.False(TitleJobsTests.Shown(game.Do("key Escape\nwait 2\nscreen"), "RestorePurchasePopup"));
			Assert.Equal("800", again.State["players"].AsObject().Single().Value["coin"].ToString());
			Assert.Contains("[set_b2g1_bonus,user_info] -> 200", again.Log);
			Assert.Contains("textCoin \"800\"", game.Do("wait 1\nscreen"));
			Assert.Equal("{\"receipts\":[]}", File.ReadAllText(Path.Combine(data, "receipt.json")).Trim());
		}
	}
}
