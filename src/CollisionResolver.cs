using UnityEngine;

/// <summary>
/// Geometry of the ring: columns (steps) are angleStep degrees wide and centred on -step*angleStep
/// degrees round the Y axis (the angle of (cos, sin) in x and z, as MotionControl places the runner;
/// steps count the other way, as the pieces are turned), at the level's radius; heights count in
/// blocks.
/// </summary>
public partial class CollisionResolver
{
    static Level level
    {
        get { return Singleton<Level, DestroyOnLoad>.Instance; }
    }

    /// <summary>
    /// Wraps a step onto the ring, e.g. -1 gives circleSteps-1.
    /// </summary>
    public static int normalizeStep(int step)
    {
        return Beldera.CaMath.mod(step, level.circleSteps);
    }

    /// <summary>
    /// Number of columns between two steps the shorter way round the ring.
    /// </summary>
    public static int DeltaStep(int from, int to)
    {
        int delta = normalizeStep(to - from);
        return Mathf.Min(delta, level.circleSteps - delta);
    }

    public static float getPositionAngle(int step)
    {
        return -step * level.angleStep;
    }

    /// <summary>
    /// Angle round the Y axis of a world position, in [0, 360), the inverse of toWorldPos.
    /// </summary>
    public static float getPositionAngle(Vector3 position)
    {
        float angle = Mathf.Atan2(position.z, position.x) * Mathf.Rad2Deg;
        return Mathf.Repeat(angle, 360f);
    }

    public static Vector3 toWorldPos(float angle, float height)
    {
        return toWorldPos(angle, height, level.radius);
    }

    public static Vector3 toWorldPos(float angle, float height, float radius)
    {
        return Quaternion.Euler(0, -angle, 0) * new Vector3(radius, height, 0);
    }

    /// <summary>
    /// The column an angle falls in.
    /// </summary>
    public static int getStep(float angle)
    {
        return normalizeStep(-Mathf.RoundToInt(angle / level.angleStep));
    }

    /// <summary>
    /// Where in its column an angle lies, 0 at the column's lower edge and 1 at its upper edge; with
    /// a negative direction it is counted from the upper edge.
    /// </summary>
    public static float getStepPosition(float angle, float direction = 1)
    {
        float position = angle / level.angleStep - Mathf.Round(angle / level.angleStep) + 0.5f;
        return Mathf.Cos(direction * Mathf.Deg2Rad) < 0 ? 1 - position : position;
    }

    /// <summary>
    /// The block row a height is in.
    /// </summary>
    public static int heightToStepHeight(float height)
    {
        return Mathf.FloorToInt(height / level.blockHeight);
    }

    /// <summary>
    /// Degrees of the ring per unit of length along it.
    /// </summary>
    public static float lengthToAngle
    {
        get { return Mathf.Rad2Deg / level.radius; }
    }

    public static float angleToLength
    {
        get { return level.radius * Mathf.Deg2Rad; }
    }
}
