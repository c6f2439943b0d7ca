/*
 * Blends a material colour property over blendTime with the default value animator. show activates
 * the object and fades from endColor to activeColor. hide fades back and deactivates the object
 * when the animation completes.
 */
using UnityEngine;
using AdvancedInspector;

public class SceneColorBlend : ScenePart {

    public Material material;

    public Color endColor;
    public Color activeColor;

    public float blendTime;

    public string paramName = "_Color";

    [Inspect]
    public override void show()
    {
        gameObject.SetActive(true);
        // paramName is turned into an id on each call, so a change to it applies from the next
        // show or hide.
        int colorId = Shader.PropertyToID(paramName);
        ValueAnimator.ValAnimator.GetDefault()
            .addAnimation(transform, (ValueAnimator.Data data) => { material.SetColor(colorId, Color.Lerp(endColor, activeColor, data.progress)); }, blendTime);
    }

    [Inspect]
    public override void hide()
    {
        int colorId = Shader.PropertyToID(paramName); ValueAnimator.ValAnimator.GetDefault()
            .addAnimation(transform, (ValueAnimator.Data data) => { material.SetColor(colorId, Color.Lerp(activeColor, endColor, data.progress)); },
            blendTime, () => gameObject.SetActive(false), 1f);

    }
}
