/*
 * Holds a point around the cylinder as an angle about the axis plus a height, together with the
 * step CollisionResolver gives that angle, and converts to and from world positions through
 * CollisionResolver.
 */
using UnityEngine;

[System.Serializable]
public struct RoundVector {
    public int step;
    public float height;
    public float posAngle;

    /// <summary>
    /// step is set only here; changing posAngle later leaves it as it was.
    /// </summary>
    public RoundVector (float posAngle, float height) {
        this.posAngle = posAngle;
        this.height = height;
        step = CollisionResolver.getStep(posAngle);
    }

    public static RoundVector FromVector (Vector3 position) {
        return new RoundVector(CollisionResolver.getPositionAngle(position), position.y);
    }

    public Vector3 GetVector () {
        return CollisionResolver.toWorldPos(posAngle, height);
    }

    /// <summary>
    /// Mathf.DeltaAngle goes the shorter way round, so angles 350 and 10 differ by 20 degrees
    /// before angleToLength scales them.
    /// </summary>
    public static float horizontalDistanceBetween (RoundVector v1, RoundVector v2) {
        return Mathf.DeltaAngle(v1.posAngle, v2.posAngle) * CollisionResolver.angleToLength;
    }
    
}
