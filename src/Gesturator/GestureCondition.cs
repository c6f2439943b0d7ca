/*
 * One condition on a gesture. It holds rules that must all hold, the result to apply when they do,
 * and, for allowing conditions, where the move leads: step, destination state, alias and auto-run.
 * States are stored as animator state hashes, with 0 meaning any state. fromState and toState
 * convert between hashes and names for the inspector through AnimatorStateSniffer. conditionResult
 * evaluates the rules against a context and check position, and leaves stepAfterStateWithOffset
 * set from the rules it reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Gesturator
{
    [Serializable]
    public class GestureCondition
    {

        [SerializeField]
        [AdvancedInspector.CreateDerived]
        [AdvancedInspector.Inspect("inspectRule")]
        [AdvancedInspector.Background(1, 0, 0)]
        public Rule[] rules;
        

        /// <summary>
        /// Static cache of the selectable names, filled on the first getStates call and shared by
        /// all conditions.
        /// </summary>
        static string[] stateList = null;

        [AdvancedInspector.Inspect("inspectIfNotDerived")]
        public bool result;

        [AdvancedInspector.Inspect("inspectToState")]
        public int stepAfterState;

        /// <summary>
        /// stepAfterState plus the offset of the last rule evaluated in conditionResult. Gesture
        /// copies this value, not stepAfterState.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public int stepAfterStateWithOffset;

        [AdvancedInspector.Inspect("inspectToState")]
        public int alias;

        [AdvancedInspector.Inspect("inspectToState")]
        public bool autoRun;

        [SerializeField]
        [HideInInspector]
        public int orderBy;

        [AdvancedInspector.Inspect(1), AdvancedInspector.Restrict("getStates")]

        public string fromState
        {
            get
            {
                // A known hash shows as its name. A 0 that is not in the map shows as any state,
                // and any other hash shows as unknown.
                if (AnimatorStateSniffer.Instance.hash2name.ContainsKey(_fromState))
                {
                    return AnimatorStateSniffer.Instance.hash2name[_fromState];
                }
                else if(_fromState == 0)
                {
                    return "Any state";
                }

                return "Unknown state";
                
            }
            set
            {
                // Any state maps to 0; every other name is hashed with Animator.StringToHash.
                if (value.Equals("Any state"))
                {
                    _fromState = 0;
                }
                else
                {
                    _fromState = Animator.StringToHash(value);
                }
            }
        }

        [AdvancedInspector.Inspect("inspectToState", 1), AdvancedInspector.Restrict("getStates")]
        public string toState
        {
            get
            {
                // 0 is tested before the lookup here, so it always reads as any state.
                if(_toState == 0)
                {
                    return "Any state";
                }
                if (AnimatorStateSniffer.Instance.hash2name.ContainsKey(_toState))
                {
                    return AnimatorStateSniffer.Instance.hash2name[_toState];
                }

                return "Unknown state";
            }
            set
            {
                // Both placeholder labels store 0.
                if (value.Equals("Any state") || value.Equals("Unknown state"))
                {
                    _toState = 0;
                }
                else
                {
                    _toState = Animator.StringToHash(value);
                }
            }
        }

        [AdvancedInspector.ReadOnly]
        [HideInInspector]
        public int _fromState;

        [AdvancedInspector.ReadOnly]
        [HideInInspector]
        public int _toState;
        

        /// <summary>
        /// The destination fields are shown only for allowing conditions.
        /// </summary>
        bool inspectToState()
        {
            return result;
        }
        public IList getStates()
        {

            // Without a sniffer in the scene, the list gets a warning entry instead of names, and
            // it stays cached that way.
            if (stateList == null) {
                List<string> states = new List<string>();
                states.Add("Any state");
                if (AnimatorStateSniffer.Exists)
                {
                    states.AddRange(AnimatorStateSniffer.Instance.stateNames);
                }
                else
                {
                    states.Add("! Missing AnimatorStateSniffer in scene to build select.");
                }

                stateList = states.ToArray();
            }
            return stateList;
        }

        bool inspectIfNotDerived()
        {
            // Derived condition types hide result from the inspector.
            return GetType() == typeof(GestureCondition);
        }

        bool inspectRule()
        {
            // The rule list is shown for plain conditions, or for derived ones that hold more than
            // one rule.
            return GetType() == typeof(GestureCondition) || rules.Length > 1;
        }

        public override string ToString()
        {
            if(rules == null)
            {
                return "Add at least 1 rule.";
            }
            // Rules are joined with && between them. For example, rules 'step = 2' and 'distance >
            // 1' with result true give 'Allow gesture if: step = 2 && distance > 1'.
            string rulesText = "";
            for (int r = 0; r < rules.Length; r++)
            {
                if (r != 0)
                {
                    rulesText += " && ";
                }
                rulesText += rules[r];
            }
            if (result)
            {
                return "Allow gesture if: " + rulesText;
            }
            return "Remove gesture if: " + rulesText;
        }


        /// <summary>
        /// Rules are ANDed in order, stopping at the first false one. A null array counts as false,
        /// and an empty array as true. Each evaluated rule gets this condition as parent and stores
        /// lastResult. It also overwrites stepAfterStateWithOffset, so on success that value
        /// reflects the last rule. For example, stepAfterState 4 with rule offsets 0 then 2 gives
        /// 6.
        /// </summary>
        public bool conditionResult(GesturatorRoot context, CheckPosition checkPosition) {
            if (rules == null)
            {
                return false;
            }
            for (int r = 0; r < rules.Length; r++)
            {
                // An empty rule slot is skipped, as if it held.
                if (rules[r] == null)
                {
                    continue;
                }
                rules[r].setParet(this);
                bool rResult = rules[r].resolve(context, checkPosition);
                rules[r].lastResult = rResult;
                stepAfterStateWithOffset = stepAfterState + rules[r].offsetToDestinationStep;
                if (!rResult)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
