/*
 * Builds a procedural mesh of a thick-walled open tube: a flat ring at the bottom (y = 0), another
 * at the top (y = height), an outer wall and an inner wall. Generate fills vertices, normals and
 * UVs section by section in that order, with nbSides+1 vertex pairs in each section. It then
 * stitches 4 × nbSides quads from those pairs. TestGenerate runs Generate with the component's
 * fields and hands the result to a MeshFilter. In each radius pair, the first value is the centre
 * radius and the second is the wall thickness: the inner edge is r1 - r2/2 and the outer edge is
 * r1 + r2/2.
 */
using AdvancedInspector;
using UnityEngine;

public class TubeGenerator : MonoBehaviour
{
    private Mesh generated;

    public float height = 1;
    public int nbSides = 24;

    /// <summary>
    /// With the defaults 0.5 and 0.15, the wall spans radius 0.425 to 0.575.
    /// </summary>
    public float bottomRadius1 = 0.5f;
    public float bottomRadius2 = 0.15f;

    public float topRadius1 = 0.5f;
    public float topRadius2 = 0.15f;

    /// <summary>
    /// Builds a new Mesh from the serialized fields, with rotationOffset left at its default. The
    /// mesh is assigned to filter.mesh only when a MeshFilter is present, and each call creates
    /// another Mesh.
    /// </summary>
    [Inspect]
    public void TestGenerate()
    {
        generated = Generate(height, nbSides, bottomRadius1, bottomRadius2, topRadius1, topRadius2);
        var filter = GetComponent<MeshFilter>();
        if (filter != null)
        {
            filter.mesh = generated;
        }
    }

    /// <summary>
    /// rotationOffset shifts every angle by that fraction of one segment, so the default 0.5 places
    /// vertices halfway between whole-segment angles.
    /// </summary>
    public static Mesh Generate(float height = 1, int nbSides = 24, float bottomRadius1 = 0.5f, float bottomRadius2 = 0.15f, float topRadius1 = 0.5f, float topRadius2 = 0.15f, float rotationOffset = 0.5f)
    {
        var mesh = new Mesh();
        mesh.Clear();
        // Each section stores nbSides+1 pairs, where the extra pair repeats angle 0 so the seam
        // can carry a texture coordinate of 1 instead of wrapping to 0. For nbSides 24, that is 50
        // vertices per section and 200 in all.
        var baseVertexCount = nbSides * 2 + 2;
        var topVertexCount = nbSides * 2 + 2;
        var sideVertexCount = baseVertexCount + topVertexCount;

        var vertices = new Vector3[baseVertexCount * 2 + topVertexCount * 2];

        var idx = 0;

        var fullCircle = Mathf.PI * 2;

        var indexClamp = 0;

        // Bottom ring at y = 0: the even index is the inner edge and the odd index is the outer
        // edge.
        for (; idx < baseVertexCount; idx += 2)
        {
            // On the last pass the angle index wraps back to 0, producing the seam duplicate. The
            // UV loops below do not wrap, so that duplicate gets 1.
            indexClamp = indexClamp == nbSides ? 0 : indexClamp;
            // The float offset makes this a float division: for nbSides 24, index 0 and offset
            // 0.5, t = 0.5/24 × 2π ≈ 0.131 rad (7.5°).
            var t = ((indexClamp++ + rotationOffset) / nbSides) * fullCircle;
            var x = Mathf.Cos(t);
            var z = Mathf.Sin(t);

            vertices[idx] = new Vector3(x * (bottomRadius1 - bottomRadius2 * 0.5f), 0, z * (bottomRadius1 - bottomRadius2 * 0.5f));
            vertices[idx + 1] = new Vector3(x * (bottomRadius1 + bottomRadius2 * 0.5f), 0, z * (bottomRadius1 + bottomRadius2 * 0.5f));
        }

        indexClamp = 0;

        // Top ring at y = height, in the same inner-then-outer order as the bottom.
        for (; idx < baseVertexCount * 2; idx += 2)
        {
            indexClamp = indexClamp == nbSides ? 0 : indexClamp;
            var t = ((indexClamp++ + rotationOffset) / nbSides) * fullCircle;
            var x = Mathf.Cos(t);
            var z = Mathf.Sin(t);

            vertices[idx] = new Vector3(x * (topRadius1 - topRadius2 * 0.5f), height, z * (topRadius1 - topRadius2 * 0.5f));
            vertices[idx + 1] = new Vector3(x * (topRadius1 + topRadius2 * 0.5f), height, z * (topRadius1 + topRadius2 * 0.5f));
        }

        indexClamp = 0;

        // Outer wall: each pair is the top, then the bottom, of the outer edge. The wall has its
        // own vertices rather than sharing the ring ones, so it can carry radial normals.
        for (; idx < baseVertexCount * 2 + topVertexCount; idx += 2)
        {
            indexClamp = indexClamp == nbSides ? 0 : indexClamp;
            var t = ((indexClamp++ + rotationOffset) / nbSides) * fullCircle;
            var x = Mathf.Cos(t);
            var z = Mathf.Sin(t);

            vertices[idx] = new Vector3(x * (topRadius1 + topRadius2 * 0.5f), height, z * (topRadius1 + topRadius2 * 0.5f));
            vertices[idx + 1] = new Vector3(x * (bottomRadius1 + bottomRadius2 * 0.5f), 0, z * (bottomRadius1 + bottomRadius2 * 0.5f));
        }

        indexClamp = 0;

        // Inner wall, in the same top-then-bottom order, at the inner edge.
        for (; idx < vertices.Length; idx += 2)
        {
            indexClamp = indexClamp == nbSides ? 0 : indexClamp;
            var t = ((indexClamp++ + rotationOffset) / nbSides) * fullCircle;
            var x = Mathf.Cos(t);
            var z = Mathf.Sin(t);

            vertices[idx] = new Vector3(x * (topRadius1 - topRadius2 * 0.5f), height, z * (topRadius1 - topRadius2 * 0.5f));
            vertices[idx + 1] = new Vector3(x * (bottomRadius1 - bottomRadius2 * 0.5f), 0, z * (bottomRadius1 - bottomRadius2 * 0.5f));
        }

        // Caps get flat normals. Walls get the radial direction at their angle, pointing outward
        // on the outer wall and inward on the inner wall, and both members of a pair share it.
        var normales = new Vector3[vertices.Length];
        idx = 0;

        for (; idx < baseVertexCount; idx++)
        {
            normales[idx] = Vector3.down;
        }

        for (; idx < baseVertexCount * 2; idx++)
        {
            normales[idx] = Vector3.up;
        }

        indexClamp = 0;
        for (; idx < baseVertexCount * 2 + topVertexCount; idx += 2)
        {
            indexClamp = indexClamp == nbSides ? 0 : indexClamp;
            var t = ((indexClamp++ + rotationOffset) / nbSides) * fullCircle;
            normales[idx] = new Vector3(Mathf.Cos(t), 0, Mathf.Sin(t));
            normales[idx + 1] = normales[idx];
        }

        indexClamp = 0;
        for (; idx < vertices.Length; idx += 2)
        {
            indexClamp = indexClamp == nbSides ? 0 : indexClamp;
            var t = ((indexClamp++ + rotationOffset) / nbSides) * fullCircle;
            normales[idx] = -new Vector3(Mathf.Cos(t), 0, Mathf.Sin(t));
            normales[idx + 1] = normales[idx];
        }

        var uvs = new Vector2[vertices.Length];

        idx = 0;

        indexClamp = 0;
        // Cap UVs: the value named u goes in the second coordinate and climbs from 0 to 1 as
        // k/nbSides around the ring. The first coordinate separates the inner edge (0) from the
        // outer edge (1).
        for (; idx < baseVertexCount;)
        {
            var u = (float)(indexClamp++) / nbSides;
            uvs[idx++] = new Vector2(0, u);
            uvs[idx++] = new Vector2(1, u);
        }

        indexClamp = 0;
        for (; idx < baseVertexCount * 2;)
        {
            var u = (float)(indexClamp++) / nbSides;
            uvs[idx++] = new Vector2(0, u);
            uvs[idx++] = new Vector2(1, u);
        }

        indexClamp = 0;

        // Wall UVs swap the axes: the first coordinate runs from 0 to 1 around the tube, and the
        // second is 0 for the top vertex and 1 for the bottom.
        for (; idx < baseVertexCount * 2 + topVertexCount;)
        {
            var v = (float)(indexClamp++) / nbSides;
            uvs[idx++] = new Vector2(v, 0);
            uvs[idx++] = new Vector2(v, 1);
        }

        indexClamp = 0;
        for (; idx < vertices.Length;)
        {
            var v = (float)(indexClamp++) / nbSides;
            uvs[idx++] = new Vector2(v, 0);
            uvs[idx++] = new Vector2(v, 1);
        }

        // Each side has four quads (bottom, top, outer, inner) of two triangles each, so nbSides
        // 24 gives 96 quads and 576 indices.
        var nbQuads = nbSides * 4;
        var nbTriangles = nbQuads * 2;
        var nbIndices = nbTriangles * 3;

        var indices = new int[nbIndices];

        var indicesIndex = 0;
        indexClamp = 0;
        // Quad k joins pair k (bl, bl+1) to pair k+1 (br, br+1). The bottom ring uses the reverse
        // of the top's winding, pairing with its opposite normal.
        for (; indexClamp < nbSides; indexClamp++)
        {
            var bl = indexClamp * 2;
            var br = indexClamp * 2 + 2;

            indices[indicesIndex++] = br + 1;
            indices[indicesIndex++] = br;
            indices[indicesIndex++] = bl;

            indices[indicesIndex++] = bl + 1;
            indices[indicesIndex++] = br + 1;
            indices[indicesIndex++] = bl;
        }

        // k continues from nbSides, so the +2 skips the seam pair that ends the previous section:
        // k = nbSides gives bl = 2·nbSides+2, the first top vertex.
        for (; indexClamp < nbSides * 2; indexClamp++)
        {
            var bl = indexClamp * 2 + 2;
            var br = indexClamp * 2 + 4;

            indices[indicesIndex++] = bl;
            indices[indicesIndex++] = br;
            indices[indicesIndex++] = br + 1;

            indices[indicesIndex++] = bl;
            indices[indicesIndex++] = br + 1;
            indices[indicesIndex++] = bl + 1;
        }

        // +4 skips the two seam pairs that come before the outer wall.
        for (; indexClamp < nbSides * 3; indexClamp++)
        {
            var bl = indexClamp * 2 + 4;
            var br = indexClamp * 2 + 6;

            indices[indicesIndex++] = bl;
            indices[indicesIndex++] = br;
            indices[indicesIndex++] = br + 1;

            indices[indicesIndex++] = bl;
            indices[indicesIndex++] = br + 1;
            indices[indicesIndex++] = bl + 1;
        }

        // +6 skips three seam pairs. The inner wall reuses the bottom's winding, which is reversed
        // from the outer wall's, just as its normals face the other way.
        for (; indexClamp < nbSides * 4; indexClamp++)
        {
            var bl = indexClamp * 2 + 6;
            var br = indexClamp * 2 + 8;

            indices[indicesIndex++] = br + 1;
            indices[indicesIndex++] = br;
            indices[indicesIndex++] = bl;

            indices[indicesIndex++] = bl + 1;
            indices[indicesIndex++] = br + 1;
            indices[indicesIndex++] = bl;
        }

        mesh.vertices = vertices;
        mesh.normals = normales;
        mesh.uv = uvs;
        mesh.triangles = indices;
        mesh.RecalculateBounds();

        return mesh;
    }
}
