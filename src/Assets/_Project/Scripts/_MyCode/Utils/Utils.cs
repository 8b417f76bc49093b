// Small shared helpers: unit orientations, a fast square root and the battle's deterministic random numbers.
using System;

public static class Utils
{
    public enum Orientation
    {
        Or_N,
        Or_NE,
        Or_E,
        Or_SE,
        Or_S,
        Or_SW,
        Or_W,
        Or_NW
    }

    // Linear congruential generator, so that a battle replays the same numbers from the same seed.
    private static uint deterministicSeed = 1;

    public static void initDeterministicRandom(int seed)
    {
        deterministicSeed = (uint)seed;
    }

    // A number in [0, max).
    public static int genNextDeterministicRandNum(int max)
    {
        deterministicSeed = deterministicSeed * 1664525u + 1013904223u;
        if (max <= 0)
        {
            return 0;
        }
        return (int)((deterministicSeed >> 8) % (uint)max);
    }

    public static bool randBool()
    {
        return genNextDeterministicRandNum(2) == 1;
    }

    public static float fastSqrt(float value)
    {
        return (float)Math.Sqrt(value);
    }
}
