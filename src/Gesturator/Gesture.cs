/*
 * Describes one gesture record from the JSON database: its unlock rules, its tricks, and the
 * conditions that decide whether it can be used right now. availability combines the lock state
 * with trick ownership and is cached after the first read. tricks is filled in by
 * GestureTrickMapper on demand. resolveIfAllowed walks the context's check positions and this
 * gesture's conditions to set isAllowed. When a condition allows the gesture, it copies that
 * condition's step, destination state, alias and auto-run into the runtime fields.
 */
using System;
using System.Collections.Generic;
using Beldera.Tetrun;
using Beldera.JSONBase;
using UnityEngine;
using UnityEngine.Events;
using Beldera.InApp;

namespace Gesturator {
    [Serializable]
    public class Gesture : Storable, IEquatable<int>, IEquatable<Gesture> {

        GesturatorRoot context;

        public enum Availability {
            Unresolved,
            False,
            True
        }

        public int gesture;
        public bool defaultAllowed;
        public int levelToUnlock;
        public string unlockedByInApp;

        [SerializeField]
        [AdvancedInspector.Collection(AlwaysExpanded = true)]
        [AdvancedInspector.CreateDerived]
        public GestureCondition[] conditions;

        /// <summary>
        /// Index of the check position where a condition last applied by state; set by
        /// resolveIfAllowed.
        /// </summary>
        [NonSerialized]
        [AdvancedInspector.ReadOnly]
        public int allowedByCheckPosition;

        [NonSerialized]
        [AdvancedInspector.ReadOnly]
        public int stepAfterState;

        [NonSerialized]
        [AdvancedInspector.ReadOnly]
        public bool autoRun;

        [NonSerialized]
        [AdvancedInspector.ReadOnly]
        public int destinationState;

        [NonSerialized]
        [AdvancedInspector.ReadOnly]
        public int alias;

        /// <summary>
        /// Outcome of the last resolveIfAllowed call; OtherIsAllowed rules read it.
        /// </summary>
        public bool isAllowed;

        [NonSerialized]
        [HideInInspector]
        public GestureCondition allowedByCondition;

        [NonSerialized]
        [HideInInspector]
        Availability _availability;

        [AdvancedInspector.Inspect]
        [Newtonsoft.Json.JsonIgnore]
        public Availability availability {
            // Once resolved, the value is kept until resolveAvailability runs again, as
            // MapTricksToGestures does.
            get {
                if (_availability == Availability.Unresolved) {
                    resolveAvailability();
                }
                return _availability;
            }
        }

        [NonSerialized]
        List<TrickInfo> _tricks;

        [AdvancedInspector.Inspect]
        [AdvancedInspector.ReadOnly]
        [Newtonsoft.Json.JsonIgnore]
        public List<TrickInfo> tricks {
            get {
                // A null list triggers a full remap, which sets this list through the setter for
                // every gesture in the database.
                if (_tricks == null) {
                    GestureTrickMapper.MapTricksToGestures();
                }
                return _tricks;
            }
            set {
                _tricks = value;
            }
        }

        /// <summary>
        /// Checks the field directly, so callers can test it without running the remap in the
        /// getter.
        /// </summary>
        public bool hasTricks() {
            return _tricks != null;
        }

        /// <summary>
        /// The gesture is locked only when all of these hold: the level is below levelToUnlock, its
        /// own named purchase is not owned, and neither global purchase is owned. Outside play mode
        /// a named purchase counts as owned. For example, level 3, levelToUnlock 5, an empty
        /// unlockedByInApp and no purchases give locked.
        /// </summary>
        public bool resolveLocked() { 
            if(
                Info.GetLevel() < levelToUnlock && 
                !(unlockedByInApp != string.Empty && (!Application.isPlaying || IAPStoreManager.Instance.IsPurchased(unlockedByInApp))) && !IAPStoreManager.Instance.IsPurchased("com.tetrun.gestureall") && !IAPStoreManager.Instance.IsPurchased("com.tetrun.premium")
            ) {
               return true;
            }
            return false;
        }

        public void resolveAvailability() {
            bool freeToPlay = !resolveLocked();

            // Gestures numbered above 9 also need a usable trick. A default-allowed trick adds 1,
            // and other tricks add their userData. For example, one default trick plus one with
            // userData 0 gives 1, so the gesture stays free.
            if (freeToPlay && gesture > 9)
            {
                int availableTricks = 0;
                foreach (TrickInfo t in tricks)
                {
                    if (t.defaultAllowed)
                    {
                        availableTricks++;
                    }
                    else
                    {
                        availableTricks += t.userData;
                    }
                }

                freeToPlay = availableTricks > 0;
            }

            // defaultAllowed makes the gesture available even when it is locked or has no tricks.
            _availability = (freeToPlay || defaultAllowed) ? Availability.True : Availability.False;
        }


        /// <summary>
        /// resolveIfAllowed appends here when deepLog is set; getDeepLog joins the entries one per
        /// line.
        /// </summary>
        public static List<string> deepLogHistory = new List<string>();

        public static string getDeepLog() {
            return string.Join("\n", deepLogHistory.ToArray());
        }

        public void resolveIfAllowed(bool deepLog = false) {
            if (availability == Availability.False) {
                isAllowed = false;
                return;
            }
            
            // Without a context, a motion controller or a live Level there is nothing to test
            // conditions against, so an available gesture counts as allowed.
            if (context == null || context.mc == null) {
                isAllowed = true;
                return;
            }
            if(!Singleton<Level, DestroyOnLoad>.Exists) {
                isAllowed = true;
                return;
            }

            // Only conditions whose result differs from the current value are evaluated. Each one
            // can therefore only flip the value, and a later condition in the array can undo an
            // earlier one.
            bool allowed = defaultAllowed;
            GestureCondition allowingCondition = null;
            CheckPosition previousCheckPosition = null;

            if (deepLog) {
                deepLogHistory.Add("START OF DEEPLOG *************************** \n gesture: " + gesture);
            }

            for (int cpId = 0; cpId < context.checkPositions.Length; cpId++) {
                if (deepLog) {
                    deepLogHistory.Add("Start position " + cpId);
                }
                // Once the gesture is allowed, later positions are skipped. Position 0 is still
                // examined when the gesture starts allowed, so removing conditions apply there.
                if (allowed && cpId > 0) {
                    break;
                }
                // Consecutive entries that hold the same object are evaluated only once.
                if (previousCheckPosition != context.checkPositions[cpId]) {
                    for (int i = 0; conditions != null && i < conditions.Length; i++) {
                        if (conditions[i].result != allowed) {
                            // A condition applies when its fromState hash equals the position's
                            // state hash, or is 0, meaning any state.
                            if ((conditions[i]._fromState == context.checkPositions[cpId].stateHash) || (conditions[i]._fromState == 0)) {
                                bool holds = conditions[i].conditionResult(context, context.checkPositions[cpId]);
                                if (deepLog) {
                                    deepLogHistory.Add(i + " cond " + conditions[i] + " = " + holds);
                                }
                                if (holds) {
                                    allowed = conditions[i].result;
                                    if (allowed) {
                                        stepAfterState = conditions[i].stepAfterStateWithOffset;
                                        autoRun = conditions[i].autoRun;
                                        destinationState = conditions[i]._toState;
                                        alias = conditions[i].alias;
                                        allowingCondition = conditions[i];
                                        allowedByCondition = allowingCondition;
                                    }
                                }
                                // Recorded whenever a condition applied here, whether or not it
                                // held.
                                allowedByCheckPosition = cpId;
                            }
                        }
                    }
                }
                previousCheckPosition = context.checkPositions[cpId];
                // Ends as the last condition that allowed the gesture during this call, or null if
                // none did.
                allowedByCondition = allowingCondition;
            }

            if (deepLog) {
                deepLogHistory.Add("result: " + allowed);
            }

            isAllowed = allowed;
        }

        public Gesture(GesturatorRoot context) {
            this.context = context;
        }

        public Gesture(int gesture) {
            this.gesture = gesture;
        }

        public Gesture() { }

        public void setContext(GesturatorRoot setup) {
            context = setup;
        }

        public override string ToString() {
            if (isAllowed) {
                return gesture + " :: ACTIVE";
            }
            return gesture + " :: DISABLED";
        }

        /// <summary>
        /// Lets a gesture be compared with a raw gesture number.
        /// </summary>
        public bool Equals(int other) {
            return gesture == other;
        }

        /// <summary>
        /// Only the gesture numbers are compared.
        /// </summary>
        public bool Equals(Gesture other) {
            return gesture == other.gesture;
        }
    
        /// <summary>
        /// Scans the values and matches on the gesture field rather than the database key; returns
        /// null when nothing matches.
        /// </summary>
        public static Gesture GetByCode(int gesture) {
            Dictionary<int, Gesture> dict = JSONBaseManager.getDatabase<Gesture>().data;
            foreach (KeyValuePair<int,Gesture> g in dict)
            {
                if (g.Value.gesture == gesture)
                {
                    return g.Value;
                }
            }
            return null;
        }


    }
}
