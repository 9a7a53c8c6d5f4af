using System;

/// <summary>
/// The game's seeded generator. Its whole state is the seed, which every draw advances, so a seed
/// read now and set again later repeats the numbers drawn from that point. Every draw is announced
/// through OnNext with the stack trace of its caller (ReplayManager collects them during playback).
/// </summary>
public static class Random
{
    public static int seed = Environment.TickCount;

    public static event Action<float, string> OnNext;

    /// <summary>
    /// A number from 0 (included) to 1 (excluded).
    /// </summary>
    public static float value
    {
        get { return Next(); }
    }

    public static float Range(float _min, float _max)
    {
        return _min + (_max - _min) * Next();
    }

    /// <summary>
    /// From _min up to _max, _max excluded; _min when the range is empty.
    /// </summary>
    public static int Range(int _min, int _max)
    {
        return _min + (int)((_max - _min) * (double)Next());
    }

    private static float Next()
    {
        // A linear congruential step; the top 24 bits of the new state make the number.
        seed = unchecked(seed * 1664525 + 1013904223);
        float next = ((uint)seed >> 8) / 16777216f;
        if (OnNext != null)
            OnNext(next, Environment.StackTrace);
        return next;
    }
}
