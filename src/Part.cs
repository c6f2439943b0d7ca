using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A terrain piece in its four rotations. For rotation r and the piece's column c, shapes[r][c] is
/// the lowest block row of the column and heights[r][c] the row above its highest block, both from
/// the piece's base; vectors[r] are its cells as (column, row). Rotation r is the cells turned r
/// quarter turns, the same turn ArrayUtils.rotateArray gives the shape map.
/// </summary>
[Serializable]
public class Part
{
    public int id;
    public Mesh[] meshes;
    public int[][] shapes = new int[4][];
    public int[][] heights = new int[4][];
    public Vector2[][] vectors = new Vector2[4][];
    /// <summary>
    /// Per rotation, the front, rear and top face of each cell, indexed [column][row].
    /// </summary>
    public Mesh[][][] frontParts;
    public Mesh[][][] rearParts;
    public Mesh[][][] topParts;

    public Part(int id, Vector2[] cells, Mesh[] meshes, Mesh[][][] front, Mesh[][][] rear, Mesh[][][] top)
    {
        this.id = id;
        this.meshes = meshes;
        this.frontParts = front;
        this.rearParts = rear;
        this.topParts = top;

        Vector2[] rotated = cells;
        for (int r = 0; r < 4; r++)
        {
            vectors[r] = toOrigin(rotated);
            int width = 0;
            foreach (var cell in vectors[r])
                width = Mathf.Max(width, (int)cell.x + 1);
            shapes[r] = new int[width];
            heights[r] = new int[width];
            for (int c = 0; c < width; c++)
                shapes[r][c] = int.MaxValue;
            foreach (var cell in vectors[r])
            {
                int c = (int)cell.x, row = (int)cell.y;
                shapes[r][c] = Mathf.Min(shapes[r][c], row);
                heights[r][c] = Mathf.Max(heights[r][c], row + 1);
            }
            // A quarter turn: (column, row) becomes (-row, column).
            Vector2[] next = new Vector2[rotated.Length];
            for (int i = 0; i < rotated.Length; i++)
                next[i] = new Vector2(-rotated[i].y, rotated[i].x);
            rotated = next;
        }
    }

    /// <summary>
    /// Moves the cells so the lowest column and row are 0.
    /// </summary>
    static Vector2[] toOrigin(Vector2[] cells)
    {
        float minX = float.MaxValue, minY = float.MaxValue;
        foreach (var cell in cells)
        {
            minX = Mathf.Min(minX, cell.x);
            minY = Mathf.Min(minY, cell.y);
        }
        Vector2[] result = new Vector2[cells.Length];
        for (int i = 0; i < cells.Length; i++)
            result[i] = new Vector2(cells[i].x - minX, cells[i].y - minY);
        return result;
    }
}

/// <summary>
/// The piece catalogue by id.
/// </summary>
[Serializable]
public class PartDictionary : Dictionary<int, Part>
{
}

/// <summary>
/// A one-row piece of the catalogue, by part id.
/// </summary>
[Serializable]
public class FlatPart
{
    public int id;
}

/// <summary>
/// Box colliders of a piece per rotation: each block has its column and row (position) and its
/// width in columns and height in rows (size).
/// </summary>
[Serializable]
public class PartCollider
{
    public Rotation[] rotations = new Rotation[4];

    [Serializable]
    public class Rotation
    {
        public Block[] blocks;
    }

    [Serializable]
    public struct Block
    {
        public Vector2 position;
        public Vector2 size;
    }
}

[Serializable]
public class PartColliderDictionary : Dictionary<int, PartCollider>
{
}
