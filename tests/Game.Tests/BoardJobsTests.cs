using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Level play (jobs P): a new guest lands straight in level 1 — a 5×6 board, 20 moves, goal: 12 red blocks.
	public class BoardJobsTests
	{
		const string ToLevel1 = "wait 3\nclick btnAgreed\nwait 2\ncall Login.LoginWithGuest\nwait 25\nwait 3\n";

		static string Text(string screen, string name) => Regex.Match(screen, "\\b" + Regex.Escape(name) + " \"([^\"]*)\"").Groups[1].Value;

		// A popup is open when its Switch child is on screen.
		static bool Shown(string screen, string popup) => Regex.IsMatch(screen, "(?m)^( *)" + popup + "\\r?\\n(\\1  .*\\r?\\n)*?\\1  Switch\\r?$");

		// The board as the screen lists it: "Block x,y Colour[ Special]".
		static Dictionary<(int x, int y), string> Board(string screen) =>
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
		static string FindSwap(Dictionary<(int x, int y), string> b, Func<string, bool> colour)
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
		static string Settle(Player game)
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

		// Plays swaps that match, red ones first or last, until the screen shows the popup.
		static string PlayUntil(Player game, string popup, bool redFirst)
		{
			string screen = game.Do("screen");
			for (int i = 0; i < 40 && !Shown(screen, popup) && !Shown(screen, "ComtinuePopup"); i++)
			{
				var board = Board(screen);
				string swap = FindSwap(board, c => (c == "Red") == redFirst) ?? FindSwap(board, c => true);
				game.Do(swap ?? "");
				screen = Settle(game);
			}
			return screen;
		}

		[Fact]
		public void P1_P3_LevelLoadsAndSwapsResolve()
		{
			using var game = new Player();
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

			// A swap that lines up three is taken: a move is spent, the match scores and leaves the board refilled.
			string swap = FindSwap(before, c => true);
			Assert.NotNull(swap);
			Assert.Matches("(?m)^True\r?$", game.Do(swap));
			string taken = Settle(game);
			Assert.Equal("19", Text(taken, "moveText"));
			Assert.True(int.Parse(Text(taken, "scoreText")) > 0);
			Assert.Equal(30, Board(taken).Count);
			Assert.False(Same(before, Board(taken)));
		}

		[Fact]
		public void P8_MatchingRedClearsTheLevel()
		{
			using var game = new Player();
			string screen = PlayUntil(game, "LevelClearPopup", true);
			Assert.True(Shown(screen, "LevelClearPopup"), screen);
			Assert.Equal("0", Text(screen, "colT1"));
			Assert.True(int.Parse(Text(screen, "socreText")) >= 1000);
		}

		[Fact]
		public void P9_P10_OutOfMovesContinueThenFail()
		{
			using var game = new Player();
			// The play level's cheat button: the moves run out.
			string screen = game.Do("call GamePlay.CHEAT_ClickMove0\nwait 3\nscreen");
			Assert.Equal("0", Text(screen, "moveText"));
			Assert.True(Shown(screen, "ComtinuePopup"), screen);
			Assert.Equal("90", Text(screen, "coinText"));
			// Giving up: the fail animation, then the fail popup.
			screen = game.Do("call ComtinuePopup.Close\nwait 6\nscreen");
			Assert.False(Shown(screen, "ComtinuePopup"));
			Assert.True(Shown(screen, "LevelFailPopup"), screen);
		}

		[Fact]
		public void P6_P9_BoosterAndBoughtMovesWithTheServer()
		{
			using var server = new Server();
			using var game = new Player(server.Url);
			string screen = game.Do("screen");
			Assert.Matches("(?m)^  Item1Text \"3\"", screen);
			screen = game.Do("call UIManager.UseItem 2\nwait 1\nscreen");
			Assert.True(Shown(screen, "ItemUsePopup"), screen);
			Assert.Matches("(?m)^True\r?$", game.Do("call GameManager.TouchBlock 2 2"));
			screen = Settle(game);
			Assert.False(Shown(screen, "ItemUsePopup"));
			Assert.Matches("(?m)^  Item1Text \"2\"", screen);
			Assert.Equal("20", Text(screen, "moveText"));
			Assert.True(int.Parse(Text(screen, "scoreText")) > 0);
			Assert.Equal(30, Board(screen).Count);

			// Out of moves, five more bought with coins: the popup closes and play goes on.
			screen = game.Do("call GamePlay.CHEAT_ClickMove0\nwait 3\nscreen");
			Assert.True(Shown(screen, "ComtinuePopup"), screen);
			screen = game.Do("call ComtinuePopup.ContinueButton\nwait 3\nscreen");
			Assert.False(Shown(screen, "ComtinuePopup"));
			Assert.Equal("5", Text(screen, "moveText"));
			Assert.Matches("(?m)^True\r?$", game.Do(FindSwap(Board(screen), c => true)));
		}

		[Fact]
		public void P7_PauseThenQuitToTheLobby()
		{
			using var game = new Player();
			string screen = game.Do("call UIManager.PauseButton\nwait 1\nscreen");
			Assert.True(Shown(screen, "InGameOptionPopup"), screen);
			screen = game.Do("call InGameOptionPopup.GameQuit\nwait 2\nscreen");
			Assert.Contains("scene Lobby", screen);
		}

		// The game-server stand-in on a free port of 127.0.0.1.
		sealed class Server : IDisposable
		{
			readonly Process process;
			public readonly string Url;

			public Server()
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				string dir = AppContext.BaseDirectory;
				while (dir != null && !System.IO.File.Exists(System.IO.Path.Combine(dir, "Game.sln")))
					dir = System.IO.Path.GetDirectoryName(dir);
				dir ??= System.IO.Path.Combine(SourceDir(), "..", "..");
				var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = HostProcess.NewDataFolder() };
				foreach (string arg in new[] { "run", "--project", System.IO.Path.Combine(dir, "stubs", "GameServer"), "--", port.ToString() })
					psi.ArgumentList.Add(arg);
				var listening = new System.Threading.ManualResetEventSlim();
				process = Process.Start(psi);
				process.OutputDataReceived += (s, e) => { if (e.Data?.StartsWith("listening") == true) listening.Set(); };
				process.BeginOutputReadLine();
				Assert.True(listening.Wait(TimeSpan.FromSeconds(120)), "game server did not start");
				Url = $"http://127.0.0.1:{port}/";
			}

			static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "") => System.IO.Path.GetDirectoryName(file);

			public void Dispose()
			{
				process.StandardInput.Close();
				if (!process.WaitForExit(10000))
					process.Kill(true);
			}
		}

		// The program run as a process that answers each command batch as it comes.
		sealed class Player : IDisposable
		{
			readonly Process process;

			public Player(string server = null)
			{
				string data = HostProcess.NewDataFolder();
				var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, WorkingDirectory = data };
				foreach (string arg in new[] { System.IO.Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", data, "--fast" }.Concat(server == null ? new string[0] : new[] { "--server", server }))
					psi.ArgumentList.Add(arg);
				process = Process.Start(psi);
				process.ErrorDataReceived += (s, e) => { };
				process.BeginErrorReadLine();
				Do(ToLevel1);
			}

			// Sends the commands and returns what they printed; an unknown command's usage line marks the end.
			public string Do(string commands)
			{
				process.StandardInput.Write(commands + "\nend\n");
				process.StandardInput.Flush();
				var sb = new StringBuilder();
				var read = process.StandardOutput.ReadLineAsync();
				for (string line; read.Wait(TimeSpan.FromSeconds(120)) && (line = read.Result) != null && !line.StartsWith("commands:"); read = process.StandardOutput.ReadLineAsync())
					sb.AppendLine(line);
				return sb.ToString();
			}

			public void Dispose()
			{
				process.StandardInput.Write("quit\n");
				process.StandardInput.Close();
				if (!process.WaitForExit(20000))
					process.Kill(true);
			}
		}
	}
}
