// Stand-in for the engine's animation and rigid body side as the runner uses it: the Animator's int,
// bool and trigger parameters, its current state (Play; no clips, so a state runs for its time and
// root motion is zero), bones found as children named after HumanBodyBones, and its animation step
// that calls OnAnimatorMove and OnAnimatorIK(0) on its object each frame; AnimatorStateInfo,
// AvatarTarget, AvatarIKGoal, HumanBodyBones, StateMachineBehaviour; Rigidbody (velocity and forces
// are kept, nothing is simulated).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest,
        Neck, Head, LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm,
        LeftHand, RightHand
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get { return fullPathHash; } }
        /// <summary>Time in the state in state lengths (a state lasts one second at speed 1).</summary>
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return Animator.StringToHash(name) == fullPathHash; }
    }

    public partial class Animator : Behaviour
    {
        static readonly List<Animator> animators = new List<Animator>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        int state;
        float stateTime;

        static Animator() { Engine.AfterLateUpdate += Step; }

        public Animator() { animators.Add(this); }

        public float speed = 1f;
        /// <summary>Root motion of this frame: none, as there are no clips.</summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }
        public Vector3 bodyPosition
        {
            get { Transform hips = GetBoneTransform(HumanBodyBones.Hips); return hips != null ? hips.position : transform.position; }
        }
        public bool isMatchingTarget { get; private set; }

        public void InterruptMatchTarget(bool completeMatch) { isMatchingTarget = false; }
        public bool IsInTransition(int layerIndex) { return false; }

        public void Play(string stateName) { state = StringToHash(stateName); stateTime = 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullPathHash = state, normalizedTime = stateTime };
        }

        public Transform GetBoneTransform(HumanBodyBones bone)
        {
            return GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == bone.ToString());
        }

        // The by-name forms come first: the player's call command takes the first method of a name.
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public void SetFloat(int id, float value) { floats[id] = value; }
        public int GetInteger(int id) { return ints.TryGetValue(id, out int v) ? v : 0; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { ints[id] = value; }
        public bool GetBool(int id) { return bools.TryGetValue(id, out bool v) && v; }
        public void SetBool(int id, bool value) { bools[id] = value; }
        /// <summary>A trigger is a bool that stays set until reset (no transition consumes it).</summary>
        public void SetTrigger(int id) { bools[id] = true; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { bools[id] = false; }

        /// <summary>The animation step: state time advances, then the object's scripts get OnAnimatorMove and OnAnimatorIK(0).</summary>
        static void Step()
        {
            animators.RemoveAll(a => a.destroyed);
            foreach (var a in animators.ToList())
            {
                if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
                a.stateTime += Time.deltaTime * a.speed;
                foreach (var b in a.GetComponents<MonoBehaviour>().Where(b => b.enabled)) Engine.Call(b, "OnAnimatorMove");
                foreach (var b in a.GetComponents<MonoBehaviour>().Where(b => b.enabled && !b.destroyed)) Engine.Call(b, "OnAnimatorIK", 0);
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass = 1f;
        public Vector3 centerOfMass;
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        /// <summary>A force changes the velocity at once by its mode (Force and Acceleration over one fixed step); a kinematic body ignores it.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float scale = mode == ForceMode.VelocityChange ? 1f : mode == ForceMode.Impulse ? 1f / mass
                : mode == ForceMode.Acceleration ? Time.fixedDeltaTime : Time.fixedDeltaTime / mass;
            velocity += force * scale;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            angularVelocity += mode == ForceMode.VelocityChange ? torque : torque * (Time.fixedDeltaTime / mass);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
        }
    }
}
