/*
 * Exposes a material, the name of a float property on it, and offset, scale, maximum and smoothing
 * values as inspector fields.
 */
using UnityEngine;

public class LevelShaderAnimatedDecoration : MonoBehaviour
{
    public Material material;
    public string FloatToAnimate;
    public float offsetFromPlayerOnEnable;
    public float levelProgressScale;
    public float maxValue;
    public float smoothing;

    void Start()
    {
    }

    public void OnEnable()
    {
    }

    void Update()
    {
    }
}
