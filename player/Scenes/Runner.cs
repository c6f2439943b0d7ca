using System.Linq;
using Gesturator;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// The game scene's runner: the character with its Animator (default state WalkRun), motion and
    /// collision control, terrain scanner, jump, life, stand and corner crash checks and ragdoll;
    /// its bones (children named after HumanBodyBones, each a ragdoll rigid body) and body points;
    /// the collision resolver, the Animator state sniffer and the gesture control it listens to.
    /// Built onto the ring's player object (Level.player, with its MotionControl).
    /// </summary>
    public class RunnerScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "game" }; } }

        public override int Order { get { return 1; } }

        public static readonly string[] States = { "WalkRun", "Stand", "Jump", "Roll", "Fall", "Trick" };

        public override void Build()
        {
            new GameObject("CollisionResolver").AddComponent<CollisionResolver>();
            new GameObject("Gesturator").AddComponent<GesturatorRoot>();

            var level = Object.FindObjectOfType<Level>();
            var runner = level.player;
            var tr = runner.transform;
            var animator = runner.AddComponent<Animator>();
            animator.Play("WalkRun");
            var reference = Child(tr, "Reference", Vector3.zero, false);
            var root = Child(tr, "Root", Vector3.zero, false);
            // The skeleton's root rests at the character's origin; the ragdoll puts it back there.
            var armature = Child(tr, "Armature", Vector3.zero, false);
            var hips = Child(armature, "Hips", new Vector3(0, 0.9f, 0), true);
            var head = Child(hips, "Head", new Vector3(0, 0.8f, 0), true);
            var leftFoot = Child(hips, "LeftFoot", new Vector3(0, -0.85f, 0.1f), true);
            var rightFoot = Child(hips, "RightFoot", new Vector3(0, -0.85f, -0.1f), true);
            var leftHand = Child(hips, "LeftHand", new Vector3(-0.25f, 0.1f, 0), true);
            var rightHand = Child(hips, "RightHand", new Vector3(0.25f, 0.1f, 0), true);

            var controller = runner.AddComponent<PointCollisionController>();
            controller.centerOfBody = hips;
            controller.parts = new[]
            {
                new PointCollisionController.Point { point = root, root = true, dieLimit = 100 },
                new PointCollisionController.Point { point = leftFoot, foot = true, dieLimit = 5, ik = PointCollisionController.IKGoal.LeftFoot },
                new PointCollisionController.Point { point = rightFoot, foot = true, dieLimit = 5, ik = PointCollisionController.IKGoal.RightFoot },
                new PointCollisionController.Point { point = leftHand, hand = true, dieLimit = 5, ik = PointCollisionController.IKGoal.LeftHand },
                new PointCollisionController.Point { point = rightHand, hand = true, dieLimit = 5, ik = PointCollisionController.IKGoal.RightHand },
                new PointCollisionController.Point { point = head, basic = true, dieLimit = 2 },
            };
            var mc = level.Mc;
            // The terrain's debug layout (placeDebug): the runner's column and the next one to the
            // right (steps count down to the right) a block high, then a wall of two.
            level.terrain.terrainToGenerate = "1" + new string('0', level.circleSteps - 3) + "21";
            // The debug spawn (forceAdd): a single block over the runner's column.
            level.terrain.forcePart = 1;
            mc.foots = new[] { leftFoot, rightFoot };
            mc.head = head;
            mc.reference = reference;
            mc.alignData = new Alignator();
            runner.AddComponent<PredictionCircleTerrainScanner>();
            runner.AddComponent<JumpResolver>();
            runner.AddComponent<LifeControl>();
            runner.AddComponent<IKControl>();
            runner.AddComponent<StayParametersProvider>();
            var ccc = runner.AddComponent<CornerCrashChecker>();
            ccc.leftFoot = leftFoot;
            ccc.rightFoot = rightFoot;
            var ragdoll = runner.AddComponent<RagdollControl>();
            ragdoll.root = armature;
            ragdoll.bones = hips.GetComponentsInChildren<Rigidbody>();

            var sniffer = new GameObject("AnimatorStateSniffer").AddComponent<AnimatorStateSniffer>();
            sniffer.animator = animator;
            sniffer.states = States;
        }

        static Transform Child(Transform parent, string name, Vector3 localPosition, bool bone)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            if (bone)
            {
                go.AddComponent<Rigidbody>();
                go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            }
            return go.transform;
        }
    }
}
