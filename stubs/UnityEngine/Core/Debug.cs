// Stand-in for Unity's Debug: messages go to the console (warnings and errors to standard error).
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Tests may turn plain Log lines off; warnings and errors still print.</summary>
		public static bool LogEnabled = true;

		static void Write(LogType type, object message)
		{
			if (type == LogType.Log && !LogEnabled)
				return;
			if (type == LogType.Log)
				Console.Out.WriteLine(message);
			else
				Console.Error.WriteLine($"[{type}] {message}");
		}
		public static void Log(object message) => Write(LogType.Log, message);
		/// <summary>
		/// The context object is dropped here; Unity keeps it so the console can point at that
		/// object.
		/// </summary>
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogError(object message, Object context) => Write(LogType.Error, message);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
	}
}
