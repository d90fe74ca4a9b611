using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Issue 6: each lobby popup opens from its id through PopupManager.Showpopup and closes, walked in one run with no game
	// server. An id that ClosePopup leaves to the popup's own button (28-33, 65, 74, 84) is closed by that button.
	public class PopupJobsTests
	{
		const string Popups = "1 LevelInfoPopup,3 CoinShopPopup,4 ConnetionPopup,5 InvitePopup,7 LifeShopPopup,9 LobbyItemShopPopup,"
			+ "10 MessagePopup,11 OptionPopup,12 RankingPopup,13 SendLifePopup,15 AskLifePopup,22 FBLoginSuccessPopup,23 LifeFullPopup,"
			+ "25 FBLoginPopup,26 FreeLifePopup,27 LeagueRankingPopup,28 LeagueInformPopup.OKButton,29 LeagueInformPopup.OKButton,"
			+ "30 LeagueInformPopup.OKButton,31 LeagueRewardPopup.Close,32 LeagueResultPopup.Close,33 LeagueInformPopup.OKButton,"
			+ "36 QuestPopup,38 BunnyQuestPopup,39 StarterPackPopup,40 ReviewPopup,41 ReviewSorryPopup,42 CrossPromotionPopup,"
			+ "43 AdRewardPopup,44 AdExhaustedPopup,48 TrophyContestPopup,49 LobbyItemRecommedPopup,51 TreasureBoxLevelInfoPopup,"
			+ "52 TreasureOpenPopup,55 TreasureRewardInfoPopup,58 TreasureEndPopup,63 CoinShopADPopup,65 WelcomeBackPopup.Close,"
			+ "67 OneClearPopup,70 AskPushPopup,74 WelcomeBackOver7DaysRewardPopup.Close,75 WelcomeBackOver7DaysInformPopup,"
			+ "76 InviteFriendsPopup,77 ShareIntroPopup,78 ShareRewardPopup,80 AwsChallengeProgressPopup,84 EventSaleCompletePopup.Close,"
			+ "86 CrownComingSoonPopup,87 CrownInfoPopup,89 CrownRankingPopup";

		// A popup is on screen when its Switch child is.
		static bool Shown(string screen, string popup) => Regex.IsMatch(screen, "(?m)^( *)" + popup + "\\r?\\n(\\1  .*\\r?\\n)*?\\1  Switch\\r?$");

		[Fact]
		public void EachLobbyPopupOpensFromItsIdAndCloses()
		{
			string[][] popups = Popups.Split(',').Select(p => p.Split(' ')).ToArray();
			string walk = string.Concat(popups.Select(p => $"call PopupManager.Showpopup {p[0]}\nwait 1\nscreen\n"
				+ (p[1].Contains('.') ? "call " + p[1] : "call PopupManager.ClosePopup " + p[0]) + "\nwait 1\nscreen\n"));
			// A new guest clears level 1 (the developer panel's clear) and is back in the lobby; Back closes the level-2 popup.
			string[] s = HostProcess.Screens(HostProcess.Run(HostProcess.NewDataFolder(), "wait 3\nclick btnAgreed\nwait 2\n"
				+ "call Login.LoginWithGuest\nwait 25\ncall GamePlay.ClearBtn 3\nwait 5\ncall LevelClearPopup.Close\nwait 10\nkey Escape\nwait 1\n" + walk));
			Assert.Equal(popups.Length * 2, s.Length);
			for (int i = 0; i < popups.Length; i++)
			{
				string id = popups[i][0], name = popups[i][1].Split('.')[0];
				Assert.True(s[2 * i].StartsWith("scene Lobby") && Shown(s[2 * i], name), $"id {id}: {name} did not open");
				Assert.False(Shown(s[2 * i + 1], name), $"id {id}: {name} did not close");
			}
		}
	}
}
