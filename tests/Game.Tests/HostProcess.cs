using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Runs the program from its start (host/) as its own process, as a player would: typed commands in,
	// what it printed out. Each test gets a fresh persistent-data folder.
	public static class HostProcess
	{
		public static string NewDataFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>What each `screen` printed: the text from its "scene" line up to the next one (log lines may follow it).</summary>
		public static string[] Screens(string output) => Regex.Split(output, "(?m)^(?=scene )").Skip(1).ToArray();

		/// <summary>The PlayerPrefs saved in a data folder ({"ints": {...}, "strings": {...}}).</summary>
		public static JsonObject Prefs(string data) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json"))).AsObject();

		/// <summary>Runs the host on the data folder with the commands (one a line) and returns its output.</summary>
		public static string Run(string data, string commands, string server = null, bool fast = true, int timeoutSeconds = 180)
		{
			string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
			var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, WorkingDirectory = data };
			foreach (string arg in new[] { host, "--data", data })
				psi.ArgumentList.Add(arg);
			if (server != null)
			{
				psi.ArgumentList.Add("--server");
				psi.ArgumentList.Add(server);
			}
			if (fast)
				psi.ArgumentList.Add("--fast");
			using var process = Process.Start(psi);
			var stderr = process.StandardError.ReadToEndAsync();
			var stdout = process.StandardOutput.ReadToEndAsync();
			process.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
			process.StandardInput.Close();
			if (!process.WaitForExit(timeoutSeconds * 1000))
			{
				process.Kill(true);
				throw new TimeoutException("host did not quit:\n" + stdout.Result);
			}
			return stdout.Result + stderr.Result;
		}
	}
}
