/*
 * Switches a character between animation and a physics ragdoll. Start caches the rigidbody bones
 * and every transform under root, turns the bone colliders into triggers, and calls
 * enableRagdoll(false) to enter the animated state. enableRagdoll toggles the Animator,
 * MotionControl and the controller's disablePoints, detaches or reattaches root, and flips every
 * bone between kinematic and dynamic. It then gives each uncorrected tracked point's recent motion
 * to its rigidbody and sets trigger mode on the top staying terrain handlers. Leaving the ragdoll
 * records bone rotations and opens a timed blend window checked in LateUpdate.
 */
using UnityEngine;
using AdvancedInspector;

public class RagdollControl : MonoBehaviour
{
    public bool enable;

    private bool state;
    [Expandable(false), Group("Nastaveni")] public Rigidbody[] bones;
    private Transform[] _bones;
    [HideInInspector] public Animator animator;
    [HideInInspector] public MotionControl mc;
    [HideInInspector] public PointCollisionController controller;
    [Expandable(false), Group("Nastaveni")] public Transform scaleObject;
    [Expandable(false), Group("Nastaveni")] public Transform root;
    [Group("Nastaveni", 1F, 1F, 0.0F, 0.3F)] public float blendSpeed = 0.5F;
    private Vector3[] lastBonesMove;
    private Vector3[] lastBonesTorque;

    [Group("Nastaveni"), Descriptor("Multiplikator sily", "")]
    public float force = 0.3F;
    private Transform[] allBones;
    private Quaternion[] storedBones;
    private Vector3 storedPos;
    [Expandable(false), Group("Nastaveni")] public float maxRagdollForce = 2;
    [HideInInspector] public float blendStart;
    private bool doBlend = false;
    bool applyForce;

    void Reset()
    {
        // Collects every active Rigidbody in the loaded scenes, not only this character's.
        bones = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
    }

    void Start()
    {
        lastBonesMove = new Vector3[bones.Length];
        lastBonesTorque = new Vector3[bones.Length];

        animator = gameObject.GetComponent<Animator>();
        controller = gameObject.GetComponent<PointCollisionController>();
        mc = gameObject.GetComponent<MotionControl>();

        allBones = root.GetComponentsInChildren<Transform>();
        storedBones = new Quaternion[allBones.Length];
        _bones = new Transform[bones.Length];
        for (var i = 0; i < bones.Length; i++)
        {
            _bones[i] = bones[i].gameObject.transform;
            bones[i].GetComponent<Collider>().isTrigger = true;
        }

        // Stored so that leaving the ragdoll can reattach root.
        originalParent = root.parent;
        enableRagdoll(false);
    }

    Transform originalParent;
    // Starts as ragdolled so that Start's enableRagdoll(false) sets up the animated state.
    private bool actualStatus = true;

    public void enableRagdoll(bool status)
    {
        // A call that repeats the current status does nothing.
        if (actualStatus == status)
        {
            return;
        }

        actualStatus = status;
        controller.disablePoints = status;

        animator.enabled = !status;

        if (status == true)
        {
            originalParent = root.parent;
            // Unparented root moves in world space, and setting enabled keeps LateUpdate running.
            root.SetParent(null);
            enabled = true;
        }
        else
        {
            root.SetParent(originalParent);
            // Reattaching snaps root to its parent's origin.
            root.localPosition = Vector3.zero;
        }

        mc.enabled = !status;

        foreach (var joint in bones)
        {
            joint.velocity = Vector3.zero;
            joint.angularVelocity = Vector3.zero;
            // Velocities are cleared before switching kinematic, so no stale motion carries over.
            joint.isKinematic = !status;
            joint.AddForce(new Vector3(0, 0, 0), ForceMode.VelocityChange);
            joint.AddTorque(new Vector3(0, 0, 0), ForceMode.VelocityChange);
            joint.GetComponent<Collider>().isTrigger = !status;
        }


        foreach (var part in controller.parts)
        {
            if (part.nearRigidbody != null && !part.lastData.corrected)
            {
                // The last movement becomes a velocity capped at maxRagdollForce; e.g. 0.05 over
                // 0.02 s is 2.5, clamped to 2.
                var force = Vector3.ClampMagnitude((part.lastMove) / Time.unscaledDeltaTime, maxRagdollForce);
                part.nearRigidbody.AddForceAtPosition(force, part.point.position, ForceMode.VelocityChange);
            }
        }


        var activeColumns = Level.Instance.terrain.activeColumns.activeFallings;
        var stayingColumns = Level.Instance.terrain.activeColumns.lastStayHandlers;
        if (activeColumns != null)
        {
            for (var i = 0; i < activeColumns.Length; i++)
            {
                // Top staying handlers get SetTrigger(!status), the same flag given to the bone
                // colliders.
                if (stayingColumns[i].Peek() != null) stayingColumns[i].Peek().SetTrigger(!status);
            }
        }

        state = status;
        enable = status;

        if (!status)
        {
            // Leaving the ragdoll records the root position and every bone rotation, then opens
            // the blend window.
            storedPos = root.transform.position;
            int index = 0;
            foreach (var bone in allBones)
            {
                storedBones[index] = bone.rotation;
                storedBones[index] = bone.rotation;
                index++;
            }

            blendStart = Time.time;
            doBlend = true;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // doBlend stays on for blendSpeed seconds after blendStart and is then cleared.
        if (doBlend && (Time.time - blendStart) <= blendSpeed)
        {
            int index = 0;
            foreach (var bone in allBones)
            {
                index++;
            }
        }
        else
        {
            doBlend = false;
        }
    }
}
