// Stand-in for UnityEngine.Random (Unity is not on this machine): a seedable generator (System.Random behind it).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Draws all values from one shared System.Random that InitState replaces; a seed repeats its
	/// sequence here but gives other numbers than in Unity.
	/// </summary>
	public static class Random
	{
		static int s_Seed = Environment.TickCount;
		static System.Random s_Random = new System.Random(s_Seed);

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_Random = new System.Random(seed);
		}

		[Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		// In [0, 1], both ends included.
		static float Value01()
		{
			return (float)(s_Random.Next() / (double)(int.MaxValue - 1));
		}

		static int NextInt(long count)
		{
			return (int)(s_Random.NextDouble() * count);
		}

		public static float value => Value01();

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * Value01();

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) return minInclusive;
			if (maxExclusive > minInclusive) return minInclusive + NextInt((long)maxExclusive - minInclusive);
			return maxExclusive + 1 + NextInt((long)minInclusive - maxExclusive);
		}

		public static Quaternion rotation
		{
			get
			{
				float u1 = Value01(), u2 = Value01() * Mathf.PI * 2f, u3 = Value01() * Mathf.PI * 2f;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}
	}
}
