using System;
using UnityEngine;

/// <summary>
/// The runner's side of the resolver: which cells of the ring are solid (the landed columns of the
/// terrain and the lowest falling piece of each column), distances to them, and the alignment that
/// pushes a body point out of them (up onto a top, down from under a falling piece, or sideways back
/// to the edge of its step).
/// </summary>
public partial class CollisionResolver : MonoBehaviour
{
    /// <summary>How a point was (or may be) corrected: all is none / any, horizontalActive sideways,
    /// vertical up onto a top, verticalActive down from under a falling piece, diagonal up and sideways.</summary>
    public enum mode { all, vertical, verticalActive, horizontalActive, diagonal }

    /// <summary>Where the body is: the side a point is pushed back to.</summary>
    public struct CorrectionDirection
    {
        public float angle;
        public float height;
    }

    [Serializable]
    public struct CorrectedData
    {
        public mode mode;
        public int step;
        public Vector3 originalPosition;
        public Vector3 correctedPosition;
        public bool corrected;
        public float posAngle;
    }

    /// <summary>A point less than this below a top is pushed up onto it rather than sideways.</summary>
    public float stepUpTolerance = 0.5f;

    TerrainGenerator Terrain { get { return Level.Instance.terrain; } }

    /// <summary>Puts a position back onto the ring's circle at its angle and height.</summary>
    public static Vector3 normalizePoistion(Vector3 position)
    {
        return toWorldPos(getPositionAngle(position), position.y);
    }

    /// <summary>The lowest falling piece of a column, with its bottom and top there.</summary>
    PartHandler fallingAt(int step, out float bottom, out float top)
    {
        bottom = top = 0;
        var columns = Terrain.activeColumns.activeFallings;
        PartHandler handler = columns == null ? null : columns[step].Peek();
        if (handler == null) return null;
        int dx = normalizeStep(step - handler.position);
        bottom = handler.part.shapes[handler.rotation][dx] + handler.transform.position.y;
        top = handler.part.heights[handler.rotation][dx] + handler.transform.position.y;
        return handler;
    }

    float landedTop(int step)
    {
        return Terrain.stayTerrain[step] * Level.Instance.blockHeight;
    }

    /// <summary>The highest solid top of a column at or below y.</summary>
    float surfaceBelow(int step, float y)
    {
        float bottom, top;
        float surface = landedTop(step);
        if (fallingAt(step, out bottom, out top) != null && top <= y + 0.001f && top > surface) surface = top;
        return surface;
    }

    /// <summary>Whether the column is solid at height y; active when it is a falling piece.</summary>
    bool solidAt(int step, float y, out float bottom, out float top, out bool active)
    {
        active = false;
        bottom = float.MinValue;
        top = landedTop(step);
        if (y < top) return true;
        float fb, ft;
        if (fallingAt(step, out fb, out ft) != null && fb <= y && y < ft)
        {
            bottom = fb;
            top = ft;
            active = true;
            return true;
        }
        return false;
    }

    public bool isOnTerrain(int step, int floor)
    {
        return heightToStepHeight(surfaceBelow(step, floor * Level.Instance.blockHeight + 0.5f)) == floor;
    }

    public bool isInTerrain(int step, int height)
    {
        float bottom, top;
        bool active;
        return solidAt(step, (height + 0.5f) * Level.Instance.blockHeight, out bottom, out top, out active);
    }

    public bool isInTerrain(Vector3 position)
    {
        float bottom, top;
        bool active;
        return solidAt(getStep(getPositionAngle(position)), position.y, out bottom, out top, out active);
    }

    public bool isInFallingTerrain(int step, float height)
    {
        float bottom, top;
        return fallingAt(step, out bottom, out top) != null && bottom <= height && height < top;
    }

    /// <summary>Height of y above the solid top below it in the column (negative inside terrain).</summary>
    public float getVDistanceFromTerrain(float y, int step)
    {
        return y - surfaceBelow(step, y);
    }

    /// <summary>
    /// Aligns a position that may be inside terrain, as alignPosition2 does, and reports the angle,
    /// step, step position, floor and mode of the result. In flow mode the position is kept.
    /// </summary>
    public Vector3 alignPosition(Vector3 position, Vector3 from, mode forceMode, out float angle, out int step,
        out float stepPosition, out int height, out mode usedMode, bool flow)
    {
        Vector3 result = position;
        usedMode = mode.all;
        if (!flow)
        {
            var data = alignPosition2(position, new CorrectedData { correctedPosition = from },
                new CorrectionDirection { angle = getPositionAngle(from), height = from.y }, forceMode);
            result = data.correctedPosition;
            usedMode = data.mode;
        }
        angle = getPositionAngle(result);
        step = getStep(angle);
        stepPosition = getStepPosition(angle, 0);
        height = heightToStepHeight(result.y);
        return result;
    }

    /// <summary>
    /// Pushes a target point out of terrain: under a falling piece while the body is below its
    /// bottom it goes down (verticalActive); near a top it goes up (vertical); else (or when only
    /// horizontal is allowed) back to the edge of its step on the body's side (horizontalActive),
    /// and up onto that neighbour if it is solid too (diagonal). A point in free space is kept.
    /// </summary>
    public CorrectedData alignPosition2(Vector3 target, CorrectedData last, CorrectionDirection direction, mode forceMode)
    {
        var data = new CorrectedData { originalPosition = target, correctedPosition = target, mode = mode.all };
        float angle = getPositionAngle(target);
        int step = getStep(angle);
        float bottom, top;
        bool active;
        if (solidAt(step, target.y, out bottom, out top, out active))
        {
            data.corrected = true;
            if (forceMode != mode.horizontalActive && active && direction.height < bottom)
            {
                data.correctedPosition.y = bottom;
                data.mode = mode.verticalActive;
            }
            else if (forceMode != mode.horizontalActive && top - target.y <= stepUpTolerance)
            {
                data.correctedPosition.y = top;
                data.mode = mode.vertical;
            }
            else
            {
                float side = Mathf.Sign(Mathf.DeltaAngle(getPositionAngle(step), direction.angle));
                float edge = getPositionAngle(step) + side * 0.51f * lengthToAngle;
                float y = target.y;
                int neighbour = getStep(edge);
                data.mode = mode.horizontalActive;
                if (solidAt(neighbour, y, out bottom, out top, out active) && forceMode != mode.horizontalActive)
                {
                    y = top;
                    data.mode = mode.diagonal;
                }
                data.correctedPosition = toWorldPos(edge, y);
            }
        }
        data.posAngle = getPositionAngle(data.correctedPosition);
        data.step = getStep(data.posAngle);
        return data;
    }
}
