using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Issue 6: each lobby popup opens from its id through PopupManager.Showpopup and closes, walked in one run with no game
	// server. An id that ClosePopup leaves to the popup's own button (28-33, 65, 74, 84) is closed by that button.
	// In game, each id queued in POPUP_DEFINE opens its in-game popup (GameManager) and closes.
	public class PopupJobsTests
	{
		const string Popups = "1 LevelInfoPopup,3 CoinShopPopup,4 ConnetionPopup,5 InvitePopup,7 LifeShopPopup,9 LobbyItemShopPopup,"
			+ "10 MessagePopup,11 OptionPopup,12 RankingPopup,13 SendLifePopup,15 AskLifePopup,22 FBLoginSuccessPopup,23 LifeFullPopup,"
			+ "25 FBLoginPopup,26 FreeLifePopup,27 LeagueRankingPopup,28 LeagueInformPopup.OKButton,29 LeagueInformPopup.OKButton,"
			+ "30 LeagueInformPopup.OKButton,31 LeagueRewardPopup.Close,32 LeagueResultPopup.Close,33 LeagueInformPopup.OKButton,"
			+ "36 QuestPopup,38 BunnyQuestPopup,39 StarterPackPopup,40 ReviewPopup,41 ReviewSorryPopup,42 CrossPromotionPopup,"
			+ "43 AdRewardPopup,44 AdExhaustedPopup,47 map,48 TrophyContestPopup,49 LobbyItemRecommedPopup,51 TreasureBoxLevelInfoPopup,"
			+ "52 TreasureOpenPopup,55 TreasureRewardInfoPopup,58 TreasureEndPopup,63 CoinShopADPopup,65 WelcomeBackPopup.Close,"
			+ "67 OneClearPopup,70 AskPushPopup,71 GachaPopup,72 CostumePopup,74 WelcomeBackOver7DaysRewardPopup.Close,"
			+ "75 WelcomeBackOver7DaysInformPopup,76 InviteFriendsPopup,77 ShareIntroPopup,78 ShareRewardPopup,80 AwsChallengeProgressPopup,"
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
	}
}
