/*
 * Builds a TripleSideObject on first access of references, from this transform and the mesh
 * filters on the front, top and rear children, then reuses it.
 */
using UnityEngine;
public class TripleSideComponent : MonoBehaviour
{
    public Transform front;
    public Transform rear;
    public Transform top;
    private TripleSideObject _references = null;
    public TripleSideObject references
    {
        get
        {
            if (_references == null)
            {
                _references = new TripleSideObject(transform, front.GetComponent<MeshFilter>(), top.GetComponent<MeshFilter>(), rear.GetComponent<MeshFilter>());
            }
            return _references;
        }
    }
}
