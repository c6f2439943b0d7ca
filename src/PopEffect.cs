/*
 * Pulses a material outline: pop resets the outline and enables the component. Update then lerps
 * the colour from startColor to endColor and the width from 0 to size over duration seconds,
 * zeroes the width and disables itself.
 */
using UnityEngine;
using AdvancedInspector;

public class PopEffect : MonoBehaviour
{

    public Material mat;

    public Color startColor;
    public Color endColor;

    public float size;
    public float duration;

    float startTime;
    bool animate;

    // Use this for initialization
    void Start()
    {

    }

    [Inspect]
    public void pop()
    {
        mat.SetColor("_OutlineColor", startColor);
        mat.SetFloat("_Outline", 0);
        startTime = Time.time;
        enabled = true;
    }

    void Update()
    {
        float progress = (Time.time - startTime) / duration;
        mat.SetColor("_OutlineColor", Color.Lerp(startColor, endColor, progress));
        mat.SetFloat("_Outline", Mathf.Lerp(0, size, progress));
        if (progress >= 1)
        {
            mat.SetFloat("_Outline", 0);
            enabled = false;
        }
    }
}
