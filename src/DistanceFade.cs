/*
 * Writes the nearest and farthest camera distances to the listed transforms into _FadeStart and
 * _FadeEnd each frame. Only the renderer's shared materials that use applyOnShader get these
 * values, and that set is picked once in Start. offset.x widens the range downward and offset.y
 * widens it upward.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class DistanceFade : MonoBehaviour {
    public Transform[] transforms;
    public Vector2 offset;
    public Shader applyOnShader;

    Vector2 result;
    Material[] materials;
    Transform cam;

	// Use this for initialization
	void Start () {
        Renderer renderer = GetComponent<Renderer>();
        List<Material> mats = new List<Material>();
        foreach(Material mat in renderer.sharedMaterials)
        {
            if (mat.shader == applyOnShader)
                mats.Add(mat);
        }
        materials = mats.ToArray();
        cam = Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update () {
        // Min starts at float.MaxValue and max at 0; distances 3 and 8 with offset (1, 2) give 2
        // to 10.
        result = new Vector2(float.MaxValue, 0);
        for (int i = 0; i < transforms.Length; i++)
        {
            float dist = Vector3.Distance(cam.position, this.transforms[i].position);
            result.y = Mathf.Max(dist, result.y);
            result.x = Mathf.Min(dist, result.x);
        }
        result.x -= offset.x;
        result.y += offset.y;
        for(int i = 0; i < materials.Length;i++)
        {
            materials[i].SetFloat("_FadeStart", result.x);
            materials[i].SetFloat("_FadeEnd", result.y);
        }
	}
}
