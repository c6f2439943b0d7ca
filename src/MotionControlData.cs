using System;

/// <summary>
/// The runner's state that MotionControl reads and writes through its properties, kept in one
/// serializable block.
/// </summary>
[Serializable]
public class MotionControlData
{
    public float positionAngle;
    public float stepPosition;
    public float footsOrder;
    public float speed;
    public float distanceToGround;
    public float fallingTimeSmoothed;
    public bool correctAngle;
    public bool isRunning;
    public bool gravity;
    public bool snapHands;
    public bool snapFoots;
    public bool kineticSpeed;
    public bool forceKinetic;
    public bool syncSpeed;
    public bool newgesture;
    public bool inFallSmoothed;
    public MotionControl.Direction direction = MotionControl.Direction.Right;
}
