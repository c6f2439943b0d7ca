/*
 * Clamps chosen axes of its own Transform's position or Euler angles, in world or local space,
 * against a minimum or maximum limit for each rule. Each Update runs only when the Transform
 * reports hasChanged. For each rule it looks up one clamp function by its Operation index and one
 * axis writer by its Value index, and the writer applies the clamp to that single axis. hasChanged
 * is then cleared, so the clamped writes do not retrigger the rules on the next frame.
 */
using System;
using UnityEngine;

public class TransformLimiter : MonoBehaviour
{
    /// <summary>
    /// Order must match the operations array: MinValue selects index 0 and MaxValue selects index
    /// 1.
    /// </summary>
    public enum Operation
    {
        MinValue,
        MaxValue
    }

    /// <summary>
    /// Member order must match the twelve entries of the values array, because the enum is cast
    /// straight to an index.
    /// </summary>
    public enum Value
    {
        PositionX, PositionY, PositionZ,
        LocalPositionX, LocalPositionY, LocalPositionZ,
        EulerX, EulerY, EuletZ,
        LocalEulerX, LocalEulerY, LocalEuletZ,
    }

    [Serializable]
    public class Rule
    {
        public Value value;
        public Operation operation;
        public float limit;
    }


    /// <summary>
    /// MinValue raises data below the limit up to the limit, and MaxValue lowers data above it.
    /// With limit 10, a value of 4 becomes 10 under MinValue and stays 4 under MaxValue.
    /// </summary>
    Func<float, float, float>[] operations = {
        (limit, data) => data < limit ? limit : data,
        (limit, data) => data > limit ? limit : data
    };
    /// <summary>
    /// Each writer replaces one axis and writes the other two back unchanged. Euler writers first
    /// map the angle through Mathf.DeltaAngle(0, a) into the range -180 to 180, so an angle read as
    /// 350 is compared as -10.
    /// </summary>
    Action<Transform, float, Func<float, float, float>>[] values = {
        (tr, limit, operation) => tr.position = new Vector3(operation(limit, tr.position.x), tr.position.y, tr.position.z),
        (tr, limit, operation) => tr.position = new Vector3(tr.position.x, operation(limit, tr.position.y), tr.position.z),
        (tr, limit, operation) => tr.position = new Vector3(tr.position.x, tr.position.y, operation(limit, tr.position.z)),

        (tr, limit, operation) => tr.localPosition = new Vector3(operation(limit, tr.localPosition.x), tr.localPosition.y, tr.localPosition.z),
        (tr, limit, operation) => tr.localPosition = new Vector3(tr.localPosition.x, operation(limit, tr.localPosition.y), tr.localPosition.z),
        (tr, limit, operation) => tr.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y, operation(limit, tr.localPosition.z)),

        (tr, limit, operation) => tr.eulerAngles = new Vector3(operation(limit, Mathf.DeltaAngle(0, tr.eulerAngles.x)), tr.eulerAngles.y, tr.eulerAngles.z),
        (tr, limit, operation) => tr.eulerAngles = new Vector3(tr.eulerAngles.x, operation(limit, Mathf.DeltaAngle(0, tr.eulerAngles.y)), tr.eulerAngles.z),
        (tr, limit, operation) => tr.eulerAngles = new Vector3(tr.eulerAngles.x, tr.eulerAngles.y, operation(limit, Mathf.DeltaAngle(0, tr.eulerAngles.z))),

        (tr, limit, operation) => tr.localEulerAngles = new Vector3(operation(limit, Mathf.DeltaAngle(0, tr.localEulerAngles.x)), tr.localEulerAngles.y, tr.localEulerAngles.z),
        (tr, limit, operation) => tr.localEulerAngles = new Vector3(tr.localEulerAngles.x, operation(limit, Mathf.DeltaAngle(0, tr.localEulerAngles.y)), tr.localEulerAngles.z),
        (tr, limit, operation) => tr.localEulerAngles = new Vector3(tr.localEulerAngles.x, tr.localEulerAngles.y, operation(limit, Mathf.DeltaAngle(0, tr.localEulerAngles.z))),
    };
    /// <summary>
    /// Rules 
    /// </summary>
    [SerializeField] public Rule[] rules;

    /// <summary>
    /// Transform 
    /// </summary>
    private Transform tr;

    /// <summary>
    /// Caches the Transform on each enable, so tr is set before Update reads it.
    /// </summary>
    private void OnEnable()
    {
        tr = transform;
    }

    private void Start()
    {

    }

    private void Update()
    {
        if (tr.hasChanged)
        {
            for (var i = 0; i < rules.Length; i++)
            {
                // Rules run in array order, and each one reads the axis as left by the rules
                // before it.
                values[(int)rules[i].value](tr, rules[i].limit, operations[(int)rules[i].operation]);
            }
            // Cleared after the clamps, because the writes above set hasChanged again.
            tr.hasChanged = false;
        }
    }
}
