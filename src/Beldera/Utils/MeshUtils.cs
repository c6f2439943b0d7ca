using UnityEngine;

namespace Beldera
{
    public static class MeshUtils
    {
        /// <summary>
        /// Gives every vertex the colour; the shaders read it as a choice of the scene's cube colours.
        /// </summary>
        public static Mesh SetVertexColor(this Mesh mesh, Color color)
        {
            Color[] colors = new Color[mesh.vertices.Length];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = color;
            mesh.colors = colors;
            return mesh;
        }

        /// <summary>
        /// One of the four vertex colours the shape meshes use: red and green each 0 or 1, blue 1.
        /// </summary>
        public static Color GetRandomZeroOneColor()
        {
            return new Color(Random.Range(0, 2), Random.Range(0, 2), 1);
        }

        public static Mesh copyMesh(this Mesh mesh)
        {
            Mesh copy = new Mesh();
            copy.name = mesh.name;
            copy.vertices = (Vector3[])mesh.vertices.Clone();
            copy.normals = (Vector3[])mesh.normals.Clone();
            copy.uv = (Vector2[])mesh.uv.Clone();
            copy.colors = (Color[])mesh.colors.Clone();
            copy.triangles = (int[])mesh.triangles.Clone();
            return copy;
        }
    }
}
