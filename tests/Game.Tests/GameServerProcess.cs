using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Game.Tests
{
	// The game-server stand-in (stubs/GameServer) run from its build output on a free port of 127.0.0.1, with its
	// own state file and, when a test changes its data, its own copy of the catalogue; stopped on Dispose (standard input
	// closed, else its process tree killed).
	public sealed class GameServerProcess : IDisposable
	{
		public readonly string Url, StateFile;
		readonly Process process;
		readonly StringBuilder log = new StringBuilder();

		/// <param name="catalogue">Changes to the server's catalogue.json (its policies, versions, prices…) for this run.</param>
		public GameServerProcess(string stateFile = null, Action<JsonObject> catalogue = null)
		{
			StateFile = stateFile ?? Path.Combine(HostProcess.NewDataFolder(), "state.json");
			string server = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gameserver.path")).Trim();
			var args = new List<string> { server, null, StateFile };
			if (catalogue != null)
			{
				var data = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(server), "catalogue.json")), null,
					new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
				catalogue(data);
				args.Add(Path.Combine(Path.GetDirectoryName(StateFile), "catalogue.json"));
				File.WriteAllText(args[3], data.ToJsonString());
			}
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = $"http://127.0.0.1:{port}/";
			var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(StateFile) };
			args[1] = port.ToString();
			foreach (string arg in args)
				psi.ArgumentList.Add(arg);
			var listening = new ManualResetEventSlim();
			process = Process.Start(psi);
			process.OutputDataReceived += (s, e) =>
			{
				lock (log)
					log.AppendLine(e.Data);
				if (e.Data?.StartsWith("listening on") == true)
					listening.Set();
			};
			process.BeginOutputReadLine();
			if (!listening.Wait(TimeSpan.FromSeconds(60)))
			{
				Dispose();
				throw new TimeoutException("game server did not start:\n" + Log);
			}
		}

		/// <summary>What the server printed: a line a request, "POST / [cmd,…] -> status reply".</summary>
		public string Log { get { lock (log) return log.ToString(); } }

		/// <summary>The state as the server last saved it: players by ca_uid, the devices' accounts…</summary>
		public JsonObject State => JsonNode.Parse(File.ReadAllText(StateFile)).AsObject();

		/// <summary>Sends commands as the client does (form field "commands") and returns the reply.</summary>
		public string Post(string commands)
		{
			using var http = new HttpClient();
			var form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("commands", commands) });
			return http.PostAsync(Url, form).Result.Content.ReadAsStringAsync().Result;
		}

		public void Dispose()
		{
			try
			{
				process.StandardInput.Close();
			}
			catch (IOException) { }
			if (!process.WaitForExit(10000))
				process.Kill(true);
			process.Dispose();
		}
	}
}
