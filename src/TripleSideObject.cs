using Beldera;
using UnityEngine;

/// <summary>
/// A ring segment drawn as three meshes: the front (on the object itself), the top and the rear
/// (on its children).
/// </summary>
public class TripleSideObject
{
    public Transform transform;
    public MeshFilter front;
    public MeshFilter top;
    public MeshFilter rear;

    public TripleSideObject(Transform transform, MeshFilter front, MeshFilter top, MeshFilter rear)
    {
        this.transform = transform;
        this.front = front;
        this.top = top;
        this.rear = rear;
    }

    /// <summary>
    /// Makes the segment's objects at the given transform; with copyMeshes each side gets its own
    /// copy of the mesh, so it can be coloured on its own.
    /// </summary>
    public static TripleSideObject Build(TransformData data, Mesh front, Mesh rear, Mesh top, string name, bool copyMeshes)
    {
        GameObject root = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
        data.restore(root.transform);
        GameObject topObject = new GameObject(name + " top", typeof(MeshFilter), typeof(MeshRenderer));
        topObject.transform.SetParent(root.transform, false);
        GameObject rearObject = new GameObject(name + " rear", typeof(MeshFilter), typeof(MeshRenderer));
        rearObject.transform.SetParent(root.transform, false);

        var result = new TripleSideObject(root.transform, root.GetComponent<MeshFilter>(), topObject.GetComponent<MeshFilter>(), rearObject.GetComponent<MeshFilter>());
        result.front.sharedMesh = copyMeshes ? front.copyMesh() : front;
        result.top.sharedMesh = copyMeshes ? top.copyMesh() : top;
        result.rear.sharedMesh = copyMeshes ? rear.copyMesh() : rear;
        return result;
    }

    /// <summary>
    /// Merges the sides of all segments, each placed as it stands under its parent: [front, top, rear].
    /// </summary>
    public static Mesh[] CombineMesh(TripleSideObject[] objects)
    {
        var front = new CombineInstance[objects.Length];
        var top = new CombineInstance[objects.Length];
        var rear = new CombineInstance[objects.Length];
        for (int i = 0; i < objects.Length; i++)
        {
            Matrix4x4 toParent = objects[i].transform.parent == null ? Matrix4x4.identity : objects[i].transform.parent.worldToLocalMatrix;
            front[i] = new CombineInstance { mesh = objects[i].front.sharedMesh, transform = toParent * objects[i].front.transform.localToWorldMatrix };
            top[i] = new CombineInstance { mesh = objects[i].top.sharedMesh, transform = toParent * objects[i].top.transform.localToWorldMatrix };
            rear[i] = new CombineInstance { mesh = objects[i].rear.sharedMesh, transform = toParent * objects[i].rear.transform.localToWorldMatrix };
        }
        var merged = new Mesh[] { new Mesh(), new Mesh(), new Mesh() };
        merged[0].CombineMeshes(front);
        merged[1].CombineMeshes(top);
        merged[2].CombineMeshes(rear);
        return merged;
    }

    public void updateMesh(Mesh[] merged)
    {
        front.sharedMesh = merged[0];
        top.sharedMesh = merged[1];
        rear.sharedMesh = merged[2];
    }

    public void SetActive(bool active)
    {
        transform.gameObject.SetActive(active);
    }

    public void setVisibility(bool showFront, bool showTop, bool showRear)
    {
        front.GetComponent<MeshRenderer>().enabled = showFront;
        top.GetComponent<MeshRenderer>().enabled = showTop;
        rear.GetComponent<MeshRenderer>().enabled = showRear;
    }
}
