using UnityEngine;

/*used for demonstration purposes only -- characted handled only by input boxes
 */
public class MotionControlEventSupress : MotionControl
{
    /// <summary>
    /// Replays root motion only; all gravity, IK and gesture handling from the base class is
    /// switched off.
    /// </summary>
    private Animator anim;
    private void Update()
    {
        //Don't call base update (we need override physics behavior, but character is controlled by LevelOperations only.
    }
    // Use this for initialization
    void Start()
    {
        // The base class's init() never runs here, so the animator is fetched separately.
        anim = GetComponent<Animator>();
    }

    void OnAnimatorIK(int layerIndex)
    {
        //Don't call base update (we need override physics behavior, but character is controlled by LevelOperations only.
    }
    /// <summary>
    /// Applies the animation's root motion directly, with no circle or terrain correction.
    /// </summary>
    public void OnAnimatorMove()
    {
        transform.position += anim.deltaPosition;
        transform.rotation *= anim.deltaRotation;
    }
    // Update is called once per frame
    void LateUpdate()
    {
        //Don't call base update (we need override physics behavior, but character is controlled by LevelOperations only.
    }

    /// <summary>
    /// Hides the base OnEnable, so init(), the event subscriptions and turnCheck never run for this
    /// variant.
    /// </summary>
    private void OnEnable()
    {
        //do nothing
    }

    public override void setGravity(int status) //Set using of gravity
    {
    }

    public override void setKinetic(int status) //Set using of kinetic speed
    {
    }

    public override void setForceKinetic(int status) //Set using of kinetic speed
    {
    }

    public override void setHands(int status) //set IK to hands
    {
    }

    public override void setFoots(int status) //set IK to legs
    {
    }


    /// <summary>
    /// These hide the base methods instead of overriding them; a call through a MotionControl
    /// reference still runs the base versions.
    /// </summary>
    void turn()
    {
    }


    void turnCheck() //called when level loaded
    {
    }

    public override float getPivotGround()
    {
        // Always reports the character as on the ground.
        return 0;//do nothing
    }

    public override void setSyncSpeed(int status)
    {
    }
    public override void setRunTriggers()
    {
    }

    public override void setAngle(int status)
    {
    }

    public override void setSpeed(int speedStatus) //set motion to accelerate
    {
    }
    public override void setForceSpeed(int speedStatus) //set motion to accelerate
    {
    }
}
