/*
 * Eases the ScrollRect's velocity toward pps every frame. It also stops the view from returning
 * above a limit built from the lowest vertical position reached and startOnly.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class GuiAutoScroller : MonoBehaviour
{
    private ScrollRect sr;
    public bool reset = false;
    public bool setOnStart = false;

    public float startOnly = 1f;

    public int pps = 40;

    public float resetValue = 1;
    public float resetMinValue = 1;

    float minVal = 1;

	// Use this for initialization
	void Start ()
    {
        sr = GetComponent<ScrollRect>();
        minVal = resetValue;
	}

    public void SetOnStart()
    {
        minVal = resetMinValue;
        sr.verticalNormalizedPosition = resetValue;
        setOnStart = false;
    }

    // Update is called once per frame
    void Update ()
    {
        if(reset)
        {
            minVal = resetValue;
            reset = false;
        }

        if(setOnStart)
        {
            SetOnStart();
        }

        // minVal only falls as the view moves lower, and reset or SetOnStart raise it again.
        minVal = (minVal > sr.verticalNormalizedPosition) ? sr.verticalNormalizedPosition : minVal;
                                                                                        
        if(sr.verticalNormalizedPosition > minVal)
        {
            if(sr.verticalNormalizedPosition > startOnly)
            {
                // Scrolling back up is capped at startOnly, or at minVal if that is higher. With
                // minVal 0.4 and startOnly 0.6, a position of 0.9 is pulled back to 0.6.
                sr.verticalNormalizedPosition = Mathf.Max(minVal, startOnly);
            }
           
        }

        // The blend factor depends on frame time: at 60 fps about a sixth of the gap to pps closes
        // each frame.
        sr.velocity = Vector2.Lerp(sr.velocity, new Vector2(0, pps), 10 * Time.deltaTime);
    }
}
