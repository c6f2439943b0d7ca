/*
 * Feeds a light position to materials. Each frame it takes a point distance units behind the
 * light's forward axis, measured from the pivot and shifted by pivotOffset, and writes it to
 * _LightSource on every material in mat. OnEnable disables the component when the light, the
 * material array or the pivot is missing, so Update does not run without them. When
 * overwriteGloabalFog is set, globalFog is pushed as the global _GlobalFogColor on enable, and in
 * the editor on every frame.
 */
using UnityEngine;
using AdvancedInspector;

[ExecuteInEditMode]
public class GradientShading : MonoBehaviour {

    public Material[] mat;
    public Light lightSource;
    public Vector3 pivotOffset;
    Transform lightTrans;

    public float distance;
    public Transform pivot;
    
    public bool overwriteGloabalFog;
    public Color globalFog;

    int propID;
    Vector4 lightSourceVector;


    void Start()
    {
        propID = Shader.PropertyToID("_LightSource");
    }

    void OnEnable()
    {
        lightTrans = lightSource != null ? lightSource.transform : null;

        if (lightSource == null || mat == null || pivot == null)
        {
            Debug.LogError("GradientShading: please assign all required references!");
            this.enabled = false;
        }
        else
        {
            this.enabled = true;
        }

        if (overwriteGloabalFog)
            setFog();
    }

	// Update is called once per frame
	void Update () {
        lightSourceVector = lightTrans.rotation * new Vector3( 0,0, -distance) + pivot.position + pivotOffset;

        for (int i = 0; i < mat.Length; i++)
        {
            mat[i].SetVector(propID, lightSourceVector);
        }

        if (overwriteGloabalFog && Application.isEditor)
            setFog();

	}

    [Inspect]
    void setFog()
    {
        Shader.SetGlobalColor("_GlobalFogColor", globalFog);
    }

    void OnDrawGizmos()
    {
        if (mat != null && mat.Length > 0 && mat[0] != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(lightSourceVector,0.1f);
        }
    }

}
