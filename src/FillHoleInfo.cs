/// Information about position on circle
/// position - first position of combo
/// size - number of positions from first (can overflow circle)
public struct FillHoleInfo {
    public int size;
    public int position;

    /// <summary>
    /// Size counts positions from the first one, so position plus size may wrap past the circle's
    /// end.
    /// </summary>
    public FillHoleInfo(int size, int position) {
        this.size = size;
        this.position = position;
    }
}
