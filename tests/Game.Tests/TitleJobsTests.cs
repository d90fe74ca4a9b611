using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Start and title with no game server: the title, consent and age, guest and Facebook log-in, the returning
	// player's entry on saved data, and quitting with Back.
	public class TitleJobsTests
	{
		// The first launch: the privacy popup's age slider set to 20 years, then agreed.
		internal const string Agree = "wait 3\ncall UnityEngine.UI.Slider.set_value 20\nclick btnAgreed\nwait 1\n";

		// The subtree an object printed on the screen, its children unindented ("Switch", "  grandchild"); null when not shown.
		internal static string Under(string screen, string name)
		{
			Match m = Regex.Match(screen, $"(?m)^( *){Regex.Escape(name)}( .*)?\\r?\\n((?:\\1  .*\\r?\\n)*)");
			return m.Success ? Regex.Replace(m.Groups[3].Value, $"(?m)^{m.Groups[1].Value}  ", "") : null;
		}
		internal static bool Child(string under, string line) => under != null && Regex.IsMatch(under, $"(?m)^{Regex.Escape(line)}\\r?$");
		// A popup is open when its Switch is on.
		internal static bool Shown(string screen, string popup) => Child(Under(screen, popup), "Switch");
		internal static int Int(string data, string key) => (int)HostProcess.Prefs(data)["ints"][key];
		static string[] Screens(string data, string commands) => HostProcess.Screens(HostProcess.Run(data, commands));

		[Fact]
		public void StartShowsTheTitleWithTheConsentPopup()
		{
			string output = HostProcess.Run(HostProcess.NewDataFolder(), "wait 3\nscreen");
			string title = HostProcess.Screens(output).Single();
			Assert.StartsWith("scene Title", title);
			Assert.Contains("DecompressBytesFromFile end", output);
			Assert.True(Shown(title, "prefabPrivacyPopup(Clone)"));
			Assert.True(Child(Under(title, "prefabPrivacyPopup(Clone)"), "txtAge \"30\""));
			Assert.False(Shown(title, "ForceUpdatePopup") || Shown(title, "LogInConnectionLostPopup"));
		}

		[Fact] // The policy pages, the age (1..100 years), agreeing; under 13 there is no Facebook button
		public void ConsentTakesTheAgeAndAChildGetsNoFacebookButton()
		{
			string data = HostProcess.NewDataFolder();
			string[] s = Screens(data, "wait 3\nclick btnPriacy\nscreen\nclick btnNext\nscreen\nclick btnClose\ncall UnityEngine.UI.Slider.set_value 150\nscreen\n"
				+ "call UnityEngine.UI.Slider.set_value 10\nclick btnAgreed\nwait 1\nscreen");
			string[] pp = s.Select(x => Under(x, "prefabPrivacyPopup(Clone)")).ToArray();
			Assert.True(Child(pp[0], "goPPUpdate") && !Child(pp[0], "Main") && !Child(pp[0], "goPPTilting"));
			Assert.True(Child(pp[1], "goPPTilting") && !Child(pp[1], "goPPUpdate"));
			Assert.True(Child(pp[2], "Main") && !Child(pp[2], "goReadMore") && Child(pp[2], "txtAge \"100\""));
			Assert.False(Shown(s[3], "prefabPrivacyPopup(Clone)"));
			Assert.True(Child(Under(s[3], "Login"), "GuestButton") && !Child(Under(s[3], "Login"), "LoginButton"));
			Assert.Equal(1, Int(data, "PPAgree"));
			Assert.Equal(DateTime.Now.Year - 10, Int(data, "COPPA_YEAR"));
			Assert.Equal(0, Int(data, "COPPA_AGE_STATE"));
		}

		[Fact]
		public void NewGuestGoesThroughConsentStraightIntoLevel1()
		{
			string data = HostProcess.NewDataFolder();
			string[] s = Screens(data, Agree + "screen\ncall Login.LoginWithGuest\nwait 10\nscreen\nwait 15\nscreen");
			Assert.True(Child(Under(s[0], "Login"), "GuestButton") && Child(Under(s[0], "Login"), "LoginButton"));
			Assert.StartsWith("scene Title", s[1]);
			Assert.StartsWith("scene GamePlay", s[2]);
			Assert.Contains("txtLevel \"Level 1\"", s[2]);
			Assert.Equal(1, Int(data, "COPPA_AGE_STATE"));
			Assert.Equal(1, Int(data, "FirstPlayData"));
		}

		[Fact] // Offline the Facebook button tells of the lost connection; with no server the log-in goes on offline
		public void FacebookLogInOfflineAndWithNoServer()
		{
			string[] s = Screens(HostProcess.NewDataFolder(), Agree + "offline\ncall Login.LoginWithFB\nwait 1\nscreen\nkey Escape\nwait 1\nscreen\n"
				+ "online\ncall Login.LoginWithFB\nwait 25\nscreen");
			Assert.True(Shown(s[0], "LogInConnectionLostPopup"));
			Assert.False(Shown(s[1], "LogInConnectionLostPopup"));
			Assert.True(Child(Under(s[1], "Login"), "LoginButton"));
			Assert.StartsWith("scene GamePlay", s[2]);
		}

		[Fact] // The account id the game server gave at the first run marks the player; this start has no server
		public void ReturningPlayerEntersTheLobbyOnSavedDataAfterTheServerWait()
		{
			string[] s = Screens(LobbyJobsTests.Returning(), "wait 3\nscreen\nwait 12\nscreen\nwait 10\nscreen");
			string login = Under(s[0], "Login");
			Assert.True(Child(login, "LoadingAnimation") && !Child(login, "GuestButton") && !Child(login, "LoginButton"));
			Assert.StartsWith("scene Title", s[1]);
			Assert.StartsWith("scene Lobby", s[2]);
			Assert.Contains("txtLevel \"Level 2\"", Under(s[2], "LevelInfoPopup"));
		}

		[Fact]
		public void BackOnTheTitleAsksToQuit()
		{
			string[] s = Screens(HostProcess.NewDataFolder(), Agree + "key Escape\nwait 1\nscreen\nkey Escape\nwait 1\nscreen\n"
				+ "key Escape\nwait 1\ncall QuitPopup.OKBUTTON\nwait 3\nscreen");
			Assert.True(Shown(s[0], "QuitPopup"));
			Assert.False(Shown(s[1], "QuitPopup"));
			Assert.Equal(2, s.Length);
		}
	}
}
