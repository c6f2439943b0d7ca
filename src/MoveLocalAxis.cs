/*
 * Moves the object by moveSpeed per second along its own rotated axes.
 */
using UnityEngine;

public class MoveLocalAxis : MonoBehaviour {
    public Vector3 moveSpeed;
    Transform tr;

    public void OnEnable()
    {
        tr = transform;
    }

    public void Update()
    {
        tr.position += tr.rotation * moveSpeed * Time.deltaTime;
    }
}
