/*
 * Drifts a group of objects around this transform like a swarm. Each object moves forward along
 * its own rotation at localSpeed while its Euler angles are smoothed toward a target heading of
 * its own. Headings are renewed round-robin, one object at a time. show scatters the objects in
 * spawnArea and activates them. hide sets ending: objects then steer into endArea and switch off
 * there, and the group deactivates once none is still moving. Outside play mode, hide switches
 * everything off at once.
 */
using System;
using UnityEngine;
using AdvancedInspector;

public class RandomMovement : ScenePart
{
    public Transform[] objects;
    public Vector3 localSpeed;
    public float rotationSpeed;

    public Vector3 maxDistanceFromCenter;

    public Bounds spawnArea;
    public Bounds endArea;

    public float pauseBetweenDirectionChange = 0.5f;

    /// <summary>
    /// SmoothDampAngle velocity state for each object, kept from one frame to the next.
    /// </summary>
    Vector3[] velocities;
    Vector3[] targetRotation;

    /// <summary>
    /// nextIndex and toNext drive the round-robin renewal of headings.
    /// </summary>
    int nextIndex;
    float toNext;

    bool ending;

    void Start()
    {
        velocities = new Vector3[objects.Length];
        targetRotation = new Vector3[objects.Length];
        for (int i = 0; i < objects.Length; i++)
        {
            switchDirections(i);
        }
    }

    void Update()
    {
        int movingAmount = 0;
        // Pauses all motion while the time scale is zero.
        if (Mathf.Approximately(0, Time.timeScale))
            return;

        for (int i = 0; i < objects.Length; i++)
        {
            Transform t = objects[i];

            // && binds tighter than ||, so every object moves while not ending; while ending, an
            // object moves only if it is outside endArea (relative to this transform) and
            // deltaTime is positive.
            if (!ending || !endArea.Contains(t.position - transform.position) && Time.deltaTime > 0)
            {
                t.eulerAngles = new Vector3
                                  (
                                        Mathf.SmoothDampAngle(t.eulerAngles.x, targetRotation[i].x, ref velocities[i].x, rotationSpeed),
                                        Mathf.SmoothDampAngle(t.eulerAngles.y, targetRotation[i].y, ref velocities[i].y, rotationSpeed),
                                        Mathf.SmoothDampAngle(t.eulerAngles.z, targetRotation[i].z, ref velocities[i].z, rotationSpeed)
                                   );
                // While ending, movement uses the environment delta time instead of
                // Time.deltaTime.
                t.position += t.rotation * localSpeed * (ending ? TimeScaler.enviromentDeltaTime : Time.deltaTime);
                // Counts the objects that are still moving.
                movingAmount++;
            }
            else
            {
                // Reached only while ending, for objects inside endArea or for every object when
                // deltaTime is not positive.
                t.gameObject.SetActive(false);
            }
        }

        // No object is left moving, so the group switches off, and ending is cleared so a later
        // show starts fresh.
        if (movingAmount == 0 && ending)
        {
            gameObject.SetActive(false);
            ending = false;
        }

        if (toNext <= 0)
        {
            nextIndex = (nextIndex + 1) % objects.Length;
            // 0.5 s over 5 objects renews one heading every 0.1 s, so each object gets a new
            // heading every 0.5 s.
            toNext = pauseBetweenDirectionChange / objects.Length;
            switchDirections(nextIndex);
        }

        // Counts down in environment time, so time scaling stretches or shortens the cycle.
        toNext -= TimeScaler.enviromentDeltaTime;
    }

    private void switchDirections(int index)
    {
        Vector3 pos = objects[index].position;
        // towards points from the object to the centre, and targetBounds is the object's offset
        // from the centre.
        Vector3 towards = transform.position - pos;
        Vector3 targetBounds = -towards;

        if (ending)
        {
            // Aims at the point of endArea nearest the object's offset, taken as a direction from
            // the object; a zero direction keeps the previous target.
            Vector3 closestPoint = endArea.ClosestPoint(targetBounds) + transform.position - pos;
            if (closestPoint != Vector3.zero)
                targetRotation[index] = Quaternion.LookRotation(closestPoint).eulerAngles;
        }
        else
        {
            Vector3 random = transform.position + new Vector3(
                            UnityEngine.Random.Range(-maxDistanceFromCenter.x, maxDistanceFromCenter.x),
                            UnityEngine.Random.Range(-maxDistanceFromCenter.y, maxDistanceFromCenter.y),
                            UnityEngine.Random.Range(-maxDistanceFromCenter.z, maxDistanceFromCenter.z)) - pos;

            // On each axis where the object is past maxDistanceFromCenter it heads back toward the
            // centre, otherwise toward a random point in the box; with a limit of 5 and an x
            // offset of 7, it uses towards.x = -7.
            targetRotation[index] = Quaternion.LookRotation(
                new Vector3(
                        Mathf.Abs(targetBounds.x) > this.maxDistanceFromCenter.x ? towards.x : random.x,
                        Mathf.Abs(targetBounds.y) > this.maxDistanceFromCenter.y ? towards.y : random.y,
                        Mathf.Abs(targetBounds.z) > this.maxDistanceFromCenter.z ? towards.z : random.z)).eulerAngles;
        }

    }

    [Inspect]
    public override void show()
    {
        // Showing a group that is already active only logs a warning and does not scatter the
        // objects again.
        if (!gameObject.activeSelf)
        {
            ending = false;
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].position = spawnArea.center + transform.position + new Vector3(
                        UnityEngine.Random.Range(-spawnArea.extents.x, spawnArea.extents.x),
                        UnityEngine.Random.Range(-spawnArea.extents.y, spawnArea.extents.y),
                        UnityEngine.Random.Range(-spawnArea.extents.z, spawnArea.extents.z));
                objects[i].gameObject.SetActive(true);
            }

            gameObject.SetActive(true);
        }
        else
        {
            BelderaLogger.CLogger.LogWarningFormat<BelderaLogger.CLogger>("You are trying to enable already enabled movement {0}.", gameObject.name);
        }
    }

    [Inspect]
    public override void hide()
    {
        // In play mode hide only starts the ending, and Update finishes it.
        if (Application.isPlaying)
        {
            ending = true;
        }
        else
        {
            Debug.Log("In edit mode hide immediately");
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].gameObject.SetActive(false);
            }

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Green is spawnArea, yellow is the wander box reaching maxDistanceFromCenter on each side,
    /// and red is endArea, all placed around this transform.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position + spawnArea.center, spawnArea.size);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position, maxDistanceFromCenter * 2);

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position + endArea.center, endArea.size);

    }
}
