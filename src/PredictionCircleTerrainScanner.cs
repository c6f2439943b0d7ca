/*
 * Scans the circle of terrain steps around the player once per frame and feeds the results to the
 * motion animator. Update reads the player's step, floor and in-step position from mc, then walks
 * every step outward in the facing direction. For each step it gets a height (predicted with
 * growing penalties while running, otherwise the staying terrain) and derives front, high, back,
 * edge and active-wall distances. Relative heights go to animator parameters, and
 * PlayerPosChanged, PlayerHeightChanged and TerrainChanged fire when their inputs change. A
 * PlayerStartTransition snapshots the previous prediction for gizmo display.
 */
using System.Diagnostics;
using UnityEngine;
using AdvancedInspector;
using Debug = UnityEngine.Debug;

public class PredictionCircleTerrainScanner : CircleTerrainScanner
{
    [ReadOnly, Expandable(false)] public TerrainGenerator terrainGenerator;
    /// <summary>
    /// The player's fractional position inside the current step, copied from mc every frame.
    /// </summary>
    [ReadOnly] public float stepPosition;
    /// <summary>
    /// Extra prediction penalty added per unit of height change between consecutive scanned steps.
    /// </summary>
    public float edgeTimePenalisation = 0.25f;
    /// <summary>
    /// Absolute step index of the current iteration in Update.
    /// </summary>
    int j;

    /// <summary>
    /// Indexed by distance from the player in the facing direction, holding height minus the
    /// player's floor.
    /// </summary>
    public int[] localPredictedTerrain;
    /// <summary>
    /// Indexed by absolute step, holding absolute height.
    /// </summary>
    public int[] predictedTerrain;
    [HideInInspector] public int[] predictedTerrainOnStateStart;
    [HideInInspector] public int[] lastFramePredictedTerrain;
    /// <summary>
    /// Hash of the last PlayerStartTransition received.
    /// </summary>
    public int cachedOnStateHash;

    /// <summary>
    /// Distance to the first active block ahead that stands as a wall between the player's
    /// reference point and head.
    /// </summary>
    public float distanceToActive;

    public bool prediction = true;
    /// <summary>
    /// Running sum of height-change penalties; reset at the start of every Update.
    /// </summary>
    private float currentPenalisation;
    private int lastHeight;
    [SerializeField] private Level level;
    /// <summary>
    /// Relative height of step 0, then of step 1; the edge search compares later steps against it.
    /// </summary>
    private int startEdgeReference;
    private int playerFloor;
    private int lastPlayerFloor;
    /// <summary>
    /// Frame of the last snapshot; the gizmos show the snapshot unconditionally on that frame and
    /// the next two.
    /// </summary>
    private int updatedAtFrame;


    private void Start()
    {
        // Subscribes after OnEnable has allocated the arrays that the handler copies into.
        LevelOperations.Instance.subscribe<PlayerStartTransition>(updateEntryTerrain, gameObject);
    }

    /// <summary>
    /// new hides the base method, so base.OnEnable is called explicitly; every array gets one entry
    /// per circle step, which Update and the gizmos index by.
    /// </summary>
    new void OnEnable()
    {
        base.OnEnable();
        terrainGenerator = FindObjectOfType<TerrainGenerator>();
        localPredictedTerrain = new int[Level.Instance.circleSteps];
        predictedTerrain = new int[Level.Instance.circleSteps];
        predictedTerrainOnStateStart = new int[Level.Instance.circleSteps];
        lastFramePredictedTerrain = new int[Level.Instance.circleSteps];
        level = Level.Instance;
    }

    /// <summary>
    /// Copies lastFramePredictedTerrain, the prediction as it stood when the latest Update began.
    /// </summary>
    public void updateEntryTerrain(PlayerStartTransition data)
    {
        for (int i = 0; i < predictedTerrain.Length; i++)
        {
            predictedTerrainOnStateStart[i] = lastFramePredictedTerrain[i];
        }

        updatedAtFrame = Time.frameCount;
        cachedOnStateHash = data.hash;
    }

    /// <summary>
    /// Returns true when mc or the falling data is missing. Otherwise it samples how far the top
    /// falling block still is above its destination, for the player's step and the next six steps
    /// in the facing direction, using 10 for an empty column. It returns false when the current
    /// column's value is above 8 and any of the next five is lower, or when one of the next four is
    /// under 2 (2.5 for the third). E.g. 1.5 two steps ahead gives false.
    /// </summary>
    bool toRollOrNotToRool()
    {
        if (mc == null)
        {
            return true;
        }

        var fallings = terrainGenerator.activeColumns.activeFallings;
        if (fallings == null)
        {
            return true;
        }

        var heights = new float[6 + 1];
        for (int i = 0; i < 6 + 1; i++)
        {
            var part = fallings[
                CollisionResolver.normalizeStep(playerPos + i * (int)mc.direction)
            ].Peek();

            if (part == null)
            {
                heights[i] = 10f;
            }
            else
            {
                heights[i] = part.transform.position.y - part.destinationY;
            }
        }

        if (heights[0] > 8)
        {
            if (heights[1] < heights[0]
                || heights[2] < heights[0]
                || heights[3] < heights[0]
                || heights[4] < heights[0]
                || heights[5] < heights[0]
            )
            {
                return false;
            }
        }

        if (
            heights[1] < 2 ||
            heights[2] < 2 ||
            heights[3] < 2.5 ||
            heights[4] < 2
        )
        {
            return false;
        }

        return true;
    }

    private void Update()
    {
        currentPenalisation = 0;

        // Snapshot before overwriting, for updateEntryTerrain.
        for (int i = 0; i < predictedTerrain.Length; i++)
        {
            lastFramePredictedTerrain[i] = predictedTerrain[i];
        }

        int cachedPlayerPos = playerPos;
        playerPos = mc.stepCorrected;

        int cachedPlayerFloor = playerFloor;
        playerFloor = mc.floor;
        playerPos = mc.stepCorrected;
        stepPosition = mc.stepPosition;


        
        // A change of step or floor fires PlayerPosChanged and refreshes the roll decision in the
        // animator.
        if(playerPos != cachedPlayerPos || playerFloor != cachedPlayerFloor){

            LevelOperations.Instance.call(BelderaEvent<PlayerPosChanged>.Default, gameObject);
            mc.mp.SetBool(mc.mp.betterRoll, toRollOrNotToRool());
        }

        // Each forward distance starts at the full circle, meaning nothing found, and is lowered
        // by the first matching step; distanceBack starts at 0.
        distance = level.circleSteps;
        distance = distanceToActive = level.circleSteps;

        distanceHigh = distance;
        distanceBack = 0;


        int direction = (int)mc.direction;

        // lastPlayerFloor is updated right after, so the event fires once per floor change.
        if (playerFloor != lastPlayerFloor)
        {
            LevelOperations.Instance.call(new PlayerHeightChanged(playerFloor));
        }

        lastPlayerFloor = playerFloor;

        forwardEdge = false;

        int height = 0;
        // The edge distance defaults to the rest of the current step, e.g. 0.3 when stepPosition
        // is 0.7.
        distanceEdge = 1 - stepPosition;
        bool predictedTerrainChanged = false;
        // Seeds lastHeight with the player's own step so the first penalty measures the change
        // from there.
        lastHeight = terrainGenerator.getPredictedHeight(playerPos, 0, playerPos);

        
        // Predicted heights in the loop need front > 1, so only a running player gets them.
        var front = mc.isRunning? 4: 0;


        var heightBehind = terrainGenerator.getPredictedHeight(
            CollisionResolver.normalizeStep(playerPos - direction),
            1f / front,
            playerPos);

        PartHandler last = null;
        for (int i = 0; i < level.circleSteps; i++)
        {
            // j walks the circle from the player's step in the facing direction, wrapping with
            // mod.
            j = playerPos + i * direction;
            if (j < 0)
            {
                j += level.circleSteps;
            }

            j = Beldera.CaMath.mod(j, level.circleSteps);
            if (prediction && TimeScaler.Instance.terrainTimeScale > 0.01 && front > 1)
            {
                // Penalty is the step delta from the player divided by front, plus earlier height
                // changes; e.g. a delta of 3 gives 0.75, and a prior jump of 2 at 0.25 per unit
                // adds 0.5.
                float penalisation = currentPenalisation +
                                     Mathf.Max(0,
                                         CollisionResolver.DeltaStep(playerPos, j) / (float)(front));
                height = terrainGenerator.getPredictedHeight(j, penalisation, playerPos);

                currentPenalisation += Mathf.Abs(height - lastHeight) * edgeTimePenalisation;
                lastHeight = height;
                
            }
            else
            {
                height = terrainGenerator.stayTerrain[j];
            }


            // Positive means the step rises above the player's floor.
            var val = height - playerFloor;

            last = terrainGenerator.activeColumns.activeFallings[j].Peek();


            // The first step ahead that rises above the floor, or has falling terrain half a unit
            // above it, sets distance from the player's exact position; e.g. i=3 with stepPosition
            // 0.4 gives 2.6. Once set, distance < i stops later steps.
            if (i < distance
                && i != 0)
            {
                if (val > (0) ||
                    mc.col.isInFallingTerrain(j,
                        playerFloor + 0.5f))
                {
                    distance = i - stepPosition;
                }
            }

            // Same test for a rise of more than one level or falling terrain 1.2 above the floor.
            if (i < distanceHigh
                && i != 0)
            {
                if (val > (1) ||
                    mc.col.isInFallingTerrain(j,
                        playerFloor + 1.2f))
                {
                    distanceHigh = i - stepPosition;
                }
            }


            // Measures back from the far side of the circle; e.g. 32 steps, i=30 and stepPosition
            // 0.4 give 32-30-1+0.4 = 1.4.
            if (val > 0 && i - 1 > distanceBack)
            {
                distanceBack = level.circleSteps - i - 1 + stepPosition;
            }

            // An active block counts as a wall when the reference point is below its floor at this
            // step and the head is above its bottom; heights and shapes are indexed by rotation
            // and by the offset from the block's step.
            if (last != null)
            {
                if (i < distanceToActive || i < distance)
                {
                    int dx = CollisionResolver.normalizeStep(j - last.position);
                    float activeFloor = last.part.heights[last.rotation][dx] + last.transform.position.y;
                    float bottom = last.part.shapes[last.rotation][dx] + last.transform.position.y;
                    if (mc.reference.position.y < activeFloor) //wall
                    {
                        if (mc.head.position.y > bottom)
                        {
                            distanceToActive = i - stepPosition;
                        }
                    }
                }
            }

            // The edge extends one step at a time while steps match step 1's height, but only if
            // step 1 is no higher than the floor and not lower than step 0. E.g. stepPosition 0.5
            // with steps 1 to 3 level gives 3.5, and the condition distanceEdge + 1 > i stops it
            // at the first mismatch.
            if (i > 1 && val == startEdgeReference && (distanceEdge + 1 > i))
            {
                distanceEdge = i + 1 - stepPosition;
            }
            else if (i == 1 && val <= 0 && val >= startEdgeReference)
            {
                distanceEdge = i + 1 - stepPosition;
            }


            if ((i <= (1)))
            {
                startEdgeReference = val;
            }

            // Any change in relative heights since the last frame raises TerrainChanged after the
            // loop.
            if (localPredictedTerrain[i] != val)
            {
                predictedTerrainChanged = true;
            }

            localPredictedTerrain[i] = val;

            predictedTerrain[j] = height;
            if (i == 1)

            {
                // fall0 gets how far the block one step ahead still has to fall, or 50 when the
                // column is empty.
                var falling = terrainGenerator.activeColumns.activeFallings[j].Peek();
                mc.mp.SetFloat(mc.mp.fall0, falling==null?50: falling.transform.position.y - falling.destinationY);
            }

            // Animator gets step 0, the three steps behind (the last indices) and up to five steps
            // ahead through structure.
            if (i == 0)
            {
                mc.mp.SetInteger(mc.mp.terrainPlayer, val);
            }
            else if (i == level.circleSteps - 1)
            {
                mc.mp.SetInteger(mc.mp.terrainB0, val);
            }
            else if (i == level.circleSteps - 2)
            {
                mc.mp.SetInteger(mc.mp.terrainB1, val);
            }
            else if (i == level.circleSteps - 3)
            {
                mc.mp.SetInteger(mc.mp.terrainB2, val);
            }
            else if (0 < i
                     && i <= steps)
            {
                structure[i - 1] = val;
                switch (i - 1)
                {
                    case 0:
                        mc.mp.SetInteger(mc.mp.terrain0, structure[0]);
                        break;
                    case 1:
                        mc.mp.SetInteger(mc.mp.terrain1, structure[1]);
                        break;
                    case 2:
                        mc.mp.SetInteger(mc.mp.terrain2, structure[2]);
                        break;
                    case 3:
                        mc.mp.SetInteger(mc.mp.terrain3, structure[3]);
                        break;
                    case 4:
                        mc.mp.SetInteger(mc.mp.terrain4, structure[4]);
                        break;
                }
            }
        }

        if (predictedTerrainChanged)
        {
            LevelOperations.Instance.call(BelderaEvent<TerrainChanged>.Default);
        }

        // A higher step behind or a lower step ahead makes a backward edge; a higher step ahead or
        // a lower step behind makes a forward edge.
        backwardEdge = localPredictedTerrain[localPredictedTerrain.Length - 1] > localPredictedTerrain[0] ||
                       localPredictedTerrain[1] < localPredictedTerrain[0];
        forwardEdge = localPredictedTerrain[1] > localPredictedTerrain[0] ||
                      localPredictedTerrain[localPredictedTerrain.Length - 1] < localPredictedTerrain[0];
        mc.mp.SetFloat(mc.mp.distance, distance);
        mc.mp.SetFloat(mc.mp.distanceBack, distanceBack);
        mc.mp.SetFloat(mc.mp.distanceEdge, distanceEdge);
    }

    private Mesh _debugMesh;

    public Mesh debugMesh
    {
        get
        {
            if (_debugMesh == null)
            {
                // Loaded from Parts on first access and cached.
                _debugMesh = Parts.Instance.getPart(Parts.Instance.getFlatPart(1).id).meshes[0];
            }

            return _debugMesh;
        }
    }

    /// <summary>
    /// In play mode, draws the relative terrain as scanned and, near the player, the snapshot taken
    /// at the last state start.
    /// </summary>
    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            // OnEnable sets the arrays and level reference when mc is missing.
            if (mc == null)
                OnEnable();
            int direction = (int)mc.direction;
            for (int i = 0; i < localPredictedTerrain.Length; i++)
            {
                var pos = new Vector3(0, localPredictedTerrain[i] - 1 + playerFloor, 0);
                var rot = Quaternion.Euler(
                    0,
                    (playerPos + direction * i) * 360 / level.circleSteps,
                    0);
                Gizmos.color = new Color(1, 0, 1, 0.2f);
                // Jumping to Length-8 draws only indices 0 to 7 and the last eight, e.g. 24 to 31
                // with 32 steps.
                if (i == 8)
                {
                    i = localPredictedTerrain.Length - 8;
                }

                PartHandler
                    .drawCube((playerPos + direction * i), localPredictedTerrain[i] - 1 + playerFloor);
            }


            for (int i = 0; i < predictedTerrainOnStateStart.Length; i++)
            {
                var pos = new Vector3(0, predictedTerrainOnStateStart[i] - 1 + 0.05f, 0);
                var rot = Quaternion.Euler(
                    0,
                    i * 360 / level.circleSteps,
                    0);
                Gizmos.color = new Color(1, 1, 0, 0.2f);
                // Only steps within 45 degrees of the player are drawn. The snapshot shows for
                // three frames after it is taken, and afterwards only where it differs from the
                // current prediction.
                if (Mathf.Abs(Mathf.DeltaAngle(
                        i * 360 / level.circleSteps,
                        playerPos * 360 / level.circleSteps)) < 45f)
                {
                    if (updatedAtFrame + 3 > Time.frameCount)
                    {
                        PartHandler
                            .drawCube((i), predictedTerrainOnStateStart[i] - 1 + 0.05f);
                    }
                    else if (
                        predictedTerrainOnStateStart[i] != predictedTerrain[i]
                    )
                    {
                        PartHandler
                            .drawCube((i), predictedTerrainOnStateStart[i] - 1 + 0.05f);
                    }
                }
            }
        }
    }
}
