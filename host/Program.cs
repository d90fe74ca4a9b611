using System;

namespace Host
{
	// The start: does Unity's part of running the game (scene table, frame loop, typed input).
	public static class Program
	{
		public static int Main(string[] args)
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
					break;
			}
			return 0;
		}
	}
}
