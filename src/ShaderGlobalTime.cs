/*
 * Publishes the real time since startup as a global shader float each frame, in edit mode too, and
 * shows it in a read-only inspector field.
 */
using System;
using UnityEngine;
using AdvancedInspector;

[ExecuteInEditMode]
public class ShaderGlobalTime : MonoBehaviour {

    [NonSerialized]
    [Inspect][ReadOnly]
    public float time;

    public String shaderVariableName = "_GameTime";

    int shaderVariableId;

    public void OnEnable()
    {
        shaderVariableId = Shader.PropertyToID(shaderVariableName);
    }

    public void OnDisable()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        // Real time ignores the time scale, so it keeps advancing while the game is paused.
        time = Time.realtimeSinceStartup;
        Shader.SetGlobalFloat(shaderVariableName, time);    
    }
}
