// Stand-in for Unity's UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		// Integers: min inclusive, max exclusive (min when they are equal).
		public static int Range(int min, int max) => min == max ? min : min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
		// Floats: both ends inclusive.
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = rng.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)));
			}
		}
	}
}
