using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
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

		static Process Start(string data, string server, bool fast)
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
			return Process.Start(psi);
		}

		/// <summary>Runs the host on the data folder with the commands (one a line) and returns its output.</summary>
		public static string Run(string data, string commands, string server = null, bool fast = true, int timeoutSeconds = 180)
		{
			using var process = Start(data, server, fast);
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

		/// <summary>The host kept running, to answer each batch of commands as it comes (quits on Dispose).</summary>
		public sealed class Live : IDisposable
		{
			readonly Process process;

			public Live(string data, string server = null, bool fast = true)
			{
				process = Start(data, server, fast);
				process.ErrorDataReceived += (s, e) => { };
				process.BeginErrorReadLine();
			}

			/// <summary>Sends the commands and returns what they printed; an unknown command's usage line marks the end.</summary>
			public string Do(string commands, int timeoutSeconds = 120)
			{
				process.StandardInput.Write(commands.Replace("\r", "") + "\nend\n");
				process.StandardInput.Flush();
				var sb = new StringBuilder();
				for (var read = process.StandardOutput.ReadLineAsync(); ; read = process.StandardOutput.ReadLineAsync())
				{
					if (!read.Wait(TimeSpan.FromSeconds(timeoutSeconds)) || read.Result == null)
						throw new TimeoutException("host stopped answering:\n" + sb);
					if (read.Result.StartsWith("commands:"))
						return sb.ToString();
					sb.AppendLine(read.Result);
				}
			}

			public void Dispose()
			{
				try
				{
					process.StandardInput.Write("quit\n");
					process.StandardInput.Close();
				}
				catch (IOException) { }
				if (!process.WaitForExit(20000))
					process.Kill(true);
				process.Dispose();
			}
		}
	}
}
