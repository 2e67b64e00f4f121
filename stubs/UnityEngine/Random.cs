// Stand-in for UnityEngine.Random: one seeded generator shared by all calls.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int currentSeed;
		static System.Random rng = new System.Random(0);

		public static int seed
		{
			get { return currentSeed; }
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			currentSeed = seed;
			rng = new System.Random(seed);
		}

		// Max is exclusive; returns min when max <= min.
		public static int Range(int min, int max)
		{
			return max <= min ? min : rng.Next(min, max);
		}

		// Both ends inclusive.
		public static float Range(float min, float max)
		{
			return (float)(min + (max - min) * Unit());
		}

		public static float value { get { return (float)Unit(); } }

		// Next(int.MaxValue) tops out at int.MaxValue - 1, so this reaches 1.0.
		static double Unit()
		{
			return rng.Next(int.MaxValue) / (double)(int.MaxValue - 1);
		}
	}
}
