using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
	// The start: does Unity's part of running the game (scene table, frame loop at about 60 frames a second, typed input).
	// Usage: Host [--data <folder>] [--server <url>] [--fast]   (commands one a line on standard input; see Session)
	// --server points the game at another game-server stand-in than its setting; --fast runs frames back to back.
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = "userdata", server = null;
			bool fast = Array.IndexOf(args, "--fast") >= 0;
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--data")
					data = args[i + 1];
				else if (args[i] == "--server")
					server = args[i + 1].TrimEnd('/') + "/";
			if (server != null)
				NetworkManager.ServerSetting.Current = new NetworkManager.ServerSetting { serverURL = server, verifyURL = server + "blank.html", ipApiURL = server + "ip-api/json" };

			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true };

			SynchronizationContext.SetSynchronizationContext(Engine.MainContext);
			var session = new Session(data) { RealTime = !fast };
			reader.Start();
			while (!session.Quit)
			{
				session.Tick();
				while (!session.Quit && lines.TryTake(out string line))
					Console.Out.Write(session.Run(line));
				if (lines.IsCompleted)
					Engine.Quit();
				if (!fast)
					Thread.Sleep(TimeSpan.FromSeconds(Engine.FrameTime));
			}
			Console.Out.Flush();
			return 0;
		}
	}
}
