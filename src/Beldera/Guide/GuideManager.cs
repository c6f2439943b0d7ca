/*
 * Drives a linear tutorial. The current step index is loaded lazily from persisted data and saved
 * on every change. Update waits until the step's condition holds, shows the step and then disables
 * itself. A later perform call fires the step's end actions, moves the index and re-enables
 * Update. Every live manager registers in a static list so scene operations can reach it, and
 * signing in to the game service while a step is active jumps the index past the last step.
 */
using System.Collections.Generic;
using UnityEngine;
using Beldera.Persist;

namespace Beldera.Guide
{
    public class GuideManager : MonoBehaviour
    {
        public string guidePrefix = "guide_";

        /// <summary>
        /// -1 means not loaded yet; the Step getter reads the persisted value on first access.
        /// </summary>
        private int step = -1;
        public enum State { WaitFor, Showed, End }
        private State state;

        private int Step
        {
            get
            {
                if (step == -1)
                {
                    step = PersistData.Instance.Get<int>(guidePrefix + "step");
                    // Walks back to the nearest step marked canStartFrom, with step 0 always
                    // accepted. Values at or beyond steps.Length are kept, so a finished guide
                    // stays finished. Example: saved 4, steps 4 and 3 not restartable, step 2
                    // restartable, so the result is 2.
                    while ((step < steps.Length && step > 0) && !steps[step].canStartFrom)
                    {
                        step--;
                    }
                }
                return step;
            }
            set
            {
                step = value;
                PersistData.Instance.Set<int>(guidePrefix + "step", value, true, Source.UserChange, true);
            }
        }

        public static readonly List<GuideManager> instances = new List<GuideManager>();

        public GuideStep[] steps;
        private GuideStep actual;

        public void Awake()
        {
            instances.Add(this);
            // Reading Step here forces the persisted index to load during Awake.
            int loadStep = Step;
            Gameserver.GameserverManager.OnSignedIn += DisableIfLogged;
        }

        public void OnDestroy()
        {
            Gameserver.GameserverManager.OnSignedIn -= DisableIfLogged;
            instances.Remove(this);
        }

        public void DisableIfLogged(Gameserver.Platform platform)
        {
            if (platform == Gameserver.Platform.GameService && actual != null)
            {
                actual.onEnd.Invoke();
                // steps.Length marks the guide finished, so the next Update disables the
                // component.
                Step = steps.Length;
            }
        }

        public void Update()
        {
            if (Step >= steps.Length)
            {
                this.enabled = false;
                return;
            }

            actual = steps[Step];
            if (state == State.WaitFor && 
                (actual.waitFor == null || actual.waitFor.Result()))
            {
                actual.Show();
                // Stops repeated Show calls; PerformActual or PerformStep turns Update back on.
                this.enabled = false;
            }
        }

        public void PerformActual()
        {
            PerformActual(-1);
        }

        /// <summary>
        /// Performs the current step, then moves back one step, clamped at 0.
        /// </summary>
        public void PerfowmActualBackward()
        {
            PerformActual(Mathf.Max(Step - 1, 0));
        }

        public void PerformActual(int toStep)
        {
            state = State.WaitFor;
            // Does nothing until Update has picked a step at least once.
            if (actual != null)
            {
                actual.Perform();
                // -1 means advance to the next step instead of jumping.
                if (toStep == -1)
                {
                    Step++;
                }
                else
                {
                    Step = toStep;
                }
                this.enabled = true;
            }
        }

        public void PerformStep(string name)
        {
            // Acts only when the active step has this name, so events meant for other steps are
            // ignored.
            if (actual != null && actual.name.Equals(name))
            {
                state = State.WaitFor;
                actual.Perform();
                Step++;
                this.enabled = true;
            }
        }

        public void ResetGuide()
        {
            // Only rewrites the stored index; it does not re-enable the component.
            Step = 0;
        }

    }
}
