using UnityEngine;

public static class MathExtension
{
    /// <summary>
    /// Packs two ints into one long: a in the high half, b in the low half.
    /// </summary>
    public static long Int32Combine(int a, int b)
    {
        return ((long)a << 32) | (uint)b;
    }

    /// <summary>
    /// A random index below count other than current; 0 when count is 1 or less. A current
    /// outside the range excludes nothing.
    /// </summary>
    public static int AnotherRandom(int count, int current)
    {
        if (count <= 1)
        {
            return 0;
        }
        if (current < 0 || current >= count)
        {
            return Random.Range(0, count);
        }
        var next = Random.Range(0, count - 1);
        return next >= current ? next + 1 : next;
    }
}
