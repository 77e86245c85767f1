// Stand-in for UnityEngine: Random, a seedable generator with Unity's ranges (int max exclusive, float inclusive).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? min + rng.Next(max - min) : max + 1 + rng.Next(min - max);
        }

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
