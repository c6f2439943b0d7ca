/*
 * Decides each frame whether the character stands on terrain and which foot carries it, and writes
 * this to the animator parameters held by MotionControl's mp. Start pairs each foot point of the
 * PointCollisionController with the nearer foot bone. Update reads their terrain distance and
 * collision mode, falling back to the root point. autoEnabler runs on each TerrainChanged event.
 * It turns on the per-foot ground offset only when the first predicted terrain value is above the
 * second or negative, and otherwise zeroes it.
 */
using UnityEngine;

[RequireComponent(typeof(PointCollisionController))]
[RequireComponent(typeof(PredictionCircleTerrainScanner))]
[RequireComponent(typeof(MotionControl))]
[RequireComponent(typeof(Animator))]
public class StayParametersProvider : MonoBehaviour {
    PointCollisionController controller;
    PredictionCircleTerrainScanner ts;
    Animator animator;
    MotionControl mc;
    bool _stay;
    public bool stay { get { return _stay; } set { _stay = value; } }
    bool touchingByFoot;
    AvatarTarget lastSoundLeg;
    public AvatarTarget stayLeg;
    [AdvancedInspector.Inspect]
    public PointWithTarget[] footPoints;
    PointCollisionController.Point rootPoint;

    /// <summary>
    /// Inspector readout of the first foot point's vTerrainDistance, or -1 when there are no foot
    /// points.
    /// </summary>
    [AdvancedInspector.Inspect]
    float test
    {
        get
        {
            if (footPoints != null && footPoints.Length > 0)
                return footPoints[0].point.vTerrainDistance;
            else
                return -1;
        }
    }

    [AdvancedInspector.Inspect]
    void testReferencing() {
        foreach (var item in footPoints) {
            foreach (var part in controller.parts) {
                if(item.point.point == part.point) {
                    Debug.Log(item.point.ToString() + "test: " + (item.point == part));
                }
            }
        }
    }

    /// <summary>
    /// Set by autoEnabler; gates writing stayFootGround in Update.
    /// </summary>
    bool provide = false;

    public class PointWithTarget
    {
        public PointCollisionController.Point point;
        public AvatarTarget target;

        /// <summary>
        /// Labels the point with whichever foot bone of the humanoid rig is nearer to it; a tie
        /// goes to RightFoot.
        /// </summary>
        public PointWithTarget(ref PointCollisionController.Point point, Animator animator)
        {
            this.point = point;
            float DL, DR;
            DL = Vector3.Distance(point.point.transform.position, animator.GetBoneTransform(HumanBodyBones.LeftFoot).position);
            DR = Vector3.Distance(point.point.transform.position, animator.GetBoneTransform(HumanBodyBones.RightFoot).position);
            target = (DL < DR) ? AvatarTarget.LeftFoot : AvatarTarget.RightFoot;
        }
    }

    void OnEnable()
    {
        // Components are looked up only while the fields are null, so enabling again reuses them;
        // RequireComponent keeps them present.
        if (controller == null)
            controller = GetComponent<PointCollisionController>();
        if (ts == null)
            ts = GetComponent<PredictionCircleTerrainScanner>();
        if (animator == null)
            animator = GetComponent<Animator>();
        if (mc == null)
            mc = GetComponent<MotionControl>();
    }

    void Start() {
        // Relies on OnEnable having found controller and animator, which it does first on an
        // enabled object.
        footPoints = new PointWithTarget[controller.footParts.Length];
        for (int i = 0; i < controller.footParts.Length; i++)
        {
            footPoints[i] = new PointWithTarget(ref controller.footParts[i], animator);
        }
        rootPoint = controller.root;

        LevelOperations.Instance.subscribe<TerrainChanged>(autoEnabler);
    }

    void autoEnabler() {
        // Needs more than two predicted values: 2 then 1 turns it on, 1 then 2 turns it off, and a
        // negative first value turns it on.
        provide = (ts.localPredictedTerrain.Length > 2 && (ts.localPredictedTerrain[0] > ts.localPredictedTerrain[1] || ts.localPredictedTerrain[0] < 0));
        if (!provide)
            mc.mp.SetFloat(mc.mp.stayFootGround, 0);
    }

    void Update () {
        PointWithTarget closestPoint = null; 
        touchingByFoot = false;
        for (int i = 0; i < footPoints.Length; i++) {
            CollisionResolver.mode state = footPoints[i].point.lastData.mode;
            // A foot counts as touching only in a vertical, verticalActive or diagonal mode and
            // within half a unit of the terrain either way.
            if(state == CollisionResolver.mode.vertical || state == CollisionResolver.mode.verticalActive || state == CollisionResolver.mode.diagonal) {
                if(footPoints[i].point.stayOnThisPoint && Mathf.Abs(footPoints[i].point.vTerrainDistance) < .5f) {
                    touchingByFoot = true;
                }
            }
            // Among points flagged to stand on, the one with the smallest terrain distance is
            // taken, which may differ from the touching one.
            if (footPoints[i].point.shoudStayOnThisPoint) {
                if (closestPoint == null || footPoints[i].point.vTerrainDistance < closestPoint.point.vTerrainDistance) {
                    closestPoint = footPoints[i];
                }
            }
        }
        if (!touchingByFoot) {
            // With no foot touching, the root point within 0.01 of terrain counts instead.
            touchingByFoot = rootPoint.vTerrainDistance < 0.01f;
        }
        mc.mp.SetBool(mc.mp.stay, touchingByFoot);
        if (closestPoint != null) {
            stayLeg = closestPoint.target;
            // True when the closest point is within 0.05 of terrain, moving down, and moved more
            // than 0.05 last step.
            stay = (closestPoint.point.vTerrainDistance < 0.05f && closestPoint.point.lastMove.y < 0 && closestPoint.point.lastMagnitude > 0.05f);
            if (provide)
            {
                // Signed by foot: a right foot 0.3 above terrain gives 0.3, a left foot gives
                // -0.3, and a point below terrain gives 0.
                mc.mp.SetFloat(mc.mp.stayFootGround, closestPoint.target == AvatarTarget.RightFoot ? Mathf.Max(0, closestPoint.point.vTerrainDistance) : -Mathf.Max(0, closestPoint.point.vTerrainDistance));
            }
        }
	}

}
