/*
 * Loops a material colour property through the gradient, sampling at the elapsed time wrapped to
 * duration: 3.5 s with duration 2 samples 0.75.
 */
using System;
using UnityEngine;

public class ShaderColorParamAnimator : MonoBehaviour {
	
    public Material material;
    public String materialParram;
    public float duration;
    public Gradient curve = new Gradient();

    int hash;

	float progress;

    public void OnEnable()
    {
        hash = Shader.PropertyToID(materialParram);
    }

	void Update () {
        progress += Time.deltaTime;
        material.SetColor(hash, curve.Evaluate((progress % duration)/duration));
	}
}
