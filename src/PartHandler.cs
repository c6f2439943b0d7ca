/*
 * Drives one falling terrain piece on a circular level. init sets the piece's shape, ring
 * position, rotation and destination height. Update then moves the piece each frame at a speed
 * that decays under drag, until it is clamped at destinationY and switched to the stay layer.
 * Upside pieces move upward and carry the player with them. TerrainGenerator.activeColumns is told
 * when the piece gets close to its destination and when it stays, and activeCubeCount counts the
 * pieces still moving. Touching a falling piece speeds it up tenfold, also speeds up the front
 * piece of each column holding it, and raises PartTouched.
 */
using UnityEngine;

using System;

using AdvancedInspector;
using Beldera;


/// <summary>
/// Event raised through LevelOperations on a touch; the parameterless constructor leaves part null.
/// </summary>
public class PartTouched : BelderaEvent<PartTouched> {
    public PartHandler part;

    public PartTouched(PartHandler part) {
        this.part = part; 
    }

    public PartTouched() {
    }
}

public class PartHandler : MonoBehaviour, ITouchable {
    public TerrainGenerator terrainGenerator;

    public Transform[] blocks;
	private MeshFilter _filter;
	private MeshRenderer _renderer;
	private MeshCollider _collider;

	/// <summary>
	/// filter, renderer and collider each fetch their component on first access and reuse it
	/// afterwards.
	/// </summary>
	public MeshFilter filter {
		get {
			if (_filter == null) {
				_filter = GetComponent<MeshFilter>();
			}
			return _filter;
		}
	}

	public MeshRenderer renderer {
		get {
			if (_renderer == null) {
				_renderer = GetComponent<MeshRenderer>();
			}
			return _renderer;
		}
	}

	public MeshCollider collider {
		get {
			if (_collider == null) {
				_collider = GetComponent<MeshCollider>();
			}
			return _collider;
		}
	}

    public bool upside = false;

	public bool isPassed() {
		return passed;
	}

    [SerializeField]
    private Level level;

    public bool convertedToLine = false;

    BoxCollider[] colliders;
    public BoxCollider[] Colliders {
        get { return colliders; }
        // Assigning new colliders makes the next falling Update move them and this object to the
        // falling layer.
        set { colliders = value; needToChangeLayer = true; }
    }

    void SetLayerToColliders(int layer) {
        for (int i = 0; i < colliders.Length; i++) {
            colliders[i].gameObject.layer = layer;
        }
    }
    bool needToChangeLayer = false;

    public Part part;
    public int position;
    public int rotation;
    public bool stay;
    public bool _fadeout;

    public int[] terrainAfter;

    // terrain
    public int destinationY = -1;
    public float drag;

    // for pass handling
    private float initDistance;
    private float initHeight;

    private float fallingTime;
    private bool passed;
    private int fallingLayer;
    private int stayLayer;

    /// <summary>
    /// Per-frame cache for getStartEnd, indexed by ring position: an entry is valid only while its
    /// cacheTime equals Time.frameCount.
    /// </summary>
    Vector2[] startEndCache;
    int[] cacheTime;
    
    public int distance;    

    /// <summary>
    /// Layer indices are resolved once from the names in the level settings.
    /// </summary>
    public void Awake() {
        fallingLayer = LayerMask.NameToLayer(Singleton<Level, DestroyOnLoad>.Instance.settings.fallingCubeLayerString);
        stayLayer = LayerMask.NameToLayer(Singleton<Level, DestroyOnLoad>.Instance.settings.stayCubeLayerString);

        level = Singleton<Level, DestroyOnLoad>.Instance;
    }

	/// <summary>
	/// Returns null for an inactive piece; otherwise returns a snapshot that restore can rebuild
	/// from.
	/// </summary>
	public Record getRecord() {
		if (!gameObject.activeSelf) {
			return null;
		}
		return new Record{ rotation = rotation, position = position, 
			destination = destinationY, stay = stay, partId = part.id, fallingTime = fallingTime, initHeight = initHeight, upside = upside };
	}

	[Serializable]
	public class Record {
		public int rotation;
		public int position;
		public int destination;
		public bool stay;
		public float initHeight;
		public float fallingTime;
		public int partId;
		public bool upside;
	}

    public bool initialized = false;

    /// <summary>
    /// A piece that has not been through init stays disabled, so Update does not run on it.
    /// </summary>
    void Start() {
        if (!initialized) {
            enabled = false;
        }
        startEndCache = new Vector2[Singleton<Level, DestroyOnLoad>.Instance.circleSteps];
        cacheTime = new int[Singleton<Level, DestroyOnLoad>.Instance.circleSteps];
    }

    /// <summary>
    /// distance is the smaller ring distance from the player's step to the piece's first or last
    /// position. The multiplier rises linearly from 1 at minDistanceToMultiplicate to 1 +
    /// maxSpeedMultiplication at half the circle. Example: 24 steps, minimum 4, maximum 2, distance
    /// 8 gives 1 + 2·4/8 = 2. Staying pieces keep their value.
    /// </summary>
    public void adaptSpeed() {
        if (!stay) {
            distance = Mathf.Min(CollisionResolver.DeltaStep(position, Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected), CollisionResolver.DeltaStep(position + part.shapes[rotation].Length - 1, Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected));
            if (distance <= terrainGenerator.minDistanceToMultiplicate) {
                speedMultiplicator = 1f;
            } else {
                speedMultiplicator = 1 + terrainGenerator.maxSpeedMultiplication*((distance- terrainGenerator.minDistanceToMultiplicate))/(Singleton<Level, DestroyOnLoad>.Instance.circleSteps/2 - terrainGenerator.minDistanceToMultiplicate);
            }
        }

    }

    /// <summary>
    /// Runs init, then puts back the saved start height and falling time. It then places the piece
    /// at the height resolveHeightAfter gives, measured from its current position, and runs one
    /// Update.
    /// </summary>
    public void restore(TerrainGenerator terrainGenerator, int destinationY, Part part, int rotation, int position, int[] terrainAfter, float initHeight, float fallingTime, bool upside) {        
        init(terrainGenerator, destinationY, part, rotation, position, terrainAfter, upside);

        this.initHeight = initHeight;
        this.fallingTime = fallingTime;

        transform.position = new Vector3(0, resolveHeightAfter(fallingTime)  , 0);
        Update();
	}

	public void init(TerrainGenerator terrainGenerator, int destinationY, Part part, int rotation, int position, int[] terrainAfter, bool upside) {
        convertedToLine = false;
        renderer.enabled = true;
        gameObject.layer = fallingLayer;
        this.upside = upside;

        this.terrainGenerator = terrainGenerator;
        this.terrainAfter = terrainAfter;
        this.destinationY = destinationY;
        this.part = part;
        this.rotation = rotation;
        this.position = position;
        
        // Measured from the current transform, so the piece must be positioned before init.
        initDistance = Mathf.Abs(transform.position.y - destinationY);
        initHeight = transform.position.y;
        drag = Singleton<Level, DestroyOnLoad>.Instance.blockDrag;
        speed = Singleton<Level, DestroyOnLoad>.Instance.startBlockSpeed;

        // Drag is capped so that the stopping distance speed²/(2·drag) is longer than
        // initDistance. Example: speed 10 and distance 5 give a cap of 100/10 − 0.1 = 9.9, which
        // stops after about 5.05 units.
        var dragMax = (speed*speed)/(2*initDistance) - 0.1f;
        if (drag > dragMax) {
            drag = dragMax;
        }
        
        stay = false;

        initialized = true;
        gameObject.SetActive(true);
        enabled = true;
        // Balanced by the decrement in SetStay or delete.
        terrainGenerator.activeCubeCount++;

        fallingTime = 0;
        passed = false;

        startEndCache = new Vector2[Singleton<Level, DestroyOnLoad>.Instance.circleSteps];
        cacheTime = new int[Singleton<Level, DestroyOnLoad>.Instance.circleSteps];

        adaptSpeed();
    }

    public void updateDestinationY(int destination) {
        destinationY = destination;
    }

    /// <summary>
    /// Returns the bottom (x) and top (y) world height of the piece at ring position pos. These are
    /// the shape and height offsets for the wrapped offset from position, plus the piece height. A
    /// lookup made later in the same frame returns the first value, even if the piece has moved.
    /// </summary>
    public Vector2 getStartEnd(int pos) {
        if (pos < 0 || pos > Singleton<Level, DestroyOnLoad>.Instance.circleSteps - 1) {
            Debug.Log("Problem: " + pos);
        }

        if (cacheTime[pos] == Time.frameCount) {
            return startEndCache[pos];
        }

        var local = CaMath.mod(pos - position, Singleton<Level, DestroyOnLoad>.Instance.circleSteps);

        var startEnd = new Vector2(part.shapes[rotation][local] + transform.position.y, part.heights[rotation][local] + transform.position.y);
        startEndCache[pos] = startEnd;
        cacheTime[pos] = Time.frameCount;

        return startEnd;
    }

    /// <summary>
    /// Steps time in 0.1 s increments until the distance covered, speed·t − ½·drag·t², reaches
    /// initDistance, with a limit of 10 s. It uses the base speed without speedMultiplicator.
    /// Example: speed 10, drag 0, distance 5 gives about 0.5. It returns -1 before init.
    /// </summary>
    public float getFallingDuration() {
        if (!initialized) {
            Debug.LogWarning("Try to get falling duration, but PartHandler doesnt initialized.");
            return -1;
        }
        var max = 10f;
        for (float f = 0; f < max; f += 0.1f) {    
            var distance = speed*f - 0.5f*drag*f*f;
            if (distance >= initDistance) {
                max = f;
                break;
            }
        }
        return max;
    }
    
    /// <summary>
    /// velocity and originalY hold the fadeout rise state; originalY is -1 when no rise is in
    /// progress.
    /// </summary>
    float velocity;
    float originalY = -1f;
    
    public float speedMultiplicator = 1;
    float speed;
    float lastMove;
    /// <summary>
    /// resolvedInThisFrame and stayResult store stayAfter's answer until the next Update.
    /// </summary>
    bool resolvedInThisFrame = false;
    bool stayResult = false;

    /// <summary>
    /// Fadeout takes priority over falling; a staying piece that is not fading does nothing.
    /// </summary>
    void Update() {
        resolvedInThisFrame = false;
        if (fadeout) {
			var position = transform.position;
			if (originalY == -1) {
				originalY = position.y;
            }
            
			// The SmoothDamp target moves with the piece, so the piece keeps rising until it is 20
			// units above where the fade began.
			position.y = Mathf.SmoothDamp(position.y, position.y + 20, ref velocity, 0.8f);
			transform.position = position;

			if (position.y > originalY + 20) {
				fadeout = false;
				originalY = -1;
            }
        } else if (!stay) {
            // Deferred from the Colliders setter.
            if (needToChangeLayer) {
                gameObject.layer = fallingLayer;
                SetLayerToColliders(fallingLayer);
                needToChangeLayer = false;
            }
            
            var position = transform.position;
            position.y = resolveHeightRealTime();

            // The move is clamped so a piece never passes its destination: upward pieces stop
            // below it, falling pieces stop above it.
            if (upside) {
                position.y = Mathf.Min(position.y, destinationY);
            } else {
                position.y = Mathf.Max(position.y, destinationY);
            }

            // passToStay is sent once, when the piece first comes within setStayLimit of its
            // destination.
            if (!passed && Mathf.Abs(position.y - destinationY) < terrainGenerator.setStayLimit) {
                terrainGenerator.activeColumns.passToStay(this);
                passed = true;
            }

            transform.position = position;

            // Exact equality holds because the clamp above assigns destinationY itself.
            if (position.y == destinationY) {
                SetStay();
            }

            fallingTime += TimeScaler.terrainDeltaTime;
            // While the player's step matches one of the piece's ring positions, the player is
            // lifted to the top of that column of the piece.
            if (upside) {
                for (int i = 0; i < part.shapes[rotation].Length; i++) {
                    if (Singleton<Level, DestroyOnLoad>.Instance.Mc.stepCorrected == CollisionResolver.normalizeStep(this.position + i))
                        Singleton<Level, DestroyOnLoad>.Instance.playerTr.position = new Vector3(Singleton<Level, DestroyOnLoad>.Instance.playerTr.position.x, position.y + part.heights[rotation][i], Singleton<Level, DestroyOnLoad>.Instance.playerTr.position.z);
                }

            }
        }
    }

    /// <summary>
    /// Only the first call per frame is computed; later calls return that result whatever their
    /// arguments. The result is true when the predicted height is within 0.05 of the destination
    /// and either the column's active piece at playerPos is another piece or this piece moves
    /// upward.
    /// </summary>
    public bool stayAfter(float time, int playerPos) {
        if (resolvedInThisFrame) {
            return stayResult;
        }
        resolvedInThisFrame = true;
        stayResult = Mathf.Abs(resolveHeightAfter(time) - destinationY) < 0.05f && (terrainGenerator.activeColumns.get(playerPos) != this || upside);
        return stayResult;
    }

    public float resolveHeightRealTime() {
        // Changes speed as a side effect, so it should run once per frame. Example: speed 5, drag
        // 2, multiplier 1, dt 0.02 give a new speed of 4.96 and a move of 0.0992.
        speed = Mathf.Max(0.1f, speed - speedMultiplicator* drag*TimeScaler.terrainDeltaTime);
        
        if (upside) {
            return transform.position.y + Mathf.Max(0,speedMultiplicator*speed*TimeScaler.terrainDeltaTime);
        }
        return transform.position.y - Mathf.Max(0,speedMultiplicator*speed*TimeScaler.terrainDeltaTime);
    }

    public float resolveHeightAfter(float fallingTime) {
        // Kinematic prediction from the current height and speed, without speedMultiplicator.
        var final = transform.position.y + (upside ? 1 : -1)*(speed*fallingTime - 0.5f*drag*fallingTime*fallingTime);
        // Results beyond the start height or past the destination snap to the destination.
        if (upside ? final < initHeight || final > destinationY : final > initHeight || final < destinationY) {
            return destinationY;
        }
        return final;
    }

    /// <summary>
    /// Switches this object and its colliders to the stay layer, registers the piece with
    /// activeColumns, balances the activeCubeCount increment from init, and disables Update.
    /// </summary>
    void SetStay() {
        gameObject.layer = stayLayer;

        if (colliders != null) {
            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].gameObject.layer = stayLayer; 
            }
        }
        stay = true;
        terrainGenerator.activeColumns.setStay(this);
        terrainGenerator.activeCubeCount--;
        enabled = false;
    }

    /// <summary>
    /// Snaps the piece to its destination, makes it stay, and clears any fadeout in progress.
    /// </summary>
    public void resetPosition() {
        var position = transform.position;
        position.y = destinationY;
        transform.position = position;
        SetStay();
        fadeout = false;
        velocity = 0;
        originalY = -1;
    }

    // Sets correct "destinationY" based on collision check
    void calculatePosition() {
        // -1 marks that no hit has been found yet. If no block hits anything, destinationY becomes
        // the rounded height plus one.
        float min = -1;
        foreach (var block in blocks) {
            RaycastHit hitinfo;
            // Casts a ray downward against stayCubes from each block, offset by the level radius
            // along the block's rotation; the nearest hit wins.
            if (Physics.Raycast(block.transform.position + block.transform.rotation*new Vector3(Singleton<Level, DestroyOnLoad>.Instance.radius, 0, 0), - Vector3.up, out hitinfo, 100, Singleton<Level, DestroyOnLoad>.Instance.stayCubes)) {
                float distance = hitinfo.distance;
                min = (min == -1) ? distance : Mathf.Min(distance, min);
            }
        }
        destinationY = Mathf.RoundToInt(transform.position.y - min);

        Debug.Log(name + " dest is" + destinationY + " - (" + (transform.position.y - min) + ")");
        initDistance = min;
    }

    [Inspect]
    public void delete() {
        if (passed) {
            Debug.LogError("Can't delete passed part");
            return;
        }

        for (int i = 0; i < blocks.Length; i++) {
            blocks[i].gameObject.SetActive(false);
            blocks[i].parent = null;
        }
        stay = true;
        terrainGenerator.activeCubeCount--;

        Singleton<CubeToParticles>.Instance.replaceHandler(this);

        gameObject.SetActive(false);
        terrainGenerator.activeColumns.destroy(this);
        part = null;
        terrainGenerator.ScanTerrain();

        terrainGenerator.OnCubeDestroyed.Invoke();
    }

    public void SetTrigger(bool isTrigger) {
        if (colliders != null) {
            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].isTrigger = isTrigger;
            }
        }

        // The mesh collider follows only when the generator uses mesh colliders.
        if (collider != null && terrainGenerator.meshCollider) {
            collider.isTrigger = isTrigger;
        }
    }

    public void setMaterial(Material material) {
        for (int i = 0; i < blocks.Length; i++) {
            blocks[i].GetComponent<Renderer>().sharedMaterial = material;
        }
    }

    public void touch() {
        touch(true);
    }
    /// <summary>
    /// Only falling pieces react, and only after the tutorial is done. A later adaptSpeed call
    /// replaces the multiplier of 10.
    /// </summary>
    public void touch(bool checkUnder = true) {
        if (!stay && Singleton<Level, DestroyOnLoad>.Instance.GetComponent<TutorialManager>().tutorialDone) {
            speedMultiplicator = 10;

            if (checkUnder) {
                if (Singleton<PartTrail>.Exists) {
                    Singleton<PartTrail>.Instance.EnableOnPart(this);
                }
                Singleton<LevelOperations, DestroyOnLoad>.Instance.call(new PartTouched(this));
                var columns = terrainGenerator.activeColumns.activeFallings;
                for(int i = 0; i < columns.Length; i++) {
                    PartHandler head = columns[i].Peek();
                    if (columns[i].Contains(this) && head != this && head != null) {
                        // Passing false touches the column front without spreading further, so the
                        // recursion stops after one level.
                        head.touch(false);
                    }
                }
            }      
        }
    }

    public bool fadeout {
        get {
            return _fadeout;
        }
        set {
            // Re-enables the component so Update can run the rise even after SetStay disabled it.
            if (value) enabled = true;
            _fadeout = value;
        }
    }

	/// <summary>
	/// Outlines each cell of the falling piece, in red after it has passed and in yellow before.
	/// </summary>
	public void OnDrawGizmos() {
        if (!stay) {
            Gizmos.color = passed ? Color.red : Color.yellow;
            for (int i = 0; i < part.vectors[rotation].Length; i++) {
                var stepHeight = part.vectors[rotation][i];
                drawCube(Mathf.RoundToInt(position + stepHeight.x), transform.position.y + stepHeight.y);
            }
        }   
	}

    /// <summary>
    /// Draws a one-unit-tall quad spanning half an angle step on either side of the step's angle.
    /// </summary>
    public static void drawCube(int step, float height) {
        var p1 = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(step) - Singleton<Level, DestroyOnLoad>.Instance.angleStep / 2, height);
        var p2 = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(step) + Singleton<Level, DestroyOnLoad>.Instance.angleStep / 2, height);
        var p3 = p2 + Vector3.up;
        var p4 = p1 + Vector3.up;

        Gizmos.DrawLine(p1, p2);
        Gizmos.DrawLine(p3, p2);
        Gizmos.DrawLine(p3, p4);
        Gizmos.DrawLine(p1, p4);
    }
}
