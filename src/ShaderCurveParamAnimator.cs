/*
 * Loops a material float property along the curve, sampling at the elapsed time wrapped to
 * duration: 5 s with duration 4 samples 0.25.
 */
using System;
using UnityEngine;

public class ShaderCurveParamAnimator : MonoBehaviour {

    public Material material;
    public String materialParram;
    public float duration;

    public AnimationCurve curve;
    int hash;
    float progress;

    public void OnEnable()
    {
        hash = Shader.PropertyToID(materialParram);
    }

    void Update()
    {
        progress += Time.deltaTime;
        material.SetFloat(hash, curve.Evaluate((progress % duration) / duration));
    }
}
