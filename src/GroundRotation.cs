using UnityEngine;

/// <summary>
/// Keeps the ground turned toward the camera around Y only. The X and Z angles stay zero.
/// </summary>
public class GroundRotation : MonoBehaviour {

    Transform mytr;

    Vector3 euler;

	// Use this for initialization
	void Start () {
        mytr = transform;
        euler = new Vector3();
	}
	
	// Update is called once per frame
	void Update () {
        euler.y = Singleton<Level>.Instance.cam.transform.rotation.eulerAngles.y ;
        mytr.localEulerAngles = euler;
    }
}
