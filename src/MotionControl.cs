using UnityEngine;
using System;
using Gesturator;
using AdvancedInspector;

/*Animation and IK controller. 
 * Handle grounding and make IK corrections. Adjust mass center offset and allow lerping 2d motion on the surface of circle
 */
public class MotionControl : MonoBehaviour
{
    #region storing animator data
    [SerializeField]
    public MotionControlData data = new MotionControlData();
    #endregion
    #region [info] debugging
    [HideInInspector]
    public static bool displayDebugText = false;
    [Group("Debugging"), Inspect]
    public bool DisplayDebugText { get { return _displayDebugText; } set { _displayDebugText = value; displayDebugText = value; } }
    [Group("Override move", "list", -9)] public bool overrideMove;
    [Group("Override move")] public Vector3 overridedDeltaPosition;
    [Group("Debugging", "list", -9)] public bool debugTest;
    [Group("Debugging")] public bool debugDisableRunTriggers = false;
    #endregion
    #region references
    [SerializeField, HideInInspector]
    private bool _displayDebugText = false;
    [Group("Debugging")] public string debugText;
    GameObject player;
    [NonSerialized, HideInInspector]
    public Transform plTrans;
    public float time = 0f;
    [HideInInspector] public Animator animator;
    public PointCollisionController controller;
    [SerializeField] private Level level;
    [HideInInspector] public GesturatorRoot gesture;
    [HideInInspector] public PredictionCircleTerrainScanner terrain; //Object for scanning the porximity terrain
    public JumpResolver jumpResolver; //Object handling jump prediction
    #region visible settings
    [Group("Nastaveni", 1f, 1f, 0f, 0.3f), Expandable(false)] public Transform[] foots;
    [Group("Nastaveni"), Expandable(false)] public Transform head;
    [Group("Nastaveni"), Expandable(false)] public Transform reference;

    #endregion
    #endregion
    #region parametrs

    public enum Direction { Left = 1, Right = -1 } [HideInInspector] public Direction realDirection = Direction.Right; //Direction of motion, 1 is left, -1 is right
    private float correctAngleBlend = 0; //On/off bool for alignator offset correction
    [Group("Parametry")]
    [Inspect] public float animatorSpeed = 1f; //Animation speed factor
    [Group("Nastaveni")]
    [Inspect] public float kineticDrag = 1f; //With activated kinetic movement, this is drag which flows towards 0
    [Group("Nastaveni", -10)]
    [Inspect] public float IKLerpSpeed = 20f; //How fast is corrected to IK
    private float lastturn = 0f; //Time ellapsed from last turn
    [Inspect(-5)] public Alignator alignData; //Storage of alignator detections data
    [Group("Parametry")]
    [Inspect] public float realSpeed; //Actual speed back counted from animatorm ignoring extra translation factor
    [Group("Parametry")]
    [Inspect] public float realSpeedSmoothed; //This data are sent to animator
    [Group("Parametry"), Inspect]
    public float positionAngle //Position angle of character in degrees.
    { get { return data.positionAngle; } set { data.positionAngle = value; } }
    [Group("Parametry"), Inspect]
    public float stepPosition //Similar to positionAngle, but every step it jumps for 360/(step count)
    { get { return data.stepPosition; } set { data.stepPosition = value; } }
    [HideInInspector]
    public Direction direction
    {
        // When correctAngle is off, the reported direction is the opposite of realDirection, so
        // directionAngle and step positions flip with it.
        get { return correctAngle ? data.direction : (realDirection == Direction.Left ? Direction.Right : Direction.Left); }
        set
        {
            // Both the stored and the real direction are written together; turn() reads
            // realDirection to pick the opposite side.
            data.direction = value;
            realDirection = value;
        }
    }
    [HideInInspector]
    public float directionAngle
    {
        get
        {
            // Left maps to 180 degrees and Right to 0; this is added to the yaw so the character
            // faces along the track in its running direction.
            return direction == Direction.Left ? 180 : 0;
        }
    }
    [Group("Stav triggeru"), Inspect]
    public bool correctAngle //when false, character is not aligned by angles, but follow forward motion, false state might cause false positions, if not handled
    {
        get { return data.correctAngle; }
        set { data.correctAngle = value; }
    }
    private float correction;
    [Group("Parametry"), Inspect]
    public float footsOrder //Stores data about which of front foot is actually forward
    {
        get { return data.footsOrder; }
        set { data.footsOrder = value; }
    }
    [Group("Parametry"), Inspect]
    public bool isRunning //flag for detecting of run position
    {
        get { return data.isRunning; }
        set { data.isRunning = value; }
    }
    public bool speedBoost; //flag for detecting of the fastest position
    [Group("Stav triggeru"), Inspect]
    public bool gravity //Weter the gravity is enabled or not
    {
        get { return data.gravity; }
        set { data.gravity = value; }
    }
    [Group("Stav triggeru"), Inspect]
    public bool snapHands //Whether hann should be snapped to ground or not
    {
        get { return data.snapHands; }
        // Keeps the collision controller's hand alignment flag in step with the stored flag.
        set { data.snapHands = value; controller.alignHand = value; }
    }
    [Group("Stav triggeru"), Inspect]
    public bool snapFoots //Whether hann should be snapped to ground or not
    {
        get { return data.snapFoots; }
        // Keeps the collision controller's foot alignment flag in step with the stored flag.
        set { data.snapFoots = value; controller.alignFoot = value; }
    }
    [Group("Stav triggeru"), Inspect]
    public bool kineticSpeed // if true, every frame will pen into animation (Warning, not extra friendly!!)
    {
        get { return data.kineticSpeed; }
        set { data.kineticSpeed = value; }
    }
    [Group("Stav triggeru"), Inspect]
    public bool forceKinetic // if true, every frame will pen into animation (Warning, not extra friendly!!)
    {
        get { return data.forceKinetic; }
        set { data.forceKinetic = value; }
    }
    [Group("Parametry"), Inspect]
    public float speed // Stores data about if motion shoud increase or decrease track speed and target speed
    {
        get { return data.speed; }
        set { data.speed = value; }
    }
    [Group("Stav triggeru", -8), Inspect]
    public bool syncSpeed // whether to sync speed to animator or not
    {
        get { return data.syncSpeed; }
        set { data.syncSpeed = value; }
    }
    #endregion
    #region Motion parametrs
    /// <summary>
    /// Four slots, one per IK limb, matching the other per-limb arrays below.
    /// </summary>
    private float[] goaltarget = new float[4]; //Stores IK goals target which will be set next every frame
    private float[] lastgoaltarget = new float[4];  //Stores last IK goals target 
    [Group("Nastaveni")]
    public float maxSpeed = 2f;
    [Group("Nastaveni")]
    public float maxBoostSpeed = 10f;
    [Group("Parametry"), Inspect]
    public bool newgesture //flag for detecting of new gesture
    {
        get { return data.newgesture; }
        set { data.newgesture = value; }
    }
    private Vector3 lastTransformPosition; //Character position last frame
    public int actualState;
    public float gravityStrength = 9.5f; //Gravity mimicking strenght
    private Vector3[] IKPositions = new Vector3[4]; //Copy of already corrected IK position
    private Quaternion[] IKRotations = new Quaternion[4]; //Copy of IK rotations of these body joint
    private Vector3[] beforeIKPositions = new Vector3[4];
    private bool[] IKVerticallHistory = new bool[4]; //For eaverything, wether the IK is new, update for visible hand to only process once per jump
    [Group("Parametry", -7), Inspect]
    public float distanceToGround //distance to gorund from root, updates every frame
    {
        get { return data.distanceToGround; }
        set { data.distanceToGround = value; }
    }
    private Vector3 fromGravity;
    private Vector3 lastFromGravityCorrection;
    [Group("Parametry"), Inspect]
    public float fallingTimeSmoothed //each time, when in fall bool is set, time increases, used as info for next play animation
    {
        get { return data.fallingTimeSmoothed; }
        set { data.fallingTimeSmoothed = value; }
    }
    [Group("Parametry"), Inspect]
    public bool inFallSmoothed //Flag if in fall was set and used for play fall animation exactly when fall is played
    {
        get { return data.inFallSmoothed; }
        set { data.inFallSmoothed = value; }
    }
    [SerializeField, HideInInspector]
    public MotionParam mp;//Stores names of parametrs and state names by her hash
    [Group("Nastaveni"), Expandable(false)] public Rigidbody rigid; //Controller of motion, uset for partial correction when motion collide with some object
    [HideInInspector] public CollisionResolver col;
    private Vector3 lastMassPosition; //Position of character mass center last frame
    private float lastMassPivotDistance; //Distance between root and muscle mass last frame
    private Vector3 massDirection = Vector3.zero; //Velocity of mass counted as target position state minus last position state
    private Vector3 lastReferenceRotation = Vector3.zero;
    private float fallingTime; //Time since last jump or level loaded
    public int stepCorrected;
    #endregion
    #region Status
    public bool connectedToGroud;
    public int floor;
    private bool inFall;
    private float massPivotDelta;
    private bool partcorrection;
    #endregion
    #region resource
    [NonSerialized]
    private bool inited;
    private float velocity;
    private Vector3 worldMove;
    public Vector3 localMove;
    private bool lastIsMatchingTarget;
    Vector3 deltaPosition;
    private int lastTurnBy;
    #endregion
    #region gesture
    public static int walkRunState = Animator.StringToHash("WalkRun");
    private int lastSendedGesture = 0;
    public bool disableMove;
    #endregion

    public bool inWalkRun = true;
    #region Functions

    private void OnEnable()
    {
        // init() returns early once inited is set, so re-enabling does not subscribe the gesture
        // and state handlers a second time.
        init();
        correctAngle = true;
        gravity = true;
        // Runs after correctAngle is set to true, so setAngle(1) inside turnCheck does not start a
        // blend.
        turnCheck();
    }

    #region Motion functions
    private void setActualHash(PlayerStateChange data) //Change of state
    {
        actualState = data.hash;
    }
    private void setActualHash(PlayerStartTransition data) //Start of state transition
    {
        actualState = data.hash;
        // A running MatchTarget is interrupted on every transition start; false leaves the body
        // where it is instead of snapping to the target.
        if (animator.isMatchingTarget)
        {
            animator.InterruptMatchTarget(false); //When transition occure, inerrupt task is needed
            BelderaLogger.CLogger.Log<Matcher>("Interrupting match due to state change.");
        }
    }
    private void init()
    {
        if (inited) return;
        // player is never assigned elsewhere in this class, so it is always this object.
        if (!player)
        {
            player = gameObject;
        }
        plTrans = player.transform;
        controller = GetComponent<PointCollisionController>();
        level = Level.Instance;
        // col is looked up only when none is assigned, so an assigned resolver is kept.
        if (col == null) col = FindObjectOfType<CollisionResolver>();
        terrain = GetComponent<PredictionCircleTerrainScanner>();
        jumpResolver = GetComponent<JumpResolver>();
        animator = GetComponent<Animator>();
        lastTransformPosition = plTrans.position;
        lastMassPosition = animator.bodyPosition;
        LevelOperations.Instance.subscribe<Newgesture>(applyGesture);
        LevelOperations.Instance.subscribe<PlayerStartTransition>(setActualHash);
        LevelOperations.Instance.subscribe<PlayerStateChange>(setActualHash);
        // MotionParam is built from the animator only after the subscriptions, so a handler that
        // runs at once would still find mp null.
        mp = new MotionParam(animator);
        inited = true;
    }
    private void OnAnimatorMove()
    {

    }
    void OnAnimatorIK(int layerIndex)
    {
        // Only the base layer drives motion; without this, IK passes for other layers would apply
        // the move again in the same frame.
        if (layerIndex != 0) return;
        // deltaPosition is copied into a field once here, so the rest of the pass uses one value
        // even if the animator's value changes.
        deltaPosition = (overrideMove && !animator.isMatchingTarget) ? overridedDeltaPosition : animator.deltaPosition; //We need to get copy of deltaPosition (well, it caused some troubles)
        // A step longer than one unit in a single frame is dropped completely, not clamped, so
        // LateUpdate moves nothing this frame.
        if (deltaPosition.magnitude > 1.0f)
        {
            BelderaLogger.CLogger.Log<Matcher>("Too big step, ignoring move at this frame.");
            worldMove = Vector3.zero;
            return;
        }


        {
            connectedToGroud = false;
            for (int i = 0; i < controller.parts.Length; i++) //process first walk in
            {
                #region after movement deviation cancel (not working well... :( )
                controller.parts[i].positionBeforeIk = controller.parts[i].point.position;
                var mdata = controller.parts[i].lastData.mode;
                // The character counts as grounded if any part's last collision was vertical or
                // diagonal.
                connectedToGroud = connectedToGroud || mdata == CollisionResolver.mode.vertical || mdata == CollisionResolver.mode.diagonal;
                #endregion

            }
            inWalkRun = (actualState == walkRunState);
            // Falling needs no ground contact and more than 0.02 of height, together with either
            // the mass not rising much or gravity being on.
            if (!connectedToGroud && ((massDirection.y < 0.01f && distanceToGround > 0.02) || (distanceToGround > 0.02f && gravity))) // we are falling
            {
                if (!inFall)
                {
                    inFall = true;
                    // fallingTime restarts from zero on the first falling frame and then adds up
                    // frame time while the fall lasts.
                    fallingTime = 0;
                }
                else
                {
                    fallingTime += Time.deltaTime;
                }
            }
            else
            {
                inFall = false; //else don't
            }
            // The smoothed fall needs a fast downward mass speed (below -1) and either 0.5 of
            // height or an already running smoothed fall.
            if (inFall && (distanceToGround > 0.5f || inFallSmoothed) && massDirection.y < -1)
            { //smart motion state detection
                // This adds a 0.1 s delay before the fall animation flag is set, and once set it
                // stays set while the conditions hold.
                inFallSmoothed = (fallingTime > 0.1f || inFallSmoothed);

            }
            else
            {
                inFallSmoothed = false;
            }
            if (inFallSmoothed)
            {
                fallingTimeSmoothed = fallingTime;
            }
            #region useful calculation (mass movement direction)
            // This is the change in root-to-mass height since last frame; the gravity step adds it
            // so the root follows the mass rising or dropping.
            massPivotDelta = animator.bodyPosition.y - plTrans.position.y - lastMassPivotDistance; //makes CC able to move up or down if character mass slides up/down(raze/clap)
            lastMassPivotDistance = animator.bodyPosition.y - plTrans.position.y;
            // This divides by Time.deltaTime, so a zero-length frame gives infinite or NaN values;
            // LateUpdate repairs a NaN realSpeedSmoothed.
            massDirection = (animator.bodyPosition - lastMassPosition) / Time.deltaTime; //calculate mass move only on Y axis (I would like to use plTrans.InverseTransformDirection, but can not :( because of whatever damn reason)
            lastMassPosition = animator.bodyPosition;
            positionAngle = CollisionResolver.getPositionAngle(plTrans.position);
            #endregion
            #region Animator script variables sending (foot order)
            Vector3 footDelta = plTrans.InverseTransformDirection(foots[0].position - foots[1].position);
            footsOrder = Mathf.Sign(foots[1].position.y - foots[0].position.y);
            // Example: with sign 1 and footDelta.z 0.3 this gives (0.3 + 1) * 1 = 1.3; with sign
            // -1 it gives (-1 * 0.3 + 1) * -1 = -0.7.
            footsOrder = (footsOrder * footDelta.z + 1) * footsOrder;
            mp.SetFloat(mp.footsOrder, footsOrder);
            #endregion
            #region localMove
            localMove = Vector3.zero;
            // forceKinetic keeps whatever kineticSpeed was last set to; otherwise it is worked out
            // again every frame.
            if (!forceKinetic)
                kineticSpeed = (distanceToGround > 0.2 || inFallSmoothed)
                && (!animator.isMatchingTarget && !overrideMove)
                && !partcorrection;
            if (kineticSpeed)
            {
                if (realSpeedSmoothed > 0)
                {
                    // Forward speed is reduced by drag and then scaled to one frame's distance;
                    // Max(0) stops drag from reversing the motion.
                    localMove = new Vector3(0, 0, Mathf.Max(0, (realSpeedSmoothed - kineticDrag * Time.deltaTime) * Time.deltaTime));
                }
                else
                {
                    // Mirror of the forward case for negative speed; Min(0) keeps the move from
                    // crossing zero.
                    localMove = new Vector3(0, 0, Mathf.Min(0, (realSpeedSmoothed + kineticDrag * Time.deltaTime) * Time.deltaTime));
                }
                localMove.y = deltaPosition.y; //we must stay on the gorund
            }
            else
            {
                localMove = plTrans.InverseTransformDirection(deltaPosition); //no phisics in here!
            }
            Quaternion lastRotation = animator.deltaRotation;
            // With gravity on, the animation's vertical motion is dropped and only the gravity
            // step below moves y.
            if (gravity && !animator.isMatchingTarget && !overrideMove)
            {
                localMove.y = 0;
            }
            #endregion

            #region world Move calculation
            mp.SetFloat(mp.deltaY, massDirection.y); //Send data about Y velocity of mass ceter
            // Converts forward distance into an angle on the circle. Example: with 36 circle
            // steps, z = 0.5 gives 0.5 / 36 * 360 = 5 degrees, with the sign flipped for Left.
            float angle = realDirection == Direction.Left ? -localMove.z / level.circleSteps * 360f : localMove.z / level.circleSteps * 360f; //Calculate rotation
            Vector3 calcPosition = plTrans.position; //start position is last position
            if (!correctAngle)
            {
                //when there is not correction in forward motion, there is need to correct it only by rotation and deviate move with respective distance
                plTrans.Rotate(animator.deltaRotation.eulerAngles);
                calcPosition += deltaPosition;
                // A free move can leave the circle, so the position is put back onto it.
                calcPosition = CollisionResolver.normalizePoistion(calcPosition);
            }
            else
            {
                //else, we need to perform the center position calculation and fix the x / z positions
                Vector3 eu = Vector3.zero;
                // Yaw follows the new angular position, offset by the facing angle for the current
                // direction.
                eu.y = -positionAngle + angle - directionAngle;

                if (correctAngleBlend > 0)
                {
                    plTrans.Rotate(animator.deltaRotation.eulerAngles);
                    // While blending, the yaw moves from the free rotation toward the
                    // circle-aligned one; the blend falls by 3 per second, so it ends in about a
                    // third of a second.
                    eu.y = Mathf.LerpAngle(eu.y, plTrans.localEulerAngles.y, correctAngleBlend); //When correctAngle is switching from 0 to 1, use lerp between two rotations to avoid jerk
                    correctAngleBlend -= Time.deltaTime * 3f;
                }
                plTrans.localEulerAngles = eu; //Set rotation
                calcPosition.y += localMove.y; //take y translate

                // x and z come only from the angle and the radius, so the character always stays
                // on the circle while angle correction is on.
                calcPosition.x = Mathf.Cos((positionAngle + angle) * Mathf.Deg2Rad) * level.radius; //Fix x position
                calcPosition.z = Mathf.Sin((positionAngle + angle) * Mathf.Deg2Rad) * level.radius; //Fix z position
            }

            #region IK Corrections
            fromGravity = calcPosition;
            correction = 0f;
            partcorrection = false;
            // Set to MaxValue first so the Min with maxc below is not limited by last frame's
            // value.
            distanceToGround = float.MaxValue;
            var terrainContact = col.isOnTerrain(CollisionResolver.getStep(positionAngle), floor);
            Vector3 fixc = Vector3.zero;
            PointCollisionController.Point isStalled = null;
            float maxc = float.MaxValue;
            var minDistanceToAnyTerrain = 10f;
            // Hand and foot contacts are only checked when the root step is off the terrain or
            // hands are snapping.
            if (!terrainContact || snapHands)
            {
                float snapOffset = 0.1f; //allow this distance betwen terrain and hand for snap (if hands diverge more, snap is disabled on IK limbs)
                for (int i = 0; i < controller.parts.Length; i++)
                {
                    var p = controller.parts[i];
                    if (!p.root)
                    {
                        minDistanceToAnyTerrain = Mathf.Min(minDistanceToAnyTerrain, p.vTerrainDistance);
                    }
                    if (p.hand || p.foot)
                    {



                        // Only limbs within snapOffset of the terrain with a vertical collision
                        // can pull the body.
                        if (p.vTerrainDistance < snapOffset && p.lastData.mode == CollisionResolver.mode.vertical)
                        { //allow both positive and negative values for stomp
                            // Hands must also stay within -snapOffset, so they do not reach deep
                            // below the terrain; feet must be marked to stay on their point.
                            if ((p.hand && p.vTerrainDistance > -snapOffset) || (p.foot && (p.shoudStayOnThisPoint || p.stayOnThisPoint)))
                            {
                                //For hands, we do not allow far outcrops
                                fixc = p.positionBeforeIk - fromGravity;
                                maxc = Mathf.Min(maxc, p.vTerrainDistance);
                                Debug.DrawLine(p.point.position, p.point.position + Vector3.up, Color.red);
                                isStalled = p;
                            }
                        }
                        if (!gravity && snapHands && p.hand && p.lastData.mode == CollisionResolver.mode.vertical && p.vTerrainDistance < 0.1f)
                        {
                            // correction only goes down to negative values, never above zero; it
                            // is later scaled and used to lift the body when gravity is off.
                            correction = Mathf.Min(correction, -p.vTerrainDistance);
                        }
                    }
                }
            }
            // The snap offset is eased by at most IKLerpSpeed per second, so the body does not
            // jump when a limb catches or lets go.
            lastFromGravityCorrection = Vector3.MoveTowards(lastFromGravityCorrection, fixc, Time.deltaTime * IKLerpSpeed);
            fromGravity += lastFromGravityCorrection;
            positionAngle = CollisionResolver.getPositionAngle(fromGravity);
            var lastStep = stepCorrected;
            stepCorrected = CollisionResolver.getStep(positionAngle);
            var ds = Mathf.Abs(stepCorrected - lastStep);
            // A change of more than 2 steps is logged, except a change of circleSteps - 1, which
            // is the normal wrap past step zero.
            if (ds > 2 && ds != level.circleSteps - 1)
            {
                Debug.Log("#Step corrected# changed from " + lastStep + " to " + stepCorrected);
            }
            //Now we need correct all IK (we want character to be exactly aligned to terrain on its hands) 
            //from gravity IK goal is character posiion (we can not use character gravity pivot, because of relative positions between object position and mass center may be changed)
            //And we need correct span angle
            stepPosition = CollisionResolver.getStepPosition(positionAngle, directionAngle);
            mp.SetFloat(mp.stepPosition, stepPosition); //Send data about current angle to animator
            floor = CollisionResolver.heightToStepHeight(fromGravity.y); //Stepheight is the level of terrain, character is absolutly at (in case, it can be used for future gameplay by level designers, if character stay at level 0, still can jumps very high, but the fastes motion possible now is 1 = 360 degrees. On level 1, another terrain is accesable, and so on
            var pivotGround = getPivotGround();
            // The ground distance is the smaller of the root and limb distances, and never below
            // zero.
            distanceToGround = Mathf.Max(0, Mathf.Min(pivotGround, maxc));//calculation distance to terrain
            mp.SetFloat(mp.ground, distanceToGround);
            mp.SetFloat(mp.groundPivot, pivotGround);
            Debug.DrawLine(fromGravity, fromGravity - new Vector3(0, distanceToGround, 0), Color.blue);
            #endregion
            if (!animator.isMatchingTarget && !overrideMove)
            {
                if (gravity)
                {
                    // This speed grows by gravityStrength each frame, minus how fast the mass is
                    // already going down.
                    velocity = -massDirection.y + gravityStrength * Time.deltaTime; //increase velocity until terrain is reached
                    // The drop is never negative and never larger than distanceToGround, so
                    // gravity cannot push the body below the terrain.
                    calcPosition.y -= Math.Min(Mathf.Max(velocity * Time.deltaTime + massPivotDelta, 0), distanceToGround); //move towards terrain, but not on case it is under terrain
                }
                else
                {
                    correction = correction * Time.deltaTime * IKLerpSpeed;
                    calcPosition.y += correction; //move towards terrain, but not on case it is under terrain
                }
            }
            if (!isRunning)
            { //decelerate to optimal gravity controll speed
                speedBoost = false;
                // Slows down faster at higher speed; Max(0) makes it stop at zero and not reverse.
                speed = Mathf.Max(0, speed - (speed + 5) * Time.deltaTime);
            }
            else if (isRunning == true) //accelerate to optimal gravity controll speed
            {
                // Boost speed is only reached while in the WalkRun state; otherwise the target is
                // maxSpeed.
                speed = Mathf.MoveTowards(speed, speedBoost && inWalkRun ? maxBoostSpeed : maxSpeed, (speed + 5) * Time.deltaTime);
            }

            // Once the animator has used the newgesture trigger, the gesture is cleared;
            // GestureUsed is only sent if the gesture was the one set here.
            if (!mp.GetBool(mp.newgesture))
            { //if trigger was not used, reset it to false
                var g = mp.GetInteger(mp.gesture);
                mp.SetInteger(mp.gesture, -1);
                newgesture = false;
                if (g == lastSendedGesture)
                {
                    LevelOperations.Instance.call<GestureUsed>(BelderaEvent<GestureUsed>.Default);
                }
            }

            #endregion
            worldMove = calcPosition - plTrans.position;
            // The collision controller can change or limit the move; collision is skipped while
            // overriding or while matching with checkCollision off.
            worldMove = controller.calculateMove(worldMove, overrideMove || (animator.isMatchingTarget && !alignData.checkCollision)); //Interpolate movement on the surface of circle


            // Clears the override on the frame a match finishes, and raises MatchEnd once.
            if (!animator.isMatchingTarget && lastIsMatchingTarget)
            {
                LevelOperations.Instance.call<MatchEnd>(BelderaEvent<MatchEnd>.Default);
                overrideMove = false;
            }
            lastIsMatchingTarget = animator.isMatchingTarget;
        }
    }

    void LateUpdate()
    {
        animator.speed = animatorSpeed;
        if (!disableMove)
            plTrans.position += worldMove;
        Vector3 relaticeVelocity = plTrans.InverseTransformDirection(massDirection);
        realSpeed = relaticeVelocity.z;
        // Speed changes by at most 10 units per second each frame.
        realSpeedSmoothed = Mathf.MoveTowards(realSpeedSmoothed, realSpeed, 10 * Time.deltaTime);
        if (float.IsNaN(realSpeedSmoothed))
        {
            realSpeedSmoothed = realSpeed;
        }
        if (syncSpeed)
        {
            mp.SetFloat(mp.realSpeed, realSpeedSmoothed);
        }
        mp.SetFloat(mp.speed, speed);
        mp.SetFloat(mp.fallingTime, fallingTimeSmoothed * 10f);
        mp.SetBool(mp.fall, inFallSmoothed);
        lastTransformPosition = plTrans.position;
        #region alignment and turning
        if (alignData != null && !alignData.invoked)
        {
            // Runs any pending match in this frame instead of waiting for the next IK pass.
            alignData.match(); //force any align() with MatchTarget, to run in current frame, instead of delaying it to next OnAnimatorIK
        }
        if (!animator.IsInTransition(0) && inWalkRun)
        {
            // Stops running when an obstacle ahead is closer than 0.35 while moving faster than 1.
            if (terrain.distance < .35f && speed > 1)
            {
                isRunning = false;
            }
            {
                if (!correctAngle)
                    turn(); //user passed transition 2 at 70 or higher, so we are allowing turning by keyboard, if he passed any other transition, we are still in transition condition, so correct angle is kept at 1
            }
        }



        #endregion
    }

    public bool isInWalkRun()
    {
        return inWalkRun;
    }

    public void applyGesture()
    {
        int currentGesture = gesture.gestureInt; //catch used gesture
        jumpResolver.resetWaiting();
        // Gesture 0 stops running and marks the gesture as used, then goes on through the checks
        // below.
        if (gesture.gestureInt == 0)
        {
            isRunning = false;
            speedBoost = false;
            LevelOperations.Instance.call<GestureUsed>(BelderaEvent<GestureUsed>.Default, gameObject);
        }

        if (gesture.gestureInt == 7 || gesture.gestureInt == 72)
        {
            // Ignores a run gesture whose last direction is opposite to the current facing.
            if ((gesture.lastGestureDirection == 3 && direction == Direction.Right) || (gesture.lastGestureDirection == 7 && direction == Direction.Left))
            { //Prevent flickering when doing two RunGestures in oppsite directions
                return;
            }
        }
        if (gesture.gestureInt == 7)
        {
            //stay or slow down
        }
        else if (gesture.gestureInt == 72) //gesture go or speed
        {
            isRunning = true;
        }
        // A boost needs at least 5 units of clear terrain ahead.
        if (gesture.gestureInt == 3 && isRunning && !speedBoost && terrain.distance > 5) //go again, fast while running
        {
            speedBoost = true;
            resetGesture(true);
        }
        else if (gesture.gestureInt == 3 && !isRunning) //when was not running, run
        {
            isRunning = true;
            resetGesture(true);
        }
        else if ((gesture.gestureInt == 1 || gesture.gestureInt == 2) && jumpResolver.resolveJump(false))
        { //Try resolve jump
            resetGesture(false);
        }
        else
        { //Jump not found, try use another gesture
            // Gestures that are not handled above go to the animator as tricks, including gesture
            // 0, 7 and 72.
            setGesture(currentGesture);
        }
        gesture.isnew = false;
        CancelInvoke("resetGesture");
        // Any gesture the animator has not used is cancelled after 1.8 s; an earlier timer is
        // cancelled first so only one is pending.
        Invoke("resetGesture", 1.8f);
        newgesture = true;
    }

    private void setGesture(int newgesture)
    {
        #region purchase checking
        if (GestureTrickMapper.trickAllow.ContainsKey(newgesture))
        {
            var p = GestureTrickMapper.trickAllow[newgesture];
            // purchase is indexed from 1, while the allow array is indexed from 0.
            for (int i = 1; i <= p.Length; i++)
            {
                animator.SetInteger(mp.purchase[i], p[i - 1]);
            }
        }
        #endregion
        lastSendedGesture = newgesture;
        mp.SetInteger(mp.gesture, newgesture);
        mp.SetTrigger(mp.newgesture);
    }

    private void resetGesture()
    {
        resetGesture(false);
    }

    public void resetFallingTime()
    {
        inFall = false;
        fallingTime = 0;
        fallingTimeSmoothed = 0;
        inFallSmoothed = false;
    }
    private void resetGesture(bool callUsed)
    {
        mp.SetInteger(mp.gesture, -1);
        mp.ResetTrigger(mp.newgesture);
        if (callUsed)
        {
            LevelOperations.Instance.call<GestureUsed>(BelderaEvent<GestureUsed>.Default, gameObject);
        }
        else
        {
            LevelOperations.Instance.call<GestureCanceled>(BelderaEvent<GestureCanceled>.Default, gameObject);
        }
        newgesture = false;
    }
    #endregion

    #region events
    #region Gravity and visible hand
    public virtual void setGravity(int status) //Set using of gravity
    {
        gravity = status == 1 ? true : false;
    }

    public virtual void setKinetic(int status) //Set using of kinetic speed
    {
        kineticSpeed = status == 1 ? true : false;
    }

    public virtual void setForceKinetic(int status) //Force kinetic speed
    {
        // status 0 keeps kineticSpeed; -1 turns it off but still forces it, which freezes it as
        // off.
        kineticSpeed = status == 0 ? kineticSpeed : (status == 1 ? true : false);
        forceKinetic = status == 1 || status == -1 ? true : false;
    }

    public virtual void setHands(int status) //set IK to hands
    {
        snapHands = status == 1 ? true : false;
        controller.alignHand = status == 1 ? true : false;
    }

    public virtual void setFoots(int status) //set IK to legs
    {
        snapFoots = status == 1 ? true : false;
        controller.alignFoot = status == 1 ? true : false;
    }

    public void turn()
    {
        turn(true);
    }

    public void turn(bool enableAngleCorrect)
    { //Do a turn
        // Turns are limited to one every 0.5 s, and only while angle correction is off.
        if (Time.timeSinceLevelLoad > lastturn + 0.5f && !correctAngle)
        { //after 0.5 s do another turn
            direction = realDirection == Direction.Left ? Direction.Right : Direction.Left;
            lastturn = Time.timeSinceLevelLoad;
            // The visual reference's rotation is moved onto the root and the reference is reset,
            // so the pose does not jump.
            plTrans.rotation = reference.rotation;
            reference.localRotation = Quaternion.identity; //reset reference

            if (enableAngleCorrect)
            {
                setAngle(1); //Enable motion aligning (user passed trigger for turning)
            }
        }
    }

    private void turnCheck() //called when level loaded
    {
        if (gesture == null) gesture = FindObjectOfType<GesturatorRoot>();
        plTrans.rotation = reference.rotation;
        reference.localRotation = Quaternion.identity; //reset reference
        setAngle(1); //automaticlly enable angle correction
    }
    #endregion
    #region alignment
    private void alignBy(Vector3 ikPosition, AvatarTarget target, float startTime, Animator animator)
    {
        Debug.LogWarningFormat("ALIGN: AlignBy is deprecated, use align");
    }

    public virtual float getPivotGround()
    {
        return controller.root.vTerrainDistance;
    }

    public virtual void alignByHands(float time)
    {
        Debug.LogWarningFormat("ALIGN: AlignByHands is deprecated. Use <b>Match()</b> from Matcher instead.");
    }

    public virtual void alignByFoots(float time)
    {
        Debug.LogWarningFormat("ALIGN: AlignByHands is deprecated. Use <b>Match()</b> from Matcher instead.");
    }

    #endregion
    #endregion

    public virtual void setSyncSpeed(int status)
    {
        if (!syncSpeed && status == 1)
        {
            // Sends the current speed before syncing starts, so the animator does not start from
            // an old value.
            mp.SetFloat(mp.realSpeed, realSpeedSmoothed); //To block some unnecessary change in speed,
        }
        syncSpeed = status == 1 ? true : false;
    }
    public virtual void setRealSpeed(float speed)
    {
        realSpeed = speed;
        realSpeedSmoothed = speed;
    }
    public virtual void setRunTriggers()
    {
        if (debugDisableRunTriggers) return;
        // Does nothing during a transition, so transition settings are not overwritten.
        if (animator.IsInTransition(0)) return;
        setHands(0);
        setFoots(1);
        setGravity(1);
        setKinetic(0);
        setForceKinetic(0);
        setSyncSpeed(1);
    }

    public virtual void setAngle(int status)
    {
        if (status == 1 && !correctAngle)
        {
            // A blend only starts when switching from off to on.
            correctAngleBlend = 1f;
        }
        correctAngle = status == 1;
    }

    public virtual void setSpeed(int speedStatus) //set motion to accelerate
    {
        if (speedStatus == 0)
        {
            isRunning = false;
        }
        else if (speedStatus == 1)
        {
            speedBoost = false;
        }
        else
        {
            speedBoost = true;
        }
    }
    public virtual void setForceSpeed(int speedStatus) //set motion to accelerate
    {
        if (speedStatus == 0)
        {
            isRunning = false;
            speed = 0;
        }
        else if (speedStatus == 1)
        {
            speedBoost = false;
            speed = maxSpeed;
        }
        else
        {
            speedBoost = true;
            speed = maxBoostSpeed;
        }
        realSpeed = speed;
        // While syncing, the smoothed value moves toward the new speed gradually; otherwise it is
        // set at once.
        if (!syncSpeed)
        {
            realSpeedSmoothed = realSpeed;
        }
    }
    #endregion
}
