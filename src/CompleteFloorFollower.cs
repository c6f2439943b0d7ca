/*
 * Keeps an object at a fixed offset above the terrain's highest physical floor, sliding it with a
 * value animator whenever a TerrainFloorCompleted event arrives while it is visible. init
 * subscribes to that event and looks up the animator by id, once only because of the inited guard,
 * and both Start and show call it, so either may run first. show drops the object initOffset below
 * its target and animates it up. hide animates it initOffset down and deactivates it when that
 * finishes.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using BelderaLogger;
using AdvancedInspector;

public class CompleteFloorFollower : ScenePart
{
    public String valAnimatorId;
    ValueAnimator.ValAnimator valAnimator;

    public float speed = 1;
    public float offset;

    public float initOffset = 2;
    [SerializeField]
    public AnimationCurve curve;

    public UnityEvent onShow = new UnityEvent();
    public UnityEvent onHide = new UnityEvent();
    public UnityEvent onMove = new UnityEvent();

    bool inited;
    bool visible;

    /// <summary>
    /// Height last sent to the animator; UpdatePosition skips events whose target matches it, so a
    /// repeated floor does not restart the slide.
    /// </summary>
    float lastPos = -10000;

    private void Start()
    {
        init();
    }

    void init()
    {
        if (inited)
            return;
        Singleton<LevelOperations>.Instance.subscribe<TerrainFloorCompleted>(UpdatePosition);
        valAnimator = ValueAnimator.ValAnimator.GetById(valAnimatorId);
        inited = true;
        // Objects that exist from the first frame appear at once, without waiting for a show call.
        if (Time.frameCount <= 1)
            show();
    }

    void UpdatePosition(TerrainFloorCompleted data)
    {
        if (visible)
        {
            float targetHeight = Singleton<Level>.Instance.terrain.maxFloorPhysic + offset;
            if (Mathf.Approximately(lastPos, targetHeight))
                return;
                
            // Only the local Y changes, and speed is scaled by the environment time scale;
            // maxFloorPhysic 5 with offset 0.5 gives a target of 5.5.
            valAnimator.addAnimation(transform, new ValueAnimator.LocalPostion(new Vector3(transform.localPosition.x, targetHeight, transform.localPosition.z), true), speed* Singleton<TimeScaler>.Instance.enviromentTimeScale, null, 0, new ValueAnimator.CustomAnimationCurve(curve));
            onMove.Invoke();
            lastPos = targetHeight;
            CLogger.LogFormat("#enviroment# move {0} to floor {1}", name, data.physicFloor);
        }

    }

    [Inspect]
    public override void hide()
    {
        visible = false;
        if (transform != null && valAnimator != null)
        {
            // Disable is the completion callback, so the GameObject switches off only after it has
            // sunk.
            valAnimator.addAnimation(transform, new ValueAnimator.LocalPostion(transform.localPosition - Vector3.up * initOffset, true), speed * Singleton<TimeScaler>.Instance.enviromentTimeScale, Disable, 1, new ValueAnimator.CustomAnimationCurve(curve));
        }
        onHide.Invoke();
    }

    [Inspect]
    public override void show()
    {
        if (visible)
            return;
        visible = true;
        init();

        gameObject.SetActive(true);
        // Floor 5, offset 0.5 and initOffset 2 start the object at 3.5; it animates to 5.5, and
        // lastPos is raised to 5.5 to match that end point.
        lastPos = Singleton<Level>.Instance.terrain.maxFloorPhysic - initOffset + offset;
        transform.localPosition = new Vector3(transform.localPosition.x, lastPos, transform.localPosition.z);
        valAnimator.addAnimation(transform, new ValueAnimator.LocalPostion(transform.localPosition + initOffset*Vector3.up, true), speed * Singleton<TimeScaler>.Instance.enviromentTimeScale, null, 0, new ValueAnimator.CustomAnimationCurve(curve));
        lastPos += initOffset;
        onShow.Invoke();
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
