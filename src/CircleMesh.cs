/*
 * Serializable holder of a mesh and three two-dimensional grids of front, rear and top meshes;
 * name reads the mesh's name.
 */
using UnityEngine;
using System;

[Serializable]
public class CircleMesh : UnityEngine.Object {
	public Mesh mesh;
    public Mesh[,] frontParts = null;
    public Mesh[,] rearParts = null;
    public Mesh[,] topParts = null;

    public String name { get{ return mesh.name; } }
}
