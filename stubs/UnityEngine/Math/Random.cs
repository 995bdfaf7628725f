// Stand-in for Unity's Random, written from the engine's public documentation.
using System;

namespace UnityEngine
{
    public static class Random
    {
        // One generator with a fixed default seed, so that runs repeat.
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // Inclusive: 0 and 1 can both come out.
        public static float value { get { return generator.Next(0x1000001) / (float)0x1000000; } }

        // The maximum is excluded; min is returned when both are equal.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return minInclusive <= maxExclusive ? generator.Next(minInclusive, maxExclusive) : generator.Next(maxExclusive + 1, minInclusive + 1);
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(value);
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
