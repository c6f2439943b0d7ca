using UnityEngine;

/// <summary>
/// The scene's background and fog, between the current scene's colours (actual) and the next
/// one's (target). animate() blends them by bgLerp. While a blend runs the background draws with
/// the animation shader, which takes both colours; otherwise with the simple one-colour shader.
/// </summary>
public class BackgroundAnimator2 : MonoBehaviour
{
    public Renderer background;
    public Material simpleMaterial;
    public Material animationMaterial;

    public Color actualBg;
    public Color targetBg;
    public Color actualFog;
    public Color targetFog;
    public float bgLerp;

    public void SetSimpleShader()
    {
        background.sharedMaterial = simpleMaterial;
    }

    public void SetAnimationShader()
    {
        background.sharedMaterial = animationMaterial;
    }

    public void animate()
    {
        simpleMaterial.SetColor("_Color", Color.Lerp(actualBg, targetBg, bgLerp));
        animationMaterial.SetColor("_Color", actualBg);
        animationMaterial.SetColor("_Color2", targetBg);
        animationMaterial.SetFloat("_Lerp", bgLerp);
        Shader.SetGlobalColor("_GlobalFogColor", Color.Lerp(actualFog, targetFog, bgLerp));
    }
}
