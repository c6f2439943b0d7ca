/*
 * One running animation. The constructor fixes the duration, keeps the Transform, the Value to
 * drive, an optional callback and a curve, then lets the Value capture its starting state through
 * start. Each process call advances the elapsed time, applies eased progress through the Value,
 * fires the callback once, and reports whether time remains.
 */
using System;
using UnityEngine;

namespace ValueAnimator
{
    public class Data
    {
        public float time, duration;
        public Action action;
        public float actionTimeNormalised;
        public bool actionInvoked;
        public Transform tr;
        public Value data;
        public bool disableProccess;
        public float progress, linearProgress;
        public IAnimatorCurve curve;
        public TimeType timeType;

        public Data(Transform tr, Value data, float time, Action action, float actionTimeNormalised, IAnimatorCurve curve, TimeType timeType)
        {
            // A duration under 0.001 becomes 1, and time also starts at 1. The first process call
            // therefore lands on or past the end, with full progress, and returns false.
            if (time < 0.001f)
            {
                duration = this.time = 1f;
            }
            else
            {
                duration = time;
            }
            this.tr = tr;
            this.data = data;
            this.action = action;
            this.actionTimeNormalised = actionTimeNormalised;
            this.timeType = timeType;
            if (action == null)
            {
                actionInvoked = true;
            }
            this.curve = curve == null ? AnimatorCurve.Linear : curve;
            // Called last, so the Value sees every field already set.
            data.start(this);
        }

        public bool process(float deltaTime)
        {
            time += deltaTime;
            linearProgress = (time / duration);
            progress = curve.process(Mathf.Clamp01(linearProgress));
            if (time > duration)
            {
                // Once time passes the end, linearProgress is pinned at 1.01, which still meets a
                // callback threshold of 1 such as the one TimeScaler passes.
                linearProgress = 1.01f;
            }
            if (!disableProccess)
            {
                data.proccess(this);
            }
            if (!actionInvoked && linearProgress >= actionTimeNormalised)
            {
                actionInvoked = true;
                action();
            }
            return time < duration;
        }

        public void end()
        {
            data.end(this);
        }
    }
}
