/*
 * Value snapshot of a Transform's world position, world rotation and local scale. store captures
 * these from a Transform, and restore writes them back, possibly onto a different Transform. Zero
 * gives the origin, unit scale and identity rotation.
 */
using UnityEngine;

[System.Serializable]
public struct TransformData
{
    public static TransformData Zero { get { return new TransformData(Vector3.zero, Vector3.one, Quaternion.identity); } }

    public Vector3 position, scale;
    public Quaternion rotation;

    private TransformData(Transform tr)
    {
        position = tr.position;
        rotation = tr.rotation;
        // Scale is local while position and rotation are world-space, so restoring under a parent
        // with a different scale changes the world size.
        scale = tr.localScale;
    }
    public TransformData(Vector3 position, Vector3 scale, Quaternion rotation)
    {
        this.position = position;
        this.scale = scale;
        this.rotation = rotation;
    }

    public static TransformData store(Transform transform)
    {
        return new TransformData(transform);
    }

    public void restore(Transform toTransform)
    {
        toTransform.position = position;
        toTransform.rotation = rotation;
        toTransform.localScale = scale;
    }
}
