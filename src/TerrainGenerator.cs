/*
 * Builds and maintains a circular terrain made of falling parts. terrain holds predicted column
 * heights including parts still falling, while stayTerrain holds only heights of parts at rest,
 * and the floor derives from the lowest stayTerrain column. generatePart takes a pooled
 * PartHandler, stacks the part's shape into terrain through AddTerrain, places and rotates it on
 * the ring, and registers it in activeColumns with a clone of terrain as its after-state. Start
 * resets both arrays, builds or reconnects the handler and collider pools, and starts recording;
 * each Update lets the strategy spawn parts while generate is on. getTerrainState and
 * restoreTerrainState save and rebuild the whole arrangement.
 */
using AdvancedInspector;
using Beldera;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
public class TerrainGenerator : MonoBehaviour
{
    public UnityEvent OnCubeDestroyed = new UnityEvent();
    public bool generate = true;
    public bool upside = false;
    public float maxSpeedMultiplication = 3f;
    public float minDistanceToMultiplicate = 3f;
    [SerializeField]
    public Preload<PartHandler> handlers = new Preload<PartHandler>();
    [HideInInspector]
    public Preload<BoxCollider> colliders = new Preload<BoxCollider>();
    [HideInInspector]
    public ActiveColumns activeColumns = ActiveColumns.getInstance();
    public int activeCubeCount = 15;
    public float setStayLimit = 0.4f;
    public int generalOffset = 15;
    public bool meshCollider = true;
    public float boxColliderOffset = 0.2f;
    public int preloadLineCount = 4;
    /// <summary>
    /// Predicted height per ring step, counting parts still falling. It is resized to circleSteps
    /// in OnEnable and resetTerrain.
    /// </summary>
    public int[] terrain = new int[1];
    /// <summary>
    /// Heights of parts already at rest. It is read by updateMaxFloor and used as the fallback in
    /// getPredictedHeight.
    /// </summary>
    public int[] stayTerrain = new int[1];
    public float moveTerrainUpSpeed = 1f;
    public GeneratorStrategy strategy;
    [ReadOnly]
    public int maxHeight;
    private MotionControl player;
    private Transform playerTr;
    private GameObject block;
    private int _maxFloor;
    /// <summary>
    /// Added on top of the physical floor by maxFloor and raised by moveTerrainUp, without changing
    /// any column.
    /// </summary>
    public int fakeFloorCount = 0;
    [Group("Debug generate")]
    public string terrainToGenerate;
    [Inspect, Group("Debug generate")]
    public int forcePart;
    [Inspect, Group("Debug generate")]
    public int forceRotation;
    [Inspect, Group("Debug generate")]
    public int forcePos;
    private int[] generateOnStart;
    private GameObject boxColliderPrefab;
    [ReadOnly]
    public bool preloaded;
    private int invokecounter;
    [Inspect, Group("Debug generate")]
    public void placeDebug()
    {
        // Generation is switched off first so the strategy adds nothing while the debug layout is
        // built on the cleared ring.
        generate = false;
        resetTerrain();
        generateFromString();
        debugGenerate();
    }
    public int maxFloor
    {
        get
        {
            return _maxFloor + fakeFloorCount;
        }
        set
        {
            _maxFloor = value;
        }
    }
    public int maxFloorPhysic { get { return _maxFloor; } }
    /// <summary>
    /// Recomputes the floor as the minimum of stayTerrain and raises maxHeight to the tallest
    /// column seen. TerrainFloorCompleted fires only when that minimum changes. Example:
    /// stayTerrain {2,3,2} with _maxFloor 1 sets it to 2, and the event carries maxFloor (2 plus
    /// fakeFloorCount) and 2.
    /// </summary>
    public void updateMaxFloor()
    {
        // Starting at int.MaxValue lets any column lower it. An empty stayTerrain would leave the
        // floor at int.MaxValue.
        int targetMaxFloor = int.MaxValue;
        for (int i = 0; i < stayTerrain.Length; i++)
        {
            targetMaxFloor = Mathf.Min(targetMaxFloor, stayTerrain[i]);
            maxHeight = Mathf.Max(maxHeight, stayTerrain[i]);
        }
        if (targetMaxFloor != _maxFloor)
        {
            _maxFloor = targetMaxFloor;
            LevelOperations.Instance.call(new TerrainFloorCompleted(maxFloor, _maxFloor, true));
        }
    }

    /// <summary>
    /// The snapshot copies stayTerrain, sized to circleSteps, and collects a record from each
    /// pooled handler that returns one. The live terrain array is not stored; restoreTerrainState
    /// rebuilds it from stayTerrain plus the parts that are not at rest.
    /// </summary>
    public TerrainState getTerrainState()
    {
        TerrainState state = new TerrainState();
        state.stayTerrain = new int[Level.Instance.circleSteps];
        Array.Copy(stayTerrain, state.stayTerrain, state.stayTerrain.Length);
        List<PartHandler.Record> records = new List<PartHandler.Record>();
        foreach (PartHandler handler in handlers)
        {
            PartHandler.Record record = handler.getRecord();
            if (record != null)
            {
                records.Add(record);
            }
        }
        state.parts = records.ToArray();
        return state;
    }

    /// <summary>
    /// Restores terrain state from record. Make sure to call this first before other classes read terrain generator.
    /// Handlers are set to inactive to make sure that at least. Note that collisions defined in prefabs are still hidden behind invoke delay.
    /// Call CollisionResolver.ResolveCollisions to resolve them
    /// </summary>
    /// <param name="state"></param>
    public void restoreTerrainState(TerrainState state)
    {
        // Columns are cleared and every handler is deactivated first, so the rebuild starts from
        // an empty ring.
        activeColumns.reset();
        foreach (PartHandler handler in handlers)
        {
            handler.gameObject.SetActive(false);
        }
        Array.Copy(state.stayTerrain, stayTerrain, state.stayTerrain.Length);
        // terrain starts equal to stayTerrain, and falling parts are stacked back on top in record
        // order. Because AddTerrain depends on the heights already present, the order of
        // state.parts decides each part's resting height.
        Array.Copy(state.stayTerrain, terrain, state.stayTerrain.Length);
        foreach (PartHandler.Record record in state.parts)
        {
            Part part = Parts.Instance.getPart(record.partId);
            PartHandler handler = handlers.get();
            handler.renderer.sharedMaterial = SceneSet.Instance.defMaterial;
            handler.filter.sharedMesh = part.meshes[record.rotation];
            SetColliderToPart(handler, part, record.rotation);
            handler.transform.position = new Vector3(0, record.initHeight, 0);
            handler.transform.eulerAngles = new Vector3(0, (float)record.position * 360 / Level.Instance.circleSteps, 0);
            if (!record.stay)
            {
                AddTerrain(part, record.rotation, record.position, ref terrain);
                activeColumns.add(handler, record.position, part.shapes[record.rotation].Length);
            }
            // Resting parts get the resting heights. Falling ones get terrain including themselves
            // and every earlier falling record.
            int[] terrainState = (record.stay) ? (int[])stayTerrain.Clone() : (int[])terrain.Clone();
            handler.restore(this, record.destination, part, record.rotation, record.position, terrainState, record.initHeight, record.fallingTime, record.upside);
        }
    }
    private void generateFromString()
    {
        // Each character becomes its char code minus 48, so a digit gives how many flat parts
        // debugGenerate stacks on that column.
        int[] parsedTerrain = new int[terrainToGenerate.Length];
        for (int i = 0; i < terrainToGenerate.Length; i++)
        {
            parsedTerrain[i] = ((int)terrainToGenerate[i]) - 48;
        }
        generateOnStart = parsedTerrain;
    }
    [Inspect, Group("Debug generate")]
    public string copyCurrentTerrain()
    {
        // TextEditor is used to put the text on the system clipboard. Heights are joined with no
        // separator, so a height of 10 or more contributes two digits.
        TextEditor textEditor = new TextEditor();
        textEditor.text = ArrayUtils.Join(String.Empty, terrain);
        Debug.Log("Terrain to copy: " + textEditor.text);
        textEditor.SelectAll();
        textEditor.Copy();
        return textEditor.text;
    }
    [Inspect(10), Group("Debug generate")]
    public void forceAdd()
    {
        Part part = Parts.Instance.getPart(forcePart);
        generatePart(part, forceRotation, forcePos, getOffset());
    }
    private void OnEnable()
    {
        // Arrays are sized to the ring and the player references are taken here, before Start
        // calls resetTerrain, which moves playerTr.
        terrain = new int[Level.Instance.circleSteps];
        stayTerrain = new int[Level.Instance.circleSteps];
        player = Level.Instance.player.GetComponent<MotionControl>();
        playerTr = Level.Instance.playerTr;
        // EndGame stops generation and Resurrect resumes it.
        LevelOperations.Instance.subscribe<EndGame>(fadeOut);
        LevelOperations.Instance.subscribe<Resurrect>(fadeIn);
    }
    private void Start()
    {
        resetTerrain();
        // When preloaded is already set, the handlers already under this object are reused instead
        // of building new ones.
        if (!preloaded) preload(); else reconnectPreloaded();
        TerrainRecorder.startRecord();
        // With generation off at start, terrainToGenerate is laid out instead.
        if (!generate)
        {
            generateFromString();
            debugGenerate();
        }
    }
    [Inspect]
    public void resetTerrain()
    {
        terrain = new int[Level.Instance.circleSteps];
        stayTerrain = new int[Level.Instance.circleSteps];
        // The player is dropped to height 0 to match the emptied ring.
        playerTr.position = new Vector3(playerTr.position.x, 0f, playerTr.position.z);
        activeColumns.reset();
        foreach (PartHandler handler in handlers)
        {
            handler.gameObject.SetActive(false);
        }
    }
    public void setStrategy(GeneratorStrategy strategy)
    {
        this.strategy = strategy;
    }
    private void debugGenerate()
    {
        int numberOfParts = 0;
        // The first loop only totals the parts. Column i then receives generateOnStart[i] copies
        // of flat part 1 at rotation 0, and each handler is restored at once with falling time
        // 100. Finally the player stands one unit above the column at its corrected step.
        for (int i = 0; i < generateOnStart.Length; i++)
        {
            numberOfParts += generateOnStart[i];
        }
        Vector2[] merge = new Vector2[numberOfParts];
        int h = 0;
        for (int i = 0; i < generateOnStart.Length; i++)
        {
            for (int j = 0; j < generateOnStart[i]; j++)
            {
                FlatPart part = Parts.Instance.getFlatPart(1);
                Part p = Parts.Instance.getPart(part.id);
                PartHandler handler = generatePart(p, 0, i);
                handler.restore(this, handler.destinationY, p, 0, i, handler.terrainAfter, handler.getRecord().initHeight, 100f, false);
            }
        }
        Level.Instance.playerTr.position = new Vector3(
            Level.Instance.playerTr.position.x,
            1 + terrain[Level.Instance.Mc.stepCorrected],
            Level.Instance.playerTr.position.z
        );
    }
    public void setGenerator(bool set)
    {
        generate = set;
    }
    private void Update()
    {
        if (strategy != null && generate)
        {
            strategy.StrategyUpdate();
        }
        // G toggles generation at runtime.
        if (Input.GetKeyDown(KeyCode.G))
        {
            generate = !generate;
        }
        // A command "id-rotation-position", such as "3-1-10", spawns part 3 with rotation 1 on
        // step 10 at the current offset height. The shared command is cleared before parsing, so
        // it runs once. Fewer than three fields, or non-numeric fields, throw.
        if (DebugTextCommands.COMMAND != string.Empty)
        {
            string command = DebugTextCommands.COMMAND;
            DebugTextCommands.COMMAND = string.Empty;
            if (command != string.Empty)
            {
                string[] fields = command.Split('-');
                Part part = Parts.Instance.getPart(int.Parse(fields[0]));
                generatePart(part, int.Parse(fields[1]), int.Parse(fields[2]), getOffset());
            }
        }
    }
    /// <summary>
    /// Drops the part onto the given columns and writes the new heights. For each covered column it
    /// computes terrain minus the shape value, relative to the first column. The column where this
    /// is largest is where the part rests, and minHeight is that column's height minus its shape
    /// value. Each column then becomes minHeight + heights[i]. Example: terrain {2,4}, shapes
    /// {0,1}, heights {1,2} gives differences 0 and 1, so minHeight 3 and the columns become {4,5}.
    /// Columns wrap by modulo, but position itself must lie inside the array.
    /// </summary>
    public int AddTerrain(Part part, int rotation, int position, ref int[] terrain)
    {
        int[] heights = part.heights[rotation];
        int[] shapes = part.shapes[rotation];
        // If every difference is -10 or less, minHeight stays 0.
        int maxHeightDifference = -10;
        int minHeight = 0;
        for (int i = 0; i < shapes.Length; i++)
        {
            int rotatedHeightDifference = terrain[(position + i) % terrain.Length] - shapes[i] - terrain[position] + shapes[0];
            if (rotatedHeightDifference > maxHeightDifference)
            {
                maxHeightDifference = rotatedHeightDifference;
                minHeight = (terrain[(position + i) % terrain.Length] - shapes[i]);
            }
        }
        for (int i = 0; i < shapes.Length; i++)
        {
            terrain[(position + i) % terrain.Length] = minHeight + heights[i];
        }
        return minHeight;
    }
    /// <summary>
    /// The spawn height sits generalOffset above the tallest predicted column; generatePart
    /// multiplies it by blockHeight.
    /// </summary>
    public int getOffset()
    {
        return Mathf.Max(terrain) + generalOffset;
    }
    public void reconnectPreloaded()
    {
        // Rebuilds the pools from existing children, including inactive ones. Box colliders are
        // matched by the "part collider" name that preload gives them.
        PartHandler[] existingHandlers = GetComponentsInChildren<PartHandler>(true);
        handlers = new Preload<PartHandler>();
        handlers.AddRange(existingHandlers);
        if (!meshCollider)
        {
            colliders = new Preload<BoxCollider>();
            BoxCollider[] existingColliders = GetComponentsInChildren<BoxCollider>(true);
            foreach (BoxCollider collider in existingColliders)
            {
                if (collider.gameObject.name.Contains("part collider"))
                {
                    colliders.Add(collider);
                }
            }
        }
    }

    [Inspect]
    public void preload()
    {
        // When already preloaded, existing handlers and colliders are destroyed first, so the pool
        // is rebuilt to preloadLineCount * circleSteps.
        if (preloaded)
        {
            reconnectPreloaded();
            foreach (PartHandler handler in handlers)
            {
                try
                {
                    DestroyImmediate(handler.gameObject);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
            handlers = new Preload<PartHandler>();
            foreach (BoxCollider collider in colliders)
            {
                try
                {
                    DestroyImmediate(collider.gameObject);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
            colliders = new Preload<BoxCollider>();
        }
        // Each handler gets a renderer, filter and mesh collider and stays inactive until
        // generatePart takes it. Its mesh collider is disabled when box colliders are used.
        for (int i = 0; i < preloadLineCount * Level.Instance.circleSteps; i++)
        {
            GameObject go = new GameObject("part" + i);
            go.transform.parent = transform;
            MeshRenderer rend = go.AddComponent<MeshRenderer>();
            rend.sharedMaterial = SceneSet.Instance.defMaterial;
            go.AddComponent<MeshFilter>();
            MeshCollider collider = go.AddComponent<MeshCollider>();
            collider.enabled = meshCollider;
            PartHandler handler = go.AddComponent<PartHandler>();
            go.SetActive(false);
            handlers.Add(handler);
        }
        // Box mode builds an inactive template spanning radius by blockHeight, centred one radius
        // outward. It clones the template three times per ring step into the shared colliders
        // pool.
        if (!meshCollider)
        {
            boxColliderPrefab = new GameObject("boxCollider");
            BoxCollider boxCollider = boxColliderPrefab.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(
                Level.Instance.radius,
                Level.Instance.blockHeight,
                Level.Instance.blockHeight);
            boxCollider.center = new Vector3(
                Level.Instance.radius,
                Level.Instance.blockHeight / 2,
                0);
            boxColliderPrefab.SetActive(false);
            boxColliderPrefab.layer = 10;
            for (var i = 0; i < 3 * Level.Instance.circleSteps; i++)
            {
                GameObject collider = Instantiate(boxColliderPrefab);
                collider.name = "part collider " + i;
                collider.SetActive(true);
                collider.transform.SetParent(transform);
                colliders.Add(collider.GetComponent<BoxCollider>());
            }
        }
        preloaded = true;
    }

    [Inspect]
    public void moveTerrainUp()
    {
        // updateMaxFloor raises its event only when the lowest column changes, but the
        // MoveTerrainUp event is always sent.
        fakeFloorCount++;
        updateMaxFloor();
        LevelOperations.Instance.call<MoveTerrainUp>(BelderaEvent<MoveTerrainUp>.Default);
    }

    public PartHandler generatePart(Part part, int rotation, int position)
    {
        return generatePart(part, rotation, position, getOffset());
    }
    void SetColliderToPart(PartHandler handler, Part part, int rotation)
    {
        if (meshCollider)
        {
            handler.collider.sharedMesh = part.meshes[rotation];
            //the part can fall in wierd situations that would make the convex collider non exiting
            //this ensures that collider won't become nonconvex
            handler.collider.convex = true;
            handler.collider.isTrigger = true;
        }
        else
        {
            // Box mode takes one pooled box per collider block of this part and rotation and
            // parents it to the handler. Each box is lifted to the block's y, turned by the
            // block's x times angleStep, and its depth is set to the block width plus
            // boxColliderOffset.
            PartCollider.Rotation partCollider = Parts.Instance.partColliders[part.id].rotations[rotation];
            BoxCollider[] boxColliders = new BoxCollider[partCollider.blocks.Length];
            for (int i = 0; (i < partCollider.blocks.Length) && !meshCollider; i++)
            {
                BoxCollider boxCollider = colliders.get();
                boxCollider.isTrigger = true;
                Transform colliderTr = boxCollider.transform;
                boxColliders[i] = boxCollider;
                colliderTr.parent = handler.transform;
                colliderTr.localPosition = new Vector3(0, partCollider.blocks[i].position.y, 0);
                colliderTr.localEulerAngles = new Vector3(0, partCollider.blocks[i].position.x * Level.Instance.angleStep, 0);
                boxCollider.enabled = true;
                boxCollider.size = new Vector3(1, partCollider.blocks[i].size.y, partCollider.blocks[i].size.x + boxColliderOffset);
            }
            handler.Colliders = boxColliders;
        }
    }
    /// <summary>
    /// Takes handler from list in hierarchy and set it up to be mesh and collider for part.
    /// Note that box colliders are shared globally
    /// </summary>
    /// <param name="part"></param>
    /// <param name="rotation"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public PartHandler generatePart(Part part, int rotation, int position, float spawnHeight)
    {
        // The spawn is recorded first, then the part is stacked into terrain; height is the base
        // the part will rest on.
        TerrainRecorder.addRecord(part.id, rotation, position);
        int height = AddTerrain(part, rotation, position, ref terrain);
        Vector2[] uvs = part.vectors[rotation];
        PartHandler handler = handlers.get();
        handler.renderer.sharedMaterial = SceneSet.Instance.defMaterial;
        handler.filter.sharedMesh = part.meshes[rotation];
        SetColliderToPart(handler, part, rotation);
        // A negative spawnHeight is counted in blocks relative to the resting column, and init
        // then gets true as its last argument. Example: stayTerrain[position] 3, spawnHeight -2,
        // blockHeight 1 gives y = 1. Otherwise spawnHeight is an absolute height in blocks.
        if (spawnHeight < 0)
        {
            handler.transform.position = new Vector3(0, stayTerrain[position] + spawnHeight * Level.Instance.blockHeight, 0);
        }
        else
        {
            handler.transform.position = new Vector3(0, spawnHeight * Level.Instance.blockHeight, 0);
        }
        handler.transform.eulerAngles = new Vector3(0, (float)position * 360 / Level.Instance.circleSteps, 0);
        // The handler keeps its own copy of terrain after this placement, so later spawns do not
        // alter it.
        handler.init(this, height, part, rotation, position, (int[])terrain.Clone(), spawnHeight < 0 || upside);
        activeColumns.add(handler, position, part.shapes[rotation].Length);

        return handler;
    }
    public void fadeOut()
    {
        generate = false;
    }
    public void fadeIn()
    {
        generate = true;
    }
    private void initFadeOut()
    {

    }
    /// <summary>
    /// Longest run of equal neighbouring heights, scanned without wrapping: {1,1,2,2,2} gives 3.
    /// </summary>
    private int getPlaneLength()
    {
        int planeLength = 0;
        int currentPlaneLength = 0;
        int currentHeight = -1;
        for(int i = 0; i < terrain.Length; i++)
        {
            currentPlaneLength = currentHeight == terrain[i] ? currentPlaneLength + 1 : 1;
            planeLength = Mathf.Max(currentPlaneLength, planeLength);
            currentHeight = terrain[i];
        }
        return planeLength;
    }
    /// <summary>
    /// Finds the longest run at the lowest height and where it starts; a new lower minimum restarts
    /// the search. Example: {2,0,0,1,0} finds minimum 0 at index 1, and the run grows to 2 at index
    /// 2, so it returns length 2 and start 1. The ring wrap is not considered.
    /// </summary>
    public FillHoleInfo getBaseLength()
    {
        int maxPlaneLength = 0;
        int minHeigt = int.MaxValue;
        int currentPlaneLength = 0;
        int currentHeight = -1;
        int startMaxPlane = 0;
        for (int i = 0; i < terrain.Length; i++)
        {
            if (minHeigt > terrain[i])
            {
                maxPlaneLength = 1;
                currentPlaneLength = 1; 
                startMaxPlane = i;
                minHeigt = terrain[i];
            }
            if (currentHeight == terrain[i] && terrain[i] == minHeigt)
            {
                currentPlaneLength++;
            }
            else
            {
                currentPlaneLength = 1;
            }
            if (currentPlaneLength > maxPlaneLength)
            {
                startMaxPlane = i + 1 - currentPlaneLength;
                maxPlaneLength = currentPlaneLength;
            }
            currentHeight = terrain[i];
        }
        return new FillHoleInfo(maxPlaneLength, startMaxPlane);
    }
    /// <summary>
    /// Counts height changes between neighbours around the whole ring, including last to first:
    /// {1,1,2} gives 2.
    /// </summary>
    public int getComplexity()
    {
        int changeCount = 0;
        for (int i = 0; i < terrain.Length; i++)
        {
            int previousIndex = (i == 0) ? terrain.Length - 1 : i - 1;
            if (terrain[previousIndex] != terrain[i])
                changeCount++;
        }
        return changeCount;
    }
    [Inspect]
    public void ScanTerrain()
    {
        int maxOffset = Mathf.Max(terrain) + 15;
        string terrainToSend = string.Empty;
        //this whip get list of partHandlers that are stay
        for (int i = 0; i < activeColumns.lastStayHandlers.Length; i++)
        {
            if (activeColumns.lastStayHandlers[i].Peek() != null)
            {
                terrain[i] = activeColumns.lastStayHandlers[i].Peek().terrainAfter[i];
                stayTerrain[i] = terrain[i];
            }
            else
            {
                terrain[i] = 0;
            }
        }
        for (int i = 0; i < handlers.Count; i++)
        {
            if (handlers[i] != null && !handlers[i].stay && handlers[i].part != null)
                if (handlers[i].initialized && !handlers[i].isPassed())
                {
                    int newHeight = AddTerrain(handlers[i].part, handlers[i].rotation, handlers[i].position, ref terrain);
                    handlers[i].updateDestinationY(newHeight);
                    handlers[i].terrainAfter = (int[])terrain.Clone();
                }
                else
                {
                    continue;
                }
        }
    }
    /// <summary>
    /// Uses the after-state height of the active handler when stayAfter(timeToReach, playerStep)
    /// holds for it. Otherwise it uses the resting height.
    /// </summary>
    public int getPredictedHeight(int step, float timeToReach, int playerStep)
    {
        int height = 0;
        if (activeColumns.isActive(step) && activeColumns.get(step).stayAfter(timeToReach, playerStep))
        {
            height = activeColumns.get(step).terrainAfter[step];
        }
        else
        {
            height = stayTerrain[step];
        }
        return height;
    }
    private void OnDrawGizmos()
    {
        GUIStyle myLblStyle = new GUIStyle();
        myLblStyle.normal.textColor = new Color(1, 1, 1, 0.8f);
        if (player != null)
        {

            for (int i = 0; i < Level.Instance.circleSteps; i++)
            {
                Vector3 directionSHouldBe = Quaternion.Euler(0, ((float)i / Level.Instance.circleSteps) * 360, 0) * new Vector3(Level.Instance.radius + 1, player.floor, 0);
            }
        }
    }
}
