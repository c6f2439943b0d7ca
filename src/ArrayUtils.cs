/// <summary>
/// Small helpers for arrays.
/// </summary>
public static partial class ArrayUtils
{
    public static bool Contains(int[] array, int value)
    {
        return System.Array.IndexOf(array, value) >= 0;
    }
}
