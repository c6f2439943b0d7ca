// Stand-in for the engine's meshes: Mesh keeps its arrays (vertices, normals, uv, colors, triangles)
// and combines transformed copies; MeshFilter holds one; CombineInstance is a mesh with its matrix.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];

        /// <summary>The box round the vertices, as the engine keeps it after the vertices change.</summary>
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                var b = new Bounds(vertices[0], Vector3.zero);
                foreach (var v in vertices) b.Encapsulate(v);
                return b;
            }
        }

        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
        public void SetNormals(List<Vector3> n) { normals = n.ToArray(); }
        public void SetUVs(int channel, List<Vector2> u) { uv = u.ToArray(); }
        public void SetTriangles(List<int> t, int submesh) { triangles = t.ToArray(); }
        public void RecalculateBounds() { }

        /// <summary>Appends each instance's mesh moved by its matrix; colours are kept when every part has them.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>();
            var c = new List<Color>(); var t = new List<int>();
            bool withColors = combine.Length > 0 && combine.All(ci => ci.mesh != null && ci.mesh.colors.Length == ci.mesh.vertices.Length);
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int start = v.Count;
                foreach (var p in ci.mesh.vertices) v.Add(ci.transform.MultiplyPoint3x4(p));
                foreach (var p in ci.mesh.normals) n.Add(ci.transform.MultiplyPoint3x4(p) - ci.transform.MultiplyPoint3x4(Vector3.zero));
                u.AddRange(ci.mesh.uv);
                if (withColors) c.AddRange(ci.mesh.colors);
                foreach (var i in ci.mesh.triangles) t.Add(start + i);
            }
            vertices = v.ToArray(); normals = n.ToArray(); uv = u.ToArray(); colors = c.ToArray(); triangles = t.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class MeshRenderer : Renderer { }
}
