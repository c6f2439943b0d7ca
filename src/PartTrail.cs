/*
 * Runs a particle trail off a moving part. EnableOnPart emits from the part's mesh renderer, takes
 * the scene's cube colour for the part's rotation blended toward colorToLerp by that colour's
 * alpha, and enables emission and the component. Update waits until the part reports stay, then
 * stops emission, raises onSpeededUpCubeEnd and disables itself 0.3 s later.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ParticleSystem))]
public class PartTrail : Singleton<PartTrail>
{
    ParticleSystem particles;

    public Color colorToLerp;
    PartHandler part;

    public UnityEvent onSpeededUpCubeEnd;

    public void Awake()
    {
        particles = GetComponent<ParticleSystem>();
    }

    public void EnableOnPart(PartHandler partForTrail)
    {
        this.part = partForTrail;
        var emission = particles.emission;
        emission.enabled = true;

        var shape = particles.shape;
        shape.shapeType = ParticleSystemShapeType.MeshRenderer;
        shape.meshRenderer = partForTrail.renderer;

        var main = particles.main;
        main.startColor = Color.Lerp(Singleton<SceneSet>.Instance.actualScene.cubeColors[partForTrail.rotation], colorToLerp, colorToLerp.a);
        // Drops a pending delayledEnd from an earlier part so it cannot disable the component
        // during the new trail.
        CancelInvoke();
        enabled = true;
    }

    public void Update()
    {
        if (part == null)
        {
            enabled = false;
            return;
        }

        if (part.stay)
        {
            var emission = particles.emission;
            emission.enabled = false;
            part = null;
            onSpeededUpCubeEnd.Invoke();

            Invoke("delayledEnd", 0.3f);
        }
    }

    public void delayledEnd()
    {
        enabled = false;
    }
}
