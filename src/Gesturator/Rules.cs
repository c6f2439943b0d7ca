/*
 * Rule types that a GestureCondition combines. Each resolve reads the gesture context's motion
 * controller or terrain and answers one test, and each ToString gives the text that the condition
 * summary joins. Most rules compare one value with a threshold. AutoTerrainCheck scans up to
 * eleven steps ahead for a terrain pattern and records the step where it starts; the condition
 * adds that step to its destination step. OtherIsAllowed reads another gesture's last isAllowed,
 * so its answer depends on the order in which gestures are resolved.
 */
using System;
using Beldera.Terrain;
using UnityEngine;

namespace Gesturator {
    [Serializable]
    [AdvancedInspector.Background(1, 0, 0)]
    public class AutoTerrainCheck : Rule {

        public string terrain;

        [AdvancedInspector.ReadOnly]
        public string fromTransition;

        /// <summary>
        /// Set by GestureTrickMapper. It is false until mapping runs, so the rule fails before the
        /// first mapping.
        /// </summary>
        [NonSerialized]
        [Newtonsoft.Json.JsonIgnore]
        public bool purchased;

        /// <summary>
        /// Built from terrain on the first resolve and reused afterwards.
        /// </summary>
        TerrainMacro macro;

        public AutoTerrainCheck() { }
        
        public AutoTerrainCheck(string terrain, string fromTransition) {
            this.terrain = terrain;
            this.fromTransition = fromTransition;
        }

        /// <summary>
        /// Checks steps 0 to 10 along context.direction, wrapping through normalizeStep. A pattern
        /// match at a step wins and records that step as the offset. Terrain above the check height
        /// ends the search, as does a drop below it after a step not at the check height. For
        /// example, with autoRun, check height 2, heights 2, 2, 1 and a match at step 3, the offset
        /// becomes 3.
        /// </summary>
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {

            if (!purchased) {
                return false;
            }

            if (context.tm == null) {
                return false;
            }
            if(macro == null) {
                macro = new TerrainMacro(string.Empty, terrain);
                macro.generate();
            }
            int[] predictedTerrain = context.mc.terrain.predictedTerrain;
            int lastHeight = 0;
            int dir = context.direction;
            for (int step = 0; step <= 10; step++) {
                int targetStep = CollisionResolver.normalizeStep(checkPosition.step + (step * dir));
                if (context.tm.testTerrain(targetStep, checkPosition.height, macro.parsedTerrain, dir, true, false)) {
                    offsetToDestinationStep = step;
                    return true;
                }
                if (predictedTerrain[targetStep] > checkPosition.height) {
                    return false;
                }
                if (predictedTerrain[targetStep] < checkPosition.height && (step > 0) && (lastHeight != checkPosition.height)) {
                    return false;
                }
                    

                lastHeight = predictedTerrain[targetStep];


                // Without autoRun on the owning condition only step 0 is tried, so the pattern
                // must start at the check position. parent must be an AutoGestureCondition here.
                if ((step == 0) && !((AutoGestureCondition)parent).autoRun)
                {
                    return false;
                }
            }

            return false;
        }

        public override string ToString() {
            return terrain;
        }
    }

    [Serializable]
    public class DistanceLessThan : Rule {
        public float distanceLessThan;

        public DistanceLessThan() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            return context.mc.terrain.distance < distanceLessThan;
        }
        public override string ToString() {
            return "distance < " + distanceLessThan;
        }
    }

    [Serializable]
    public class DirectionIs :Rule {
        
        public MotionControl.Direction direction;



        public DirectionIs() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            return context.mc.direction == direction;
        }

        public override string ToString() {
            return "direction = " + direction;
        }
    }

    [Serializable]
    public class OtherIsAllowed : Rule {
        public int gesture;
        [NonSerialized]
        Gesture targetGesture;

        public OtherIsAllowed() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            
            // The lookup is cached and redone only when the configured gesture number changes.
            if (targetGesture == null || targetGesture.gesture != gesture) {
                for (int g = 0; g < GesturatorRoot.gestures.Length; g++) {
                    if(GesturatorRoot.gestures[g].gesture == gesture) {
                        targetGesture = GesturatorRoot.gestures[g];
                        break;
                    }
                }
            }

            return targetGesture.isAllowed;
        }

        public override string ToString() {
            return "gest" + gesture + " is allowed";
        }
    }

    [Serializable]
    public class DistanceMoreThan : Rule {
        public float distanceMoreThan;

        public DistanceMoreThan() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            return context.mc.terrain.distance > distanceMoreThan;
        }

        public override string ToString() {
            return "distance > " + distanceMoreThan;
        }
    }

    [Serializable]
    public class RealSpeedLessThan : Rule {
        public float speedLessThan;

        public RealSpeedLessThan() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            return context.mc.realSpeedSmoothed < speedLessThan;
        }
        public override string ToString() {
            return "realSpeed < " + speedLessThan;
        }
    }

    [Serializable]
    public class RealSpeedMoreThan : Rule {
        public float speedMoreThan;

        public RealSpeedMoreThan() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            return context.mc.realSpeedSmoothed > speedMoreThan;
        }
        public override string ToString() {
            return "realSpeed > " + speedMoreThan;
        }
    }

    [AdvancedInspector.AdvancedInspector(true, true)]
    public abstract class Rule {
        [NonSerialized]
        [AdvancedInspector.ReadOnly]
        public bool lastResult;

        /// <summary>
        /// Steps from the check position to where the move lands. Among these rules only
        /// AutoTerrainCheck sets it; the others leave it at 0.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public int offsetToDestinationStep;
        /// <summary>
        /// Set by GestureCondition.conditionResult before each resolve.
        /// </summary>
        protected GestureCondition parent;

        public abstract bool resolve(GesturatorRoot context, CheckPosition checkPosition);

        public void setParet(GestureCondition parent) {
            this.parent = parent;
        }

        protected Rule() { }

        public virtual string text() {
            return "rule";
        }
    }

    [Serializable]
    public class StepIs : Rule{
        public int step;
        
        public StepIs() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            // Compares with the controller's stepCorrected, not the check position's step.
            return context.mc.stepCorrected == step;
        }

        public override string ToString() {
            return "step = " + step;
        }
    }

    [Serializable]
    public class DistanceEdgeLess : Rule {
        public float distanceEdge;

        public DistanceEdgeLess() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            return context.mc.terrain.distanceEdge < distanceEdge;
        }

        public override string ToString() {
            return "distanceEdge < " + distanceEdge;
        }
    }

    [Serializable]
    public class DistanceEdgeMore : Rule {
        public float distanceEdge;

        public DistanceEdgeMore() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            return context.mc.terrain.distanceEdge > distanceEdge;
        }

        public override string ToString() {
            return "distanceEdge > " + distanceEdge;
        }
    }

    [Serializable]
    public class DistanceMore : Rule {
        public float distance;

        public DistanceMore() { }
        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
            return context.mc.terrain.distance > distance;
        }

        public override string ToString() {
            return "distance > " + distance;
        }
    }
}
