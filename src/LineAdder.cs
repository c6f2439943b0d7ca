using UnityEngine;
using Beldera;


using System.Collections;
using System.Collections.Generic;

using AdvancedInspector;

/// Object for generating new lines to block.
/// Lines are added one by one into terrain.
public class LineAdder : Singleton<LineAdder> {
    /// Prefab of row without corners.
	public Mesh front;
    /// Prefab of top of the row.
	public Mesh top;
    /// Prefab of rear of the row.
	public Mesh rear;

    public GameObject completeLinePrefab;
    /// Part of terrain surface for insert.
	public Mesh completeLine;
    /// Convertor for parts to lines.
    public PartToLineConvertor convertor;

    public TripleSideComponent[] preload;
    /// [CACHE] cached TripleSideObject[] for faster preloading.
    private TripleSideObject[] _preloadObjects;

    /// <summary>
    /// Built lazily on first access and never rebuilt, so a later change to preload isn't picked
    /// up.
    /// </summary>
    public TripleSideObject[] preloadObjects {
        get {
            if (_preloadObjects == null) {
                _preloadObjects = new TripleSideObject[preload.Length];
                for (int i = 0; i < preload.Length; i++) {
                    _preloadObjects[i] = preload[i].references;
                }
            }
            return _preloadObjects;
        }        
    }

    public Transform root;

    private bool inProgress;
    private int counter;
    private TripleSideObject lastLine;

    public int meshSize = 1;

    [Inspect]
    public void buildCompleteLine() {
        var meshToAdd = new List<CombineInstance>();
        for (int i = 0; i < Singleton<Level, DestroyOnLoad>.Instance.circleSteps; i += meshSize) {
            var combine = new CombineInstance();
            combine.mesh = front;
            combine.transform = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0,360f/Singleton<Level, DestroyOnLoad>.Instance.circleSteps*i, 0), Vector3.one);
            meshToAdd.Add(combine);
        }
        completeLine = new Mesh();
        completeLine.CombineMeshes(meshToAdd.ToArray());
    }

    void Start() {
        convertor = GetComponent<PartToLineConvertor>();
    }

    
    public class WaitingData {
        public float height;
        public float speed;

        public WaitingData(float height, float speed) {
            this.height = height;
            this.speed = speed;
        }
    }

	[Inspect]
	private void buildPreload() {
        if (root == null) {
            root = new GameObject("preload root").transform;
            root.SetParent(transform);
        }

        foreach (var option in preload) {
            if (option != null)
                DestroyImmediate(option.transform.gameObject);
        }

        preload = new TripleSideComponent[Singleton<Level, DestroyOnLoad>.Instance.circleSteps/meshSize];
		for (int i = 0; i < Singleton<Level, DestroyOnLoad>.Instance.circleSteps/meshSize; i++) {
            var preloaded = TripleSideObject.Build(TransformData.Zero, front, rear, top, "lineAdder" + i, true); 
            // Segment i is rotated i*meshSize*360/circleSteps degrees, so the segments cover the
            // full ring whatever meshSize is.
            preloaded.transform.eulerAngles = new Vector3(0, i*meshSize*360f/Singleton<Level, DestroyOnLoad>.Instance.circleSteps);
            var component = preloaded.transform.gameObject.AddComponent<TripleSideComponent>();
            component.front = preloaded.transform;
            component.rear = preloaded.rear.transform;
            component.top = preloaded.top.transform;

            preloaded.transform.SetParent(root);

            preload[i] = component;
		}	
	}

    /// Queue for adding lines. Each line element is instance of WaitingData.
    public Queue<WaitingData> queue = new Queue<WaitingData>();

    /// Add line into terrain after pause in seconds. 
    /// Insert is animated by pausing on each step
    public void addLineDelayled(float height, float pause) {
        // Before queuing, the previous line and the top complete line are restored to fully
        // visible.
        if (lastLine != null) {
            lastLine.setVisibility(true, true, true);
        }

        if (convertor.maxCompleteLine >= 0) {
            convertor.lines[convertor.maxCompleteLine].setVisibility(true, true, true);
        }

        queue.Enqueue(new WaitingData(height, pause));

        // Each enqueue schedules one runInQueue, so every queued line is dequeued once after its
        // own pause.
        Invoke("runInQueue", pause);
    }

    /// Part of queue animation
    private void runInQueue() {       
        // addBlock may already have taken this line from the queue when the previous one ended.
        if (queue.Count > 0) addLine(queue.Dequeue());
    }

    /// Add line into terrain. Insert is animated by pausing on each step
    public void addLine(float height, float pause) {
        // Only one line animates at a time; calls made during an animation are queued and taken up
        // when it finishes.
        if (inProgress) {
            queue.Enqueue(new WaitingData(height, pause));
            return;
        }

        if (lastLine != null) {
            lastLine.setVisibility(true, true, true);
        }

        if (convertor.maxCompleteLine >= 0) {
            convertor.lines[convertor.maxCompleteLine].setVisibility(true, true, true);
        }

        inProgress = true;
        counter = 0;

        // The ring is rotated so building starts at the player's current step.
        var angle = - CollisionResolver.getPositionAngle(Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected);
        root.eulerAngles = new Vector3(0, angle,0);
        root.localPosition = new Vector3(0, height, 0);

        // The interval is chosen so that circleSteps/meshSize/2 ticks, each placing two segments,
        // fill the ring in roughly the given pause. Example: pause 1, 24 steps, meshSize 1 gives
        // 1/24*2 = 0.083 s per tick.
        InvokeRepeating("addBlock", 0, pause/Singleton<Level, DestroyOnLoad>.Instance.circleSteps*2*meshSize);
    }

    public void addLine(WaitingData data) {
        addLine(data.height, data.speed);
    }

    private void addBlock() {
        // Building ends once counter*2+1 reaches the number of segments. Then the segments are
        // hidden and merged into one line, and the next queued line starts.
        if (counter*2 + 1 >= preload.Length) {
            CancelInvoke("addBlock");
            inProgress = false;

            for (int i = 0; i < preload.Length; i++) {
                preloadObjects[i].SetActive(false);
            }
            spawnLine();

            if (queue.Count > 0) {
                addLine(queue.Dequeue());
            }

        } else {
			// Segments grow outward from index 0 in both directions. Index counter goes one way
			// and preload.Length - counter goes the other, each with its own random color.
			preloadObjects[counter].SetActive(true);

            Color c = MeshUtils.GetRandomZeroOneColor();
            MeshUtils.SetVertexColor(preloadObjects[counter].front.sharedMesh, c);
            MeshUtils.SetVertexColor(preloadObjects[counter].top.sharedMesh, c);
            MeshUtils.SetVertexColor(preloadObjects[counter].rear.sharedMesh, c);
            
            if (counter > 0) {
                var opposite = preload.Length - counter;
                preloadObjects[opposite].SetActive(true);

                c = MeshUtils.GetRandomZeroOneColor();
                MeshUtils.SetVertexColor(preloadObjects[opposite].front.sharedMesh, c);
                MeshUtils.SetVertexColor(preloadObjects[opposite].top.sharedMesh, c);
                MeshUtils.SetVertexColor(preloadObjects[opposite].rear.sharedMesh, c);
            }
            counter++;
        }

	}

	private void spawnLine() {
        var merged = TripleSideObject.CombineMesh(preloadObjects);
        
        var line = Instantiate(completeLinePrefab).transform;
        var lineObject = line.GetComponent<TripleSideComponent>().references;
        if (lineObject == null) {
            Debug.LogError("Prefab of line requires TripleSideComponent attached. Update prefab to fix LineAdder.");
            return;
        }
        lineObject.updateMesh(merged);
        
        line.position = root.position;
        line.SetParent(root.parent);

        // The height is rounded to a whole floor so the floor index sent below is an integer.
        line.localPosition = new Vector3(0, Mathf.Round(line.localPosition.y), 0);

        // The floor number is the local height plus one.
        Singleton<LevelOperations, DestroyOnLoad>.Instance.call(new TerrainFloorCompleted(Mathf.RoundToInt(line.localPosition.y) + 1, Singleton<Level, DestroyOnLoad>.Instance.terrain.maxFloorPhysic, false));

        if (lastLine != null) {
            // The previous line keeps only its front visible once a newer line covers it.
            lastLine.setVisibility(true, false, false);
        }

        lineObject.setVisibility(true, true, true);

        lastLine = lineObject;
	}   
}
