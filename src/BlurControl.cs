/*
 * Raises or lowers a blur amount with the arrow keys at one unit per second while held, clamped
 * between 0 and 20. It pushes the value to this renderer's material as _blurSizeXY and shows it on
 * screen.
 */
using UnityEngine;

public class BlurControl : MonoBehaviour {

    private float value;

	// Use this for initialization
	void Start () {
        value = 0;
        // Renderer.material returns a per-renderer material instance, so the blur changes only
        // this object.
        this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
	}
	
	// Update is called once per frame
	void Update () {

        // call shader function to blur background
        if(Input.GetKey(KeyCode.UpArrow))
        {
            value += Time.deltaTime;
            if (value > 20)
                value = 20;

            this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }
        else if(Input.GetKey(KeyCode.DownArrow))
        {
            value = (value - Time.deltaTime) % 20;
            if (value < 0)
                value = 0;

            this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }
	}

    void OnGUI()
    {
        GUI.TextArea(new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: " + value);
    }
}
