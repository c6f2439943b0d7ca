/*
 * Links gestures to trick records from the two JSON databases and keeps those links current: the
 * static constructor reruns MapTricksToGestures whenever either database reports an update. The
 * mapping gives each gesture its sorted trick list, fills trickAllow and slotForTrick for
 * purchasable tricks, and re-resolves each gesture's availability. UpdateConditionPurchase then
 * marks each automatic terrain rule as purchased or not, based on the trick that owns its target
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelderaLogger;
using ValueAnimator;
using Beldera.JSONBase;

namespace Gesturator {
    public static class GestureTrickMapper {
        /// <summary>
        /// Per gesture number, one entry per purchasable trick in sorted order: the trick id when
        /// owned, or -1 when not.
        /// </summary>
        public static Dictionary<int, int[]> trickAllow = new Dictionary<int, int[]>();
        /// <summary>
        /// Maps a trick id to its 1-based slot in its gesture's trickAllow array.
        /// </summary>
        public static Dictionary<int, int> slotForTrick = new Dictionary<int, int>();

        static Database<Gesture> gestureDb = JSONBaseManager.getDatabase<Gesture>();
        static Database<TrickInfo> trickInfoDb = JSONBaseManager.getDatabase<TrickInfo>();

        /// <summary>
        /// Maps a trick's state name to whether that trick, or the trick it is similar to, is owned
        /// or default-allowed.
        /// </summary>
        static Dictionary<string, bool> allowByStates = new Dictionary<string, bool>();

        static GestureTrickMapper() {
            gestureDb.onUpdated.AddListener(() => { MapTricksToGestures(); });
            trickInfoDb.onUpdated.AddListener(() => { MapTricksToGestures(); });
        }

        static void updateAllowByStates()
        {
            allowByStates.Clear();
            foreach (KeyValuePair<int, TrickInfo> tr in trickInfoDb.data)
            {
                // A trick whose similarTo is not -1 takes its permission from the trick it names.
                // For example, a trick similar to id 7 is allowed when trick 7 has userData above
                // 0 or is default-allowed.
                bool allow = tr.Value.similarTo == -1 ? (tr.Value.userData > 0 || tr.Value.defaultAllowed) : (trickInfoDb.data[tr.Value.similarTo].userData > 0 || trickInfoDb.data[tr.Value.similarTo].defaultAllowed);
                allowByStates.Add(tr.Value.stateName, allow);
            }
        }


        public static void UpdateConditionPurchase()
        {
            updateAllowByStates();
            foreach (KeyValuePair<int, Gesture> g in gestureDb.data)
            {
                foreach (GestureCondition condition in g.Value.conditions)
                {
                    if (condition is AutoGestureCondition)
                    {
                        AutoTerrainCheck check = ((AutoGestureCondition)condition).gesture;
                        // The state name is the text after ' -> '; for example, 'A -> B' gives
                        // 'B'.
                        string stateName = check.fromTransition.Split(new string[] { " -> " }, StringSplitOptions.None)[1];

                        if (allowByStates.ContainsKey(stateName))
                        {
                            check.purchased = allowByStates[stateName];
                        }
                        else
                        {
                            // States without a trick count as purchased.
                            check.purchased = true;
                        }

                    }
                }
            }
        }

        public static void MapTricksToGestures() {
            Dictionary<int,List<TrickInfo>> mapper = new Dictionary<int, List<TrickInfo>>();

            foreach (KeyValuePair<int, Gesture> g in gestureDb.data) {
                // Existing lists are reused and cleared, so references held elsewhere stay valid.
                // hasTricks avoids the tricks getter, which would call this method again.
                List<TrickInfo> trickList = g.Value.hasTricks() ? g.Value.tricks : new List<TrickInfo>();
                trickList.Clear();
                mapper.Add(g.Value.gesture, trickList);
            }
            foreach (KeyValuePair<int, TrickInfo> trick in trickInfoDb.data)
            {
                // Tricks whose gesture number has no gesture record are left out.
                if (mapper.ContainsKey(trick.Value.gesture))
                {
                    mapper[trick.Value.gesture].Add(trick.Value);
                }
            }

            trickAllow.Clear();
            slotForTrick.Clear();

            foreach (KeyValuePair<int, Gesture> g in gestureDb.data) {
                mapper[g.Value.gesture].Sort();
                g.Value.tricks = mapper[g.Value.gesture];
                List<int> slots = new List<int>();

                foreach (TrickInfo trick in mapper[g.Value.gesture]) {
                    // Only tricks that are neither default-allowed nor similar to another trick
                    // get a slot.
                    if (!trick.defaultAllowed && trick.similarTo == -1) {
                        slots.Add(trick.userData > 0 || trick.defaultAllowed ? trick.id : -1);
                        slotForTrick.Add(trick.id, slots.Count);
                    }
                }

                trickAllow.Add(g.Value.gesture, slots.ToArray());
                // Availability is recomputed because the trick list it reads has just been
                // rebuilt.
                g.Value.resolveAvailability();
            }

            // Runs after every gesture's tricks are mapped, rebuilding the state permissions from
            // the trick database.
            UpdateConditionPurchase();

        }
    }
}
