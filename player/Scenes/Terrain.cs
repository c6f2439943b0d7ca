/*
 * Builds the game scene's ring in a single Build pass. It names the two cube layers, fills in the
 * Level, and gives it the player (with its MotionControl) and the tagged camera. It then adds the
 * managers that work beside the Level. Parts exists before the CircleMeshGenerator, which takes
 * the Level's step count and block height. The generator first generates its shapes and then sends
 * them to parts. BuildGround reuses the generator's thickness for the ground's side meshes and
 * calls the line adder's private buildPreload through reflection.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace GamePlayer
{
    /// <summary>
    /// The game's ring: the Level (30 columns, with the player and the camera), the terrain generator
    /// with the normal-play strategy, the piece catalogue baked from a small shape map as the editor
    /// did (CircleMeshGenerator.generateShapes, then sendToParts), the time scaler, the ground with
    /// the line adder, and the decorations and effects that answer the ring's events.
    /// </summary>
    public class TerrainScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "game" }; } }

        /// <summary>Project layers: pieces fall on one and land on the other.</summary>
        public const int FallingLayer = 8, StayLayer = 9;

        /// <summary>Rows from the bottom: 1 is the single block, 2 a bar, 3 an L, 4 a T.</summary>
        public static readonly string[] ShapeMap = { "10220300444", "00000330040" };

        public override void Build()
        {
            // The names written at these two indices must match fallingCubeLayerString and
            // stayCubeLayerString below, which give the Level the same layers by name.
            LayerMask.layerNames[FallingLayer] = "FallingCubes";
            LayerMask.layerNames[StayLayer] = "StayCubes";

            var levelObject = new GameObject("Level");
            var level = levelObject.AddComponent<Level>();
            levelObject.AddComponent<TutorialManager>().tutorialDone = true;
            level.circleSteps = 30;
            level.radius = 4.76f;
            level.blockHeight = 1;
            level.startBlockSpeed = 5;
            level.spawnSpeed = 1;
            // A one-bit mask: 1 << 9 is 512, so it covers layer 9 alone.
            level.stayCubes = 1 << StayLayer;
            level.settings.fallingCubeLayerString = "FallingCubes";
            level.settings.stayCubeLayerString = "StayCubes";

            var player = new GameObject("Player");
            // The player is placed at CollisionResolver's world position for (0, 0) on the ring's
            // radius of 4.76, before the Level takes its reference.
            player.transform.position = CollisionResolver.toWorldPos(0, 0, level.radius);
            level.player = player;
            level.playerTr = player.transform;
            level.Mc = player.AddComponent<MotionControl>();
            player.AddComponent<TrickManager>();

            var camera = new GameObject("Main Camera");
            // With this tag Camera.main finds the camera, and VisualsScene makes its own camera
            // only when Camera.main finds none.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(20, 8, 0);
            camera.transform.rotation = Quaternion.LookRotation(Vector3.left);
            level.cam = camera.AddComponent<Camera>();

            new GameObject("LevelOperations").AddComponent<LevelOperations>();
            var timeScaler = new GameObject("TimeScaler");
            timeScaler.AddComponent<ValueAnimator.ValAnimator>();
            timeScaler.AddComponent<TimeScaler>();

            var sceneSet = new GameObject("SceneSet").AddComponent<SceneSet>();
            sceneSet.defMaterial = new Material { name = "cubes" };
            sceneSet.actualScene.cubeColors = new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.9f, 0.3f), new Color(0.3f, 0.3f, 0.9f), new Color(0.9f, 0.9f, 0.3f) };

            var parts = new GameObject("Parts").AddComponent<Parts>();
            parts.flatParts = new[] { new FlatPart { id = 1 } };
            parts.partColliders = new PartColliderDictionary();
            var generator = new GameObject("CircleMeshGenerator").AddComponent<CircleMeshGenerator>();
            // The generator takes the Level's step count and block height, so the baked pieces are
            // cut to the ring's 30 columns and its block height.
            generator.stepCount = level.circleSteps;
            generator.height = level.blockHeight;
            generator.tickness = 0.5f;
            generator.shapeMap = ShapeMap;
            // generateShapes runs before sendToParts, and Parts, created above, already exists
            // when sendToParts runs.
            generator.generateShapes();
            generator.sendToParts();

            var terrain = new GameObject("Terrain").AddComponent<TerrainGenerator>();
            // NormalStrategy is a ScriptableObject, so it is made with CreateInstance.
            terrain.strategy = ScriptableObject.CreateInstance<NormalStrategy>();
            level.terrain = terrain;

            // BuildGround runs after the generator is set up, because it reads the generator's
            // tickness.
            BuildGround(level, generator);

            var nextLevel = new GameObject("NextLevelReached");
            nextLevel.AddComponent<Animation>().clip = new AnimationClip { name = "nextLevel" };
            nextLevel.AddComponent<NextLevelReached>();

            var follower = new GameObject("FloorFollower").AddComponent<CompleteFloorFollower>();
            follower.curve = AnimationCurve.Linear(0, 0, 1, 1);

            new GameObject("CubeToParticles", typeof(ParticleSystem), typeof(CubeToParticles));
            var trail = new GameObject("PartTrail");
            trail.AddComponent<ParticleSystem>();
            trail.AddComponent<PartTrail>().onSpeededUpCubeEnd = new UnityEvent();

            // The mask for the falling layer: 1 << 8 is 256.
            new GameObject("EnviromentTouching").AddComponent<EnviromentTouching>().layer = 1 << FallingLayer;
        }

        /// <summary>
        /// The ground the ring stands on, with the line adder's segments baked as the editor's
        /// buildPreload did and the complete line it merges them into.
        /// </summary>
        static void BuildGround(Level level, CircleMeshGenerator generator)
        {
            var ground = new GameObject("Ground");
            ground.AddComponent<GroundMover>();
            var lines = new GameObject("LineAdder");
            lines.transform.SetParent(ground.transform);
            lines.AddComponent<PartToLineConvertor>();
            var adder = lines.AddComponent<LineAdder>();
            // One NormalsEdit is shared by all three side meshes.
            var normals = new CircleMeshGenerator.NormalsEdit();
            // Each call bakes one side, chosen by SideMask, with the same step count, block height
            // and thickness as the pieces.
            adder.front = CircleMeshGenerator.generate(level.circleSteps, 1, level.blockHeight, generator.tickness, normals, SideMask.Front);
            adder.top = CircleMeshGenerator.generate(level.circleSteps, 1, level.blockHeight, generator.tickness, normals, SideMask.Top);
            adder.rear = CircleMeshGenerator.generate(level.circleSteps, 1, level.blockHeight, generator.tickness, normals, SideMask.Back);
            // buildPreload is non-public, so it is found and invoked through reflection, and only
            // after front, top and rear are assigned.
            typeof(LineAdder).GetMethod("buildPreload", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(adder, null);

            // The argument order here is front, rear, then top, unlike the order of the
            // assignments above.
            var line = TripleSideObject.Build(TransformData.Zero, adder.front, adder.rear, adder.top, "CompleteLinePrefab", false);
            var component = line.transform.gameObject.AddComponent<TripleSideComponent>();
            // The component's front is the line's own transform, while top and rear are the two
            // other objects that Build returned.
            component.front = line.transform;
            component.top = line.top.transform;
            component.rear = line.rear.transform;
            adder.completeLinePrefab = line.transform.gameObject;
        }
    }
}
