/*
 * Moves a bonus object around the circular level, starting half a circle from the player's
 * corrected step and advancing speed steps per second in the chosen direction. Each frame it eases
 * its height toward one unit above the tallest terrain column among the current step and the next
 * two steps in its direction of travel. It then places itself at that angle and height and spins
 * each AnimatedPart by its own per-axis speeds.
 */
using UnityEngine;
using System;

public class OldBonusPoint : MonoBehaviour
{

    public float speed = 1;
    public float smooth = 1;
    public MotionControl.Direction direction;

    [SerializeField]
    public AnimatedPart[] parts;

    float positionAngle;
    int step;
    float stepPosition;
    float height;

    TerrainGenerator terrain;

    // Use this for initialization
    void Start()
    {
        // Half of circleSteps added to the player's step, wrapped into range, then turned into a
        // negated angle.
        positionAngle = -CollisionResolver.normalizeStep(Singleton<Level>.Instance.Mc.stepCorrected + Singleton<Level>.Instance.circleSteps / 2) * CollisionResolver.lengthToAngle;
        terrain = Singleton<Level>.Instance.terrain;
    }

    // Update is called once per frame
    void Update()
    {
        positionAngle += -(int)direction * CollisionResolver.lengthToAngle * speed * Time.deltaTime;
        step = CollisionResolver.getStep(positionAngle);
        stepPosition = CollisionResolver.getStepPosition(positionAngle);

        int maxHeight = Mathf.Max(new int[] { 
            terrain.terrain[CollisionResolver.normalizeStep(step + (int)direction)],
            terrain.terrain[CollisionResolver.normalizeStep(step + (int)direction * 2)],
            terrain.terrain[step]
        });

        // The lerp factor deltaTime * smooth * speed sets how fast the height catches up with the
        // terrain.
        height = Mathf.Lerp(transform.position.y, maxHeight + 1, Time.deltaTime * smooth * speed);

        transform.position = CollisionResolver.toWorldPos(positionAngle, height);

        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].transform.Rotate(Vector3.up, Time.deltaTime * parts[i].rotationSpeed.y);
            parts[i].transform.Rotate(Vector3.forward, Time.deltaTime * parts[i].rotationSpeed.z);
            parts[i].transform.Rotate(Vector3.right, Time.deltaTime * parts[i].rotationSpeed.x);
        }
    }

    [Serializable]
    public class AnimatedPart
    {
        public Transform transform;
        public Vector3 rotationSpeed;
    }
}
