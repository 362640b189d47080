// Stand-in for the Unity engine's math helpers.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }
}
