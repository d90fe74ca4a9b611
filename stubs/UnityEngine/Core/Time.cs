// Stand-in for Unity's Time: follows the frames the engine steps (the wall clock in the host).
namespace UnityEngine
{
	public static class Time
	{
		const float maximumDeltaTime = 1f / 3f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; private set; }
		internal static float fixedTime;
		internal const float fixedDeltaTime = 0.02f;

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0;
			timeScale = 1;
			frameCount = 0;
		}
		// The app away (suspended): no frame runs, the real-time clock goes on.
		internal static void Sleep(float seconds) => realtimeSinceStartup += seconds;
		internal static void Advance(float realDelta)
		{
			frameCount++;
			unscaledDeltaTime = realDelta;
			realtimeSinceStartup += realDelta;
			deltaTime = System.Math.Min(realDelta, maximumDeltaTime) * timeScale;
			time += deltaTime;
		}
	}
}
