using BelderaLogger;
using UnityEngine;
using ValueAnimator;

/// <summary>
/// setTime animates through the ValAnimator on this object, so the component is required.
/// </summary>
[RequireComponent(typeof(ValAnimator))]
public class TimeScaler : Singleton<TimeScaler, DestroyOnLoad>
{
    /// <summary>
    /// Default time value 
    /// </summary>
    public float initTime = 1;
    public float transitionDuration = .3f;
    public float gameTime = 1;

    /// <summary>
    /// On terrain speed scale 
    /// </summary>
    [SerializeField]
    public float terrainTimeScale = 1;

    /// <summary>
    /// On Enviroment speed scale
    /// </summary>
    [SerializeField]
    public float enviromentTimeScale = 1;

    private float _targetTime;
    /// <summary>
    /// Tergetted game scale 
    /// </summary>
    public float targetTime
    {
        get { return _targetTime; }
        set { setTime(value); }
    }

    /// <summary>
    /// Set target terrain time.
    /// </summary>
    [SerializeField]
    public float targetTerrainScale
    {
        set { setTerrainTime(value); }
    }


    private float defaultFixed;
    /// <summary>
    /// Per-frame delta times scaled by the terrain and environment factors, refreshed in Update for
    /// other objects to read.
    /// </summary>
    public static float enviromentDeltaTime;
    [SerializeField]
    public static float terrainDeltaTime = 0;

    private ValAnimator animator;

    private void Awake()
    {
        animator = GetComponent<ValAnimator>();
    }

    /// <summary>
    /// Init
    /// </summary>
    private void Start()
    {
        // The starting fixed step is captured first, so every later fixedDeltaTime is this value
        // multiplied by the time scale, keeping physics steps in proportion to game speed.
        defaultFixed = Time.fixedDeltaTime;
        targetTime = initTime;
    }

    /// <summary>
    /// Update of delta times 
    /// </summary>
    private void Update()
    {
        // Time.deltaTime already includes Time.timeScale, so these values multiply both scales
        // together.
        terrainDeltaTime = Time.deltaTime * terrainTimeScale;
        enviromentDeltaTime = Time.deltaTime * enviromentTimeScale;
    }

    /// <summary>
    /// Reset to def game time 
    /// </summary>
    /// <param name="transitionDuration"></param>
    /// <param name="force"></param>
    public static void resetToGameTime(float transitionDuration = -1, bool force = false)
    {
        CLogger.LogFormat("#time scaler# reseting to game time");
        var inst = Instance;
        inst.setTime(inst.gameTime, transitionDuration, force);
    }

    /// <summary>
    /// Set forced time 
    /// </summary>
    /// <param name="time"></param>
    public static void setForceTime(float time)
    {
        Instance.setTime(time, force: true);
    }

    /// <summary>
    /// Set time scaler to targarted 
    /// </summary>
    /// <param name="time"></param>
    /// <param name="transitionDuration"></param>
    /// <param name="force"></param>
    public void setTime(float time, float transitionDuration = -1, bool force = false)
    {
        // A target equal to the current one returns early, so no start or end event is sent for
        // it.
        if (Mathf.Approximately(time, _targetTime))
        {
            return;
        }
        _targetTime = time;
        // A negative duration means "use the component's default transitionDuration".
        if (transitionDuration < 0)
        {
            transitionDuration = this.transitionDuration;
        }
        CLogger.LogFormat("#time scaler# set time called {0} {1} {2}", time, transitionDuration, force);
        // The starting speed is captured before the animation, so every frame interpolates from
        // the same origin rather than from the partly changed value.
        var currentSpeed = Time.timeScale;
        // The start event is sent before either branch, so listeners always see it ahead of the
        // matching end event.
        LevelOperations.Instance.call(TimeScaleStart.Default(transitionDuration, time));
        if (force)
        {
            // A running transition on this transform is removed first, so it cannot overwrite the
            // forced value on a later frame.
            animator.removeAnimation(transform);
            Time.timeScale = time;
            Time.fixedDeltaTime = defaultFixed * Time.timeScale;
            LevelOperations.Instance.call(BelderaEvent<TimeScaleEnd>.Default);
        }
        else 
        {
            if (animator == null) return;
            // Runs in real time, so the transition keeps its length while the time scale it
            // changes is slowing down or speeding up.
            animator.addAnimation(transform, (context) => {
                Time.timeScale = Mathf.Lerp(currentSpeed, time, context.progress);
                Time.fixedDeltaTime = defaultFixed * Time.timeScale;
            }, transitionDuration, () => {
                LevelOperations.Instance.call(BelderaEvent<TimeScaleEnd>.Default);
            }, 1f, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
        }
    }

    /// <summary>
    /// Set time scaler target to terrain 
    /// </summary>
    /// <param name="time"></param>
    /// <param name="transitionDuration"></param>
    /// <param name="force"></param>
    public void setTerrainTime(float time, float transitionDuration = -1, bool force = false)
    {

        if (transitionDuration < 0)
        {
            transitionDuration = this.transitionDuration;
        }
        // Unlike setTime, this has no early return and sends no start or end events.
        var currentSpeed = terrainTimeScale;
        if (force)
        {
            terrainTimeScale = time;
        }
        else
        {
            animator.addAnimation(transform, (context) => {
                terrainTimeScale = Mathf.Lerp(currentSpeed, time, context.progress);
            }, transitionDuration, () => { }, 1f, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
        }
    }

    /// <summary>
    /// Set easy smoothnes 
    /// </summary>
    /// <param name="duration"></param>
    public static void setSmoothnes(float duration)
    {
        Instance.transitionDuration = duration;
    }

    /// <summary>
    /// Set terrain time
    /// </summary>
    /// <param name="time"></param>
    public static void setTerrainSpeed(float time)
    {
        setTerrainSpeed(time, null);
    }

    /// <summary>
    /// Set terrain time
    /// </summary>
    /// <param name="time"></param>
    /// <param name="done"></param>
    public static void setTerrainSpeed(float time, System.Action done)
    {
        // The done callback is not used here.
        Instance.targetTerrainScale = time;
    }
}
