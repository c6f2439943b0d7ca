namespace Beldera.Terrain
{
    /// <summary>
    /// How a terrain column's height is compared with its threshold.
    /// </summary>
    public enum ConditionMode
    {
        Equals,
        Greater,
        Less,
        NotEqual
    }
}
