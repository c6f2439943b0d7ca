/*
 * Moves the menu camera smoothly between stored viewpoints. Each viewpoint is either an absolute
 * position or an offset from an anchor transform, and it aims at a look-at transform plus an
 * offset. Update damps the camera position and the aim point with separate velocities. Two editor
 * buttons work with the selected entry: one snaps the camera to it, and the other captures the
 * camera's current pose into it. DataChanged re-indexes the entries, refreshes their anchor
 * offsets and jumps to the entry chosen in the preview field.
 */
using UnityEngine;
using System.Collections;
using AdvancedInspector;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class MenuCameraPositioner : Singleton<MenuCameraPositioner>, IDataChanged {
    /// <summary>
    /// Index into cameras for the active viewpoint. Start, Update, both editor buttons and the
    /// gizmos all read cameras[id], so it must stay within the array's range.
    /// </summary>
    public int id;
    /// <summary>
    /// Holds an entry label in the "id - name" form built by preview(), and DataChanged matches it
    /// against each entry's ToString.
    /// </summary>
    [Restrict("preview")]
    public string previewCamera;
    public CameraTranform[] cameras;
    Camera cam;
    Transform camTr;
    /// <summary>
    /// SmoothDamp velocity state kept between frames: vel1 is for the camera position and vel2 is
    /// for the aim point.
    /// </summary>
    public Vector3 vel1, vel2;
    Vector3 targetPosition;
    public float smoothing = 0.5f;
    
    void Start()
    {
        // Seeds the damped aim point at the current target, so the first frames turn from there
        // and not from the zero vector.
        targetPosition = cameras[id].lookAt.position + cameras[id].lookAtOffset;
    }

    private System.Collections.IList preview()
    {
        Boo.Lang.List<string> list = new Boo.Lang.List<string>();
        for (int i = 0; i < cameras.Length; i++)
        {
            list.Add(cameras[i].ToString());
        }
        return list;
    }


	void OnEnable () {
        // With ExecuteInEditMode this also runs in the editor, so the editor buttons can use camTr
        // outside play mode.
        cam = GetComponent<Camera>();
        camTr = cam.transform;
    }

    public event GenericEventHandler OnDataChanged;
    void Update()
    {
        if (Application.isPlaying)
        {
            // An anchored viewpoint follows its anchor. For example, an anchor at (10,0,0) with
            // localPosition (0,2,-5) gives a target of (10,2,-5), and the target moves whenever
            // the anchor moves.
            if (cameras[id].anchor != null)
            {
                camTr.position = Vector3.SmoothDamp(camTr.position, cameras[id].localPosition + cameras[id].anchor.position, ref vel1, smoothing);
            }
            else
            {
                camTr.position = Vector3.SmoothDamp(camTr.position, cameras[id].position, ref vel1, smoothing);
            }
            // The aim point eases with its own velocity, so turning and moving settle
            // independently, each over roughly the smoothing time.
            targetPosition = Vector3.SmoothDamp(targetPosition, cameras[id].lookAt.position + cameras[id].lookAtOffset, ref vel2, smoothing);
            camTr.LookAt(targetPosition);
        }
    }

    /// <summary>
    /// Only the index changes here; the damping in Update carries the camera to the new viewpoint
    /// over the following frames.
    /// </summary>
    public void setCamera(int id)
    {
        this.id = id;
    }


    [InspectAttribute]
    void viewPosition()
    {
        // Snaps at once to the stored absolute position, ignoring any anchor, so the editor shows
        // the pose exactly as it was saved.
        camTr.position = cameras[id].position;
        camTr.LookAt(cameras[id].lookAt.position + cameras[id].lookAtOffset);
    }

    [InspectAttribute]
    void setPosition()
    {
        Vector3 euler = Quaternion.LookRotation(cameras[id].lookAt.position - camTr.position).eulerAngles;
        // The aim point is taken along the camera's forward direction, at the current distance to
        // lookAt. For example, a camera at the origin facing +Z with lookAt at (3,0,4) is 5 units
        // away, which gives the point (0,0,5) and a stored offset of (-3,0,1).
        Vector3 lookOffset = transform.position + transform.rotation * (Vector3.forward * Vector3.Distance(transform.position,cameras[id].lookAt.position));
        cameras[id].position = transform.position;
        cameras[id].lookAtOffset = lookOffset - cameras[id].lookAt.position;
        // Recomputes the anchor-relative offset, so anchored playback in Update reproduces the
        // position just captured.
        cameras[id].updateLocal(id);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // Yellow shows the stored aim point and cyan shows the current forward ray at the same
        // length; where they coincide, the stored aim matches the current view.
        Gizmos.DrawLine(transform.position, cameras[id].lookAt.position + cameras[id].lookAtOffset);
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position, transform.position + transform.rotation * (Vector3.forward * Vector3.Distance(transform.position, cameras[id].lookAt.position)));
    }

    /// <summary>
    /// Remembers the preview label last applied, so later data changes with the same selection do
    /// not snap the camera again.
    /// </summary>
    private string lastPreview = string.Empty;

    public void DataChanged()
    {
        // Renumbers every entry to its array index, so labels stay in step after entries are
        // reordered, and refreshes the anchor offsets.
        for(int i = 0; i < cameras.Length; i++)
        {
            cameras[i].updateLocal(i);
        }

        for (int i = 0; i < cameras.Length; i++)
        {
            Debug.Log("comapre " + cameras[i].ToString() + " to " + this.previewCamera);
            // Snaps only to the entry whose label matches the preview field, and only when that
            // selection differs from the one last applied.
            if (cameras[i].ToString().Equals(this.previewCamera) && !lastPreview.Equals(previewCamera))
            {
                lastPreview = previewCamera;
                this.id = i;
                viewPosition();
            }
        }

        
    }
}

[System.Serializable]
public class CameraTranform{
    [SerializeField,HideInInspector]
    public int id;
    public string name;
    public Vector3 position;
    public Vector3 lookAtOffset;
    public Transform lookAt;
    public Transform anchor;
    public Vector3 localPosition;

    public override string ToString()
    {
        return id + " - " + name;
    }

    public void updateLocal(int id)
    {
        // With no anchor, localPosition keeps its old value; only the id is updated.
        this.id = id;
        if (anchor != null)
        {
            localPosition = position-anchor.position;
        }
    }
    
}
