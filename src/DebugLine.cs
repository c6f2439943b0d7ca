using UnityEngine;

/// <summary>
/// Debug graph: moves a marker to the frame time on x and ten times the tracked object's frame
/// movement on y.
/// </summary>
public class DebugLine : MonoBehaviour
{
    public Transform lajna;
    public Transform mc;

    public Vector3 lastpos;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (lajna == null)
        {
            // With no marker set, the component turns itself off, so Update stops running.
            enabled = false;
            return;
        }

        Vector3 diff = lastpos - (mc.position);
        lajna.position = new Vector3(Time.deltaTime, 10f * diff.magnitude, 0);
        lastpos = mc.position;
    }
}
