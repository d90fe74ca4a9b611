using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
	// The start: does Unity's part of running the game (scene table, frame loop at about 60 frames a second, typed input).
	// Usage: Host [--data <folder>]   (commands one a line on standard input; see Session)
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = "userdata";
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--data")
					data = args[i + 1];

			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
					lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true };

			SynchronizationContext.SetSynchronizationContext(Engine.MainContext);
			var session = new Session(data) { RealTime = true };
			reader.Start();
			while (!session.Quit)
			{
				session.Tick();
				while (!session.Quit && lines.TryTake(out string line))
					Console.Out.Write(session.Run(line));
				if (lines.IsCompleted)
					Engine.Quit();
				Thread.Sleep(TimeSpan.FromSeconds(Engine.FrameTime));
			}
			Console.Out.Flush();
			return 0;
		}
	}
}
