using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Level play: a new guest lands straight in level 1 — a 5×6 board, 20 moves, goal: 12 red blocks.
	public class BoardJobsTests
	{
		// The host kept running on a fresh data folder, with the new guest in level 1. With a game server the host keeps
		// the clock's pace (the title's 20 s wait for the server's reply is real time) until level 1 shows.
		static HostProcess.Live Level1(string server = null)
		{
			var game = new HostProcess.Live(HostProcess.NewDataFolder(), server, fast: server == null);
			game.Do("wait 3\nclick btnAgreed\nwait 2\ncall Login.LoginWithGuest" + (server == null ? "\nwait 25" : ""));
			for (int i = 0; server != null && i < 40 && !game.Do("wait 1\nscreen").Contains("txtLevel \"Level 1\""); i++) { }
			game.Do("wait 3");
			return game;
		}

		static string Text(string screen, string name) => Regex.Match(screen, "\\b" + Regex.Escape(name) + " \"([^\"]*)\"").Groups[1].Value;

		// A popup is open when its Switch child is on screen.
		static bool Shown(string screen, string popup) => Regex.IsMatch(screen, "(?m)^( *)" + popup + "\\r?\\n(\\1  .*\\r?\\n)*?\\1  Switch\\r?$");

		static void AssertShown(string screen, string popup) => Assert.True(Shown(screen, popup), popup + " not shown:\n" + screen);

		// The board as the screen lists it: "Block x,y Colour[ Special]".
		internal static Dictionary<(int x, int y), string> Board(string screen) =>
			Regex.Matches(screen, @"^\s*Block (\d),(\d) (.+?)\r?$", RegexOptions.Multiline).ToDictionary(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value)), m => m.Groups[3].Value);

		// The hex neighbour in direction d (0 Top, 1 RightTop, 2 RightDown, 3 Down, 4 LeftDown, 5 LeftTop); odd columns sit half a cell lower.
		static (int x, int y) Step((int x, int y) c, int d)
		{
			int odd = c.x & 1;
			return d switch { 0 => (c.x, c.y - 1), 1 => (c.x + 1, c.y - 1 + odd), 2 => (c.x + 1, c.y + odd), 3 => (c.x, c.y + 1), 4 => (c.x - 1, c.y + odd), _ => (c.x - 1, c.y - 1 + odd) };
		}

		static int Run(Dictionary<(int x, int y), string> b, (int x, int y) c, int d)
		{
			int n = 0;
			for (var p = Step(c, d); b.TryGetValue(p, out string s) && s == b[c]; p = Step(p, d))
				n++;
			return n;
		}

		// A swap of two plain blocks that lines up three of a colour the filter takes, by the test's own reading of the board.
		internal static string FindSwap(Dictionary<(int x, int y), string> b, Func<string, bool> colour)
		{
			foreach (var a in b.Keys.ToList())
				foreach (int d in new[] { 1, 2, 3 })
				{
					var t = Step(a, d);
					if (!b.ContainsKey(t) || b[a].Contains(' ') || b[t].Contains(' ') || b[a] == b[t])
						continue;
					(b[a], b[t]) = (b[t], b[a]);
					bool hit = new[] { a, t }.Any(c => colour(b[c]) && Enumerable.Range(0, 3).Any(k => 1 + Run(b, c, k) + Run(b, c, k + 3) >= 3));
					(b[a], b[t]) = (b[t], b[a]);
					if (hit)
						return $"call GameManager.SwapBlock {a.x} {a.y} {t.x} {t.y}";
				}
			return null;
		}

		// Two neighbours of one colour: swapping them can make no match.
		static string SameColourSwap(Dictionary<(int x, int y), string> b) =>
			b.Keys.SelectMany(a => new[] { 2, 3 }.Select(d => (a, t: Step(a, d)))).Where(p => b.ContainsKey(p.t) && b[p.a] == b[p.t])
				.Select(p => $"call GameManager.SwapBlock {p.a.x} {p.a.y} {p.t.x} {p.t.y}").First();

		static bool Same(Dictionary<(int x, int y), string> a, Dictionary<(int x, int y), string> b) => a.Count == b.Count && !a.Except(b).Any();

		// The screen once the board has settled: full and unchanged for a second.
		static string Settle(HostProcess.Live game)
		{
			string screen = game.Do("wait 1\nscreen");
			for (int i = 0; i < 15; i++)
			{
				string next = game.Do("wait 1\nscreen");
				if (Board(next).Count == 30 && Same(Board(next), Board(screen)))
					return next;
				screen = next;
			}
			return screen;
		}

		// Plays swaps that match, red ones first, until the screen shows the popup (or the continue popup).
		static string PlayUntil(HostProcess.Live game, string popup)
		{
			string screen = game.Do("screen");
			for (int i = 0; i < 40 && !Shown(screen, popup) && !Shown(screen, "ComtinuePopup"); i++)
			{
				var board = Board(screen);
				string swap = FindSwap(board, c => c == "Red") ?? FindSwap(board, c => true);
				game.Do(swap ?? "");
				screen = Settle(game);
			}
			return screen;
		}

		[Fact]
		public void LevelLoadsAndSwapsResolve()
		{
			using var game = Level1();
			string screen = game.Do("screen");
			Assert.Contains("scene GamePlay", screen);
			Assert.Equal(30, Board(screen).Count);
			Assert.Equal("20", Text(screen, "moveText"));
			Assert.Equal("12", Text(screen, "colT1"));
			Assert.Contains("col1 [NormalBlock_1]", screen);
			Assert.Equal("0", Text(screen, "scoreText"));
			Assert.Equal("Level 1", Text(screen, "txtLevel"));
			Assert.Equal("12", Text(screen, "goalCounts[0]"));

			// A swap that makes no match is refused: the blocks stay, no move is spent.
			var before = Board(screen);
			Assert.Matches("(?m)^False\r?$", game.Do(SameColourSwap(before)));
			string refused = Settle(game);
			Assert.True(Same(before, Board(refused)));
			Assert.Equal("20", Text(refused, "moveText"));

			// A swap that lines up three is taken: a move is spent, the match scores and the board changes.
			string swap = FindSwap(before, c => true);
			Assert.NotNull(swap);
			string taken = game.Do(swap + "\nscreen");
			Assert.Matches("(?m)^True\r?$", taken);
			Assert.Equal("19", Text(taken, "moveText"));
			taken = Settle(game);
			Assert.True(int.Parse(Text(taken, "scoreText")) > 0);
			Assert.False(Same(before, Board(taken)));
		}

		[Fact]
		public void MatchingRedClearsTheLevel()
		{
			using var game = Level1();
			string screen = PlayUntil(game, "LevelClearPopup");
			AssertShown(screen, "LevelClearPopup");
			Assert.Equal("0", Text(screen, "colT1"));
			Assert.True(int.Parse(Text(screen, "socreText")) >= 1000);
		}

		[Fact]
		public void OutOfMovesContinueThenFail()
		{
			using var game = Level1();
			// The play level's cheat button: the moves run out.
			string screen = game.Do("call GamePlay.CHEAT_ClickMove0\nwait 3\nscreen");
			Assert.Equal("0", Text(screen, "moveText"));
			AssertShown(screen, "ComtinuePopup");
			Assert.Equal("90", Text(screen, "coinText"));
			// Giving up: the fail animation, then the fail popup.
			screen = game.Do("call ComtinuePopup.Close\nwait 6\nscreen");
			Assert.False(Shown(screen, "ComtinuePopup"));
			AssertShown(screen, "LevelFailPopup");
			// Retry: the level popup, then the level again, which runs out of moves as the first try did.
			screen = game.Do("call LevelFailPopup.RetryButton\nwait 3\ncall LevelInfoPopup.OnClickPlay\nwait 15\ncall GamePlay.CHEAT_ClickMove0\nwait 3\nscreen");
			AssertShown(screen, "ComtinuePopup");
		}

		[Fact]
		public void BoosterAndBoughtMovesWithTheServer()
		{
			using var server = new GameServerProcess();
			using var game = Level1(server.Url);
			// Out of moves, five more bought with coins: the popup closes and play goes on.
			string screen = game.Do("call GamePlay.CHEAT_ClickMove0\nwait 3\nscreen");
			AssertShown(screen, "ComtinuePopup");
			screen = game.Do("call ComtinuePopup.ContinueButton\nwait 3\nscreen");
			Assert.False(Shown(screen, "ComtinuePopup"));
			Assert.Equal("5", Text(screen, "moveText"));

			// The punch gun (3 given to a new player) breaks the tapped block; no move is spent.
			Assert.Matches("(?m)^  Item1Text \"3\"", screen);
			screen = game.Do("call UIManager.UseItem 2\nwait 1\nscreen");
			AssertShown(screen, "ItemUsePopup");
			screen = game.Do("call GameManager.TouchBlock 2 2\nscreen");
			Assert.Matches("(?m)^True\r?$", screen);
			Assert.True(int.Parse(Text(screen, "scoreText")) > 0);
			Assert.Equal("5", Text(screen, "moveText"));
			screen = Settle(game);
			Assert.False(Shown(screen, "ItemUsePopup"));
			Assert.Matches("(?m)^  Item1Text \"2\"", screen);
		}

		[Fact]
		public void PauseThenQuitToTheLobby()
		{
			using var game = Level1();
			string screen = game.Do("call UIManager.PauseButton\nwait 1\nscreen");
			AssertShown(screen, "InGameOptionPopup");
			screen = game.Do("call InGameOptionPopup.GameQuit\nwait 2\nscreen");
			Assert.Contains("scene Lobby", screen);
		}
	}
}
