/// <summary>
/// Which faces of a ring segment to build.
/// </summary>
public struct SideMask
{
    /// <summary>
    /// Each flag selects one face. The default struct has all six false and selects none.
    /// </summary>
    public bool front, back, bottom, left, right, top;

    /// <summary>
    /// Each property returns a new value with only its own face set, or all six for All. More faces
    /// can be added by setting fields on the returned copy.
    /// </summary>
    public static SideMask All { get { return new SideMask { front = true, back = true, bottom = true, left = true, right = true, top = true }; } }
    public static SideMask Front { get { return new SideMask { front = true }; } }
    public static SideMask Back { get { return new SideMask { back = true }; } }
    public static SideMask Bottom { get { return new SideMask { bottom = true }; } }
    public static SideMask Left { get { return new SideMask { left = true }; } }
    public static SideMask Right { get { return new SideMask { right = true }; } }
    public static SideMask Top { get { return new SideMask { top = true }; } }
}
