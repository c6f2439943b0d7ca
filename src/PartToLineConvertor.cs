using UnityEngine;

/// <summary>
/// Keeps the ring's complete floor lines, lowest first; maxCompleteLine is the index of the highest
/// one, -1 while there is none.
/// </summary>
public class PartToLineConvertor : Singleton<PartToLineConvertor>
{
    public int maxCompleteLine = -1;
    public TripleSideObject[] lines = new TripleSideObject[0];

    /// <summary>
    /// Lowers the given line by step, in time with the ground.
    /// </summary>
    public void moveFinalLineDown(float step, int line)
    {
        if (line >= 0 && line < lines.Length)
        {
            lines[line].transform.localPosition -= Vector3.up * step;
        }
    }

    /// <summary>
    /// Snaps every line to a whole block row.
    /// </summary>
    public void alignLines()
    {
        foreach (var line in lines)
        {
            Vector3 p = line.transform.localPosition;
            line.transform.localPosition = new Vector3(p.x, Mathf.Round(p.y), p.z);
        }
    }
}
