/*
 * Shows and hides a shield's visuals and counts hits against its strength. Enable sets the
 * strength and turns on the halos, particles and object as configured. Hit lowers the strength and
 * calls Disable once it reaches zero. DisableWithWarning blinks the object, then disables after a
 * delay unless Enable ran in the meantime. Halo color and falloff texture are set as global shader
 * values, so they reach every shader reading _HaloColor or _HaloFalloff, not only this shield's.
 */
using AdvancedInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShieldField : MonoBehaviour {
    public Texture haloTexture;
    public ParticleSystem particles;
    public GameObject obj;
    public bool useHallo;
    public bool useParticles;
    public bool isShieldActive;
    /// <summary>
    /// Blinks per second used when DisableWithWarning gets no frequency.
    /// </summary>
    public float warningFruequency = 5;
    /// <summary>
    /// Strength given by the parameterless Enable.
    /// </summary>
    public int shieldStength = 3;
    public event Action onHitted;


    /// <summary>
    /// Remaining hits; set by Enable and lowered by Hit.
    /// </summary>
    private int actualShieldStrength;
    /// <summary>
    /// Cached shader property ID for _HaloColor.
    /// </summary>
    private int code = 0;

    /// <summary>
    /// Counts the Enable calls, so a delayed disable can tell the shield was enabled again since.
    /// </summary>
    [NonSerialized]
    public int enableCount;

    [SerializeField, HideInInspector]
    private Color color;

    [AdvancedInspector.Inspect]
    public Color Color {
        get {
            return this.color;
        }

        // Setting the color pushes it to the global shader value at once.
        set {
            this.color = value;
            this.SetColor(true);
        }
    }

    public Behaviour[] halos;
    
    bool blinkState;

    public void Start() {
        this.SetHaloTexture();
        this.SetColor(true);
    }

    /// <summary>
    /// Awake runs before Start, so the state from isShieldActive is applied first; Start then sets
    /// the texture and color again.
    /// </summary>
    public void Awake() {
        this.SetHaloTexture();
        this.SetColor(true);
        if(isShieldActive) {
            this.Enable();
        } else {
            this.Disable();
        }
        
    }

    [AdvancedInspector.Inspect]
    private void SetHaloTexture() {
        if (this.haloTexture != null) {
            Shader.SetGlobalTexture("_HaloFalloff", this.haloTexture);
        }
        
    }

    [AdvancedInspector.Inspect]
    public void FindHalos() {
        // halos must be filled here or in the inspector before Enable or Disable, which both loop
        // over it.
        halos = getHalo(this.transform);
    }

    [AdvancedInspector.Inspect]
    private void SetColor(bool updateCode = true) {
        // Every call in this class passes true, so the ID is looked up on each call.
        if (updateCode || this.code <= 0) {
            this.code = Shader.PropertyToID("_HaloColor");
        }

        Shader.SetGlobalColor(this.code, this.color);
    }

    private Behaviour[] getHalo(Transform tr) {
        // GetComponentsInChildren includes tr itself and, by default, only active objects.
        Transform[] itsChilds = tr.GetComponentsInChildren<Transform>();

        List<Behaviour> result = new List<Behaviour>();

        foreach (Transform child in itsChilds) {
            Behaviour[] components = child.GetComponents<Behaviour>();

            foreach (Behaviour component in components) {
                // Matches on the component's ToString, which holds the object name and the type
                // name, so any behaviour on an object whose name contains Halo is taken too.
                if(component.ToString().Contains("Halo")) {
                    result.Add(component);                    
                }
            }
        }

        return result.ToArray();
    }

    [AdvancedInspector.Inspect]
    public void Enable() {
        Enable(true, shieldStength);
    }

    /// <summary>
    /// With visual false, only the logical state changes: the shield counts as active and takes
    /// hits with nothing shown.
    /// </summary>
    public void Enable(bool visual, int strength) {
        this.actualShieldStrength = strength;
        this.isShieldActive = true;
        this.enableCount++;
        // A warning still blinking from before stops; its delayed disable sees the new count.
        CancelInvoke("Blink");
        if (!visual)
            return;
        if(useHallo) {
            SetColor(true);
            SetHaloTexture();
            foreach (var item in halos) {
                item.enabled = true;
            }
        }
        if(useParticles) {
            particles.gameObject.SetActive(true);
            particles.Play();
        }
        if(obj != null)
            obj.SetActive(true);
    }

    public void DisableWithWarning(float seconds = 5, float frequency = -1) {
        // A negative frequency means the default warningFruequency.
        frequency = frequency < 0 ? warningFruequency : frequency;

        if (!isShieldActive)
            return;
        blinkState = false;
        // Starts at once: with frequency 5, Blink runs every 0.2 s, so the object is hidden for
        // 0.2 s, then shown for 0.2 s.
        InvokeRepeating("Blink", 0, 1 / frequency);
        // The delayed disable does nothing if the shield is enabled again before it fires.
        int enabledAs = enableCount;
        Invoker.InvokeDelayed(() => {
            if (enabledAs != enableCount)
                return;
            this.CancelInvoke("Blink");
            this.Disable();
        }, seconds, TimeType.GameTime);
    }

    void Blink() {
        // The first call hides the object, since blinkState starts false.
        if(obj != null)
            obj.SetActive(blinkState);
        blinkState = !blinkState;
    }

    [AdvancedInspector.Inspect]
    public void Disable() {
        isShieldActive = false;
        foreach (var item in halos) {
            item.enabled = false;
        }
        // Stopped only when used, as Enable plays them only then; they may be left unassigned.
        if(useParticles)
            particles.Stop();
        CancelInvoke("Blink");
        if (obj != null)
            obj.SetActive(false);
    }

    /// <summary>
    /// Returns whether the shield still holds; onHitted fires on every hit, after Disable when the
    /// last one breaks it. With strength 3, three hits return true, true, false. Hit does not check
    /// isShieldActive, and the strength keeps falling below zero.
    /// </summary>
    public bool Hit() {
        actualShieldStrength--;
        if(actualShieldStrength <= 0) {
            Disable();
            if(onHitted != null) {
                onHitted();
            }
            return false;
        } else {
            if (onHitted != null) {
                onHitted();
            }
            return true;
        }
        
    }
}
