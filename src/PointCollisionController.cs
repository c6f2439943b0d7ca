/*
 * Corrects a character's movement against the circular terrain by testing a set of tracked body
 * points. Start calls init, which finds the CollisionResolver, sorts the configured points into
 * hand, foot and root groups, and links each point to its nearest Rigidbody. Each calculateMove
 * call resolves every point's pre-IK position plus the requested move through the resolver. It
 * refreshes per-point speed and ground distance, can kill the character through LifeControl when a
 * fast point is crushed, and returns the averaged correction. It also leaves the stationary point
 * and the feet that should stay planted in public fields.
 */
using UnityEngine;
using AdvancedInspector;
using System;

public class PointCollisionController : MonoBehaviour
{
    // Input.
    [Group("Nastaveni", 1F, 1F, 0.0F, 0.3F)]
    public Transform centerOfBody;
    /// <summary>
    /// Points whose vertical terrain distance falls below this value are flagged stayOnThisPoint in
    /// calculateMove.
    /// </summary>
    [Group("Nastaveni", 1F, 1F, 0.0F, 0.3F)]
    public float stayDetectTreshold = 0.1F;
    [Group("Nastaveni", 1F, 1F, 0.0F, 0.3F)]
    public float maxStep = 10;

    /// <summary>
    /// When set, hand points are resolved with mode horizontalActive, can become the stationary
    /// point and can be flagged to stay.
    /// </summary>
    [HideInInspector]
    public bool alignHand;

    /// <summary>
    /// When set, foot points are resolved with mode horizontalActive and can become the stationary
    /// point.
    /// </summary>
    [HideInInspector]
    public bool alignFoot;

    /// <summary>
    /// RagdollControl sets this to match the ragdoll state.
    /// </summary>
    public bool disablePoints;

    [Group("Nastaveni", 1F, 1F, 0.0F, 0.3F)] [SerializeField]
    public Point[] parts;

    /// <summary>
    /// Filled by init from parts; a point flagged as both hand and foot goes only into handParts.
    /// </summary>
    [HideInInspector] public Point[] footParts;
    [HideInInspector] public Point[] handParts;

    /// <summary>
    /// Set by init to the last part flagged root and neither hand nor foot; calculateMove compares
    /// every foot's angle against it, so it must be set.
    /// </summary>
    [NoPicker, Expandable(false)] public Point root;

    /// <summary>
    /// Rebuilt on each calculateMove call; falls back to a root part reached while none has
    /// qualified, and a later eligible point can still replace that fallback.
    /// </summary>
    [HideInInspector] public Point stationaryPoint;

    Animator animator;
    LifeControl lc;

    CollisionResolver collisionResolver;
    /// <summary>
    /// Angle and height of the body center, passed to alignPosition2 for every point.
    /// </summary>
    private CollisionResolver.CorrectionDirection direction;
    Vector3 lastCorrection;

    IKControl ikc;
    Transform tr;
    ActiveColumns columns;


    /// <summary>
    /// These receive the extra out values of alignPosition in calculateMove.
    /// </summary>
    CollisionResolver.mode unusedMode;
    int unusedStep;
    int unusedHeight;
    float unusedStepPos;

    /// <summary>
    /// Guards init so that it runs once while playing; outside play mode it redoes the setup on
    /// every call.
    /// </summary>
    private bool inited;

    [Group("Debugging", 1F, 0.5F, 0.5F, 0.6F)]
    public float gizmosSize = 0.05f;

    [Serializable]
    public class Point
    {
        public Transform point;

        [HideInInspector] public Vector3 positionBeforeIk;
        [HideInInspector] public Vector3 lastMove;
        [HideInInspector] public Vector3 lastPosition;

        /// <summary>
        /// Result of the previous alignPosition2 call, fed back into the next one.
        /// </summary>
        [Inspect, ReadOnly, DisplayAsParent] public CollisionResolver.CorrectedData lastData;

        /// <summary>
        /// Zero when the corrected position lies below the requested one, otherwise the vertical
        /// gap to terrain at the corrected position.
        /// </summary>
        public float vTerrainDistance;
        public bool shoudStayOnThisPoint;
        public bool stayOnThisPoint;
        public float lastMagnitude;
        /// <summary>
        /// Actual transform travel since the previous call divided by Time.deltaTime, so it ignores
        /// the move argument.
        /// </summary>
        public float speed;
        public float speedSmooth;
        public bool basic;
        public bool root;
        public bool foot;
        public bool hand;
        public bool disable;
        /// <summary>
        /// A crushed point moving faster than this kills the character.
        /// </summary>
        public float dieLimit;

        public IKGoal ik;

        /// <summary>
        /// RagdollControl pushes this body with the point's last movement when the ragdoll state
        /// changes.
        /// </summary>
        [NonSerialized] public Rigidbody nearRigidbody;

        /// <summary>
        /// Walks up from tr, or from point when tr is null, checking each transform before its
        /// parent, and keeps the first Rigidbody found. It stops without a result at the hierarchy
        /// root or when the parent holds a PointCollisionController, so the controller's own object
        /// is never searched. When nothing is found, nearRigidbody keeps its previous value.
        /// </summary>
        public void FindNearRigidbody(Transform tr = null)
        {
            while (true)
            {
                if (tr == null)
                {
                    tr = this.point;
                }

                var rb = tr.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    nearRigidbody = rb;
                    return;
                }

                var parent = tr.parent;
                if (parent == null || parent.GetComponent<PointCollisionController>() != null)
                {
                    return;
                }

                tr = parent;
            }
        }

        public override string ToString()
        {
            if (point == null) return "SELECT tranform as point!";
            return (point.name + " : " +
                    vTerrainDistance);
        }
    }

    public enum IKGoal
    {
        disabled,
        LeftFoot,
        LeftHand,
        RightFoot,
        RightHand
    }

    /// <summary>
    /// Each converter tests three cases and falls through to the right-hand value, so any unmatched
    /// input, IKGoal.disabled included, yields the right hand.
    /// </summary>
    public static class IKConverter
    {
        public static IKGoal toIkGoal(AvatarIKGoal goal)
        {
            if (goal == AvatarIKGoal.LeftFoot) return IKGoal.LeftFoot;
            if (goal == AvatarIKGoal.LeftHand) return IKGoal.LeftHand;
            if (goal == AvatarIKGoal.RightFoot) return IKGoal.RightFoot;
            return IKGoal.RightHand;
        }

        public static IKGoal toIkGoal(AvatarTarget goal)
        {
            if (goal == AvatarTarget.LeftFoot) return IKGoal.LeftFoot;
            if (goal == AvatarTarget.LeftHand) return IKGoal.LeftHand;
            if (goal == AvatarTarget.RightFoot) return IKGoal.RightFoot;
            return IKGoal.RightHand;
        }

        public static AvatarIKGoal toAvatarIkGoal(IKGoal goal)
        {
            if (goal == IKGoal.LeftFoot) return AvatarIKGoal.LeftFoot;
            if (goal == IKGoal.LeftHand) return AvatarIKGoal.LeftHand;
            if (goal == IKGoal.RightFoot) return AvatarIKGoal.RightFoot;
            return AvatarIKGoal.RightHand;
        }

        /// <summary>
        /// Both overloads route through IKGoal so the bone mapping lives in one method.
        /// </summary>
        public static HumanBodyBones toBodyBone(AvatarIKGoal goal)
        {
            return toBodyBone(toIkGoal(goal));
        }
        
        public static HumanBodyBones toBodyBone(AvatarTarget goal)
        {
            return toBodyBone(toIkGoal(goal));
        }

        public static HumanBodyBones toBodyBone(IKGoal goal)
        {
            if (goal == IKGoal.LeftFoot) return HumanBodyBones.LeftFoot;
            if (goal == IKGoal.LeftHand) return HumanBodyBones.LeftHand;
            if (goal == IKGoal.RightFoot) return HumanBodyBones.RightFoot;
            return HumanBodyBones.RightHand;
        }

        /// <summary>
        /// Matches LF, LH and RF exactly and case-sensitively; any other string yields RightHand,
        /// and a null string throws.
        /// </summary>
        public static IKGoal stringToIKGoal(string bone)
        {
            if (bone.Equals("LF")) return IKGoal.LeftFoot;
            if (bone.Equals("LH")) return IKGoal.LeftHand;
            if (bone.Equals("RF")) return IKGoal.RightFoot;
            return IKGoal.RightHand;
        }
    }

    private void Start()
    {
        // Clearing inited before calling init makes init run its full setup here.
        tr = transform;
        inited = false;
        init();

        animator = GetComponent<Animator>();
        ikc = GetComponent<IKControl>();
        columns = ActiveColumns.getInstance();
    }


    /// <summary>
    /// Logs, for each foot point found again in parts by transform, whether both entries are the
    /// same object.
    /// </summary>
    [Inspect]
    private void testReferencing()
    {
        foreach (var p in footParts)
        {
            foreach (var fp in parts)
            {
                if (p.point == fp.point)
                {
                    Debug.Log(p + "test: " + (p == fp));
                }
            }
        }
    }

    IKControl.IKSetup setup;

    /// <summary>
    /// Record the last requested move and the correction returned for it.
    /// </summary>
    Vector3 originalMove, correctedMove;
    float size;
    /// <summary>
    /// The falling block passed to LifeControl.die at the last death.
    /// </summary>
    private PartHandler lastDieHandler;

    /// <summary>
    /// Returns the mean correction of the nearby corrected points, or move itself when none
    /// qualifies; flowMode is passed only to the body-center alignment.
    /// </summary>
    public Vector3 calculateMove(Vector3 move, bool flowMode = false)
    {
        originalMove = move;
        direction.angle = CollisionResolver.getPositionAngle(centerOfBody.position);
        direction.height = centerOfBody.position.y;

        // When the body center is inside terrain, angle and height come from aligning the center
        // itself in mode all, so the points resolve against a pushed-out body.
        if (collisionResolver.isInTerrain(CollisionResolver.getStep(direction.angle),
            CollisionResolver.heightToStepHeight(centerOfBody.position.y)))
        {
            Vector3 alignment = collisionResolver.alignPosition(
                centerOfBody.position,
                centerOfBody.position,
                CollisionResolver.mode.all,
                out direction.angle, out unusedStep, out unusedStepPos, out unusedHeight, out unusedMode,
                flowMode
            );
            direction.height = alignment.y;
        }

        Vector3 avgCorrection = Vector3.zero;

        stationaryPoint = null;

        int corrections = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            var part = parts[i];
            // Every point is tested at its pre-IK position shifted by the same move.
            var realTargetPos = part.positionBeforeIk + move;

            var forceMode = CollisionResolver.mode.all;

            // && binds tighter than ||, so each limb is only restricted when its own align flag is
            // on.
            if (
                part.hand && alignHand
                || part.foot && alignFoot
            )
            {
                forceMode = CollisionResolver.mode.horizontalActive;
            }

            part.lastData =
                collisionResolver.alignPosition2(realTargetPos, part.lastData, direction, forceMode);

            // Top entry of this point's step, taken before the crush check so it can be passed to
            // LifeControl.die.
            var closestHandler = columns.strictActiveFallings[part.lastData.step].Peek();
            // Positive means the point was pushed down; e.g. requested y 5.0 and corrected y 4.7
            // give 0.3, and vTerrainDistance becomes 0.
            float height = part.lastData.originalPosition.y - part.lastData.correctedPosition.y;
            part.vTerrainDistance = height > 0 ? 0 : collisionResolver.getVDistanceFromTerrain(part.lastData.correctedPosition.y, part.lastData.step);
            part.stayOnThisPoint = part.vTerrainDistance < stayDetectTreshold;
            // Only hands under alignHand are flagged here; feet are flagged after the loop.
            part.shoudStayOnThisPoint = part.stayOnThisPoint && part.hand && alignHand;

            part.lastMove = part.point.position - part.lastPosition;
            part.lastMagnitude = part.lastMove.magnitude;
            part.speed = part.lastMagnitude / Time.deltaTime;
            part.lastPosition = part.point.position;
            // At 60 fps the blend factor is 10/60 ≈ 0.17, so speedSmooth closes about a sixth of
            // the gap to speed each frame.
            part.speedSmooth = Mathf.Lerp(part.speedSmooth, part.speed, Time.deltaTime * 10);

            // A point counts as crushed when a vertical correction pushed it down, or when a
            // horizontal correction leaves terrain half a unit ahead of or behind it along the
            // body's forward axis.
            if (
                (part.lastData.mode == CollisionResolver.mode.verticalActive && height > 0)
                || part.lastData.mode == CollisionResolver.mode.horizontalActive
                   && (
                       collisionResolver.isInTerrain(part.lastData.correctedPosition + tr.forward * 0.5F)
                       ||
                       collisionResolver.isInTerrain(part.lastData.correctedPosition - tr.forward * 0.5F)
                   )
            )
            {
                // Only a crushed point faster than dieLimit kills; slower ones are just corrected.
                if (part.dieLimit < part.speed)
                {
                    lastDieHandler = closestHandler;
                    lc.die(closestHandler);
                    // Lifts the killing block, if a falling one did it, by the push distance
                    // before returning, so the remaining points are skipped this frame.
                    if (closestHandler != null)
                        closestHandler.transform.position +=
                            new Vector3(0, height, 0);
                    return Vector3.zero;
                }
            }

            // A NaN smooth speed restarts from the current speed.
            if (float.IsNaN(part.speedSmooth))
            {
                part.speedSmooth = part.speed;
            }

            // Average move.
            if (part.lastData.corrected)
            {
                // corr is measured from the pre-IK position, so it already contains move and the
                // average replaces the move. Only basic, hand and foot points with corrections
                // shorter than 1 count; e.g. (0.2,0,0) and (0,0.4,0) average to (0.1,0.2,0).
                if (part.basic || part.hand || part.foot)
                {
                    var corr = part.lastData.correctedPosition - part.positionBeforeIk;
                    size = corr.magnitude;
                    if (size < 1)
                    {
                        avgCorrection += corr;
                        corrections++;
                    }
                }
            }


            // Calculate stationary point.
            if ((part.basic)
                || (part.hand && alignHand)
                || (part.foot && alignFoot)
            )
            {
                // Among eligible points, the one with the smallest last movement wins, provided it
                // lies within 0.1 of terrain.
                if (stationaryPoint == null || part.lastMagnitude < stationaryPoint.lastMagnitude)
                {
                    if (part.vTerrainDistance < 0.1f)
                    {
                        stationaryPoint = part;
                    }
                }
            }

            if (stationaryPoint == null && part.root)
            {
                stationaryPoint = part;
            }
        }

        avgCorrection = corrections == 0 ? move : (avgCorrection / corrections);
        float minAngle = 360;
        Point closestFoot = null;
        // Finds the foot whose angle is closest to the root's. Other feet within 0.15 of length,
        // converted by lengthToAngle, that already touch terrain are also marked to stay.
        for (int i = 0; i < footParts.Length; i++)
        {
            float angle = Mathf.Abs(Mathf.DeltaAngle(
                footParts[i].lastData.posAngle,
                root.lastData.posAngle
            ));
            // closestFoot == null lets the first foot win even when its angle is not below 360.
            if (angle < minAngle || closestFoot == null)
            {
                minAngle = angle;
                closestFoot = footParts[i];
            }

            if (angle < 0.15f * CollisionResolver.lengthToAngle && footParts[i].stayOnThisPoint)
            {
                footParts[i].shoudStayOnThisPoint = true;
            }
        }

        // Throws when footParts is empty, so at least one foot point must be configured.
        closestFoot.shoudStayOnThisPoint = true;

        correctedMove = avgCorrection;
        return avgCorrection;
    }

    /// <summary>
    /// Counts hand and foot points first so both arrays are sized exactly, then fills them in a
    /// second pass; the first pass also picks root and each point's rigidbody.
    /// </summary>
    void init()
    {
        if (inited && Application.isPlaying)
        {
            return;
        }
        collisionResolver = FindObjectOfType<CollisionResolver>();
        int handParts = 0;
        int footParts = 0;

        foreach (var part in parts)
        {
            if (part.hand)
            {
                handParts++;
            }
            else if (part.foot)
            {
                footParts++;
            }
            else if (part.root)
            {
                root = part;
            }

            part.FindNearRigidbody();
        }

        this.handParts = new Point[handParts];
        this.footParts = new Point[footParts];

        int indexHand = 0;
        int indexFoot = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].foot && !parts[i].hand)
            {
                this.footParts[indexFoot++] = parts[i];
            }
            else if (parts[i].hand)
            {
                this.handParts[indexHand++] = parts[i];
            }
        }

        inited = true;
        // LifeControl is looked up here so that calculateMove can call die.
        lc = GetComponent<LifeControl>();
    }
}
