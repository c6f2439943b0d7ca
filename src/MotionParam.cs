/*
 * Caches the runner's Animator parameter ids so callers pass ints instead of parameter names. Each
 * field holds the hash of its name, computed when the instance is made, and the Set, Get and
 * trigger calls forward an id to the Animator given to the constructor.
 */
using System;
using UnityEngine;

/// <summary>
/// The runner's Animator parameter ids (hashes of the parameter names), with the calls that set and
/// read them on the Animator.
/// </summary>
[Serializable]
public class MotionParam
{
    /// <summary>
    /// Not serialized with the hashes, and every call below goes through it, so they work only on
    /// an instance built by the constructor with a live Animator.
    /// </summary>
    [NonSerialized] Animator animator;

    /// <summary>
    /// Each id must hash the exact name of a parameter in the runner's Animator controller, or the
    /// Animator finds no parameter for it.
    /// </summary>
    public int newgesture = Animator.StringToHash("newgesture");
    public int gesture = Animator.StringToHash("gesture");
    public int realSpeed = Animator.StringToHash("realSpeed");
    public int speed = Animator.StringToHash("speed");
    public int fallingTime = Animator.StringToHash("fallingTime");
    public int fall = Animator.StringToHash("fall");
    public int footsOrder = Animator.StringToHash("footsOrder");
    public int deltaY = Animator.StringToHash("deltaY");
    public int stepPosition = Animator.StringToHash("stepPosition");
    public int ground = Animator.StringToHash("ground");
    public int groundPivot = Animator.StringToHash("groundPivot");
    public int stay = Animator.StringToHash("stay");
    public int stayFootGround = Animator.StringToHash("stayFootGround");
    public int cornerCrash = Animator.StringToHash("cornerCrash");
    public int cornerFall = Animator.StringToHash("cornerFall");
    public int betterRoll = Animator.StringToHash("betterRoll");
    public int fall0 = Animator.StringToHash("fall0");
    public int terrainPlayer = Animator.StringToHash("terrainPlayer");
    public int terrainB0 = Animator.StringToHash("terrainB0");
    public int terrainB1 = Animator.StringToHash("terrainB1");
    public int terrainB2 = Animator.StringToHash("terrainB2");
    public int terrain0 = Animator.StringToHash("terrain0");
    public int terrain1 = Animator.StringToHash("terrain1");
    public int terrain2 = Animator.StringToHash("terrain2");
    public int terrain3 = Animator.StringToHash("terrain3");
    public int terrain4 = Animator.StringToHash("terrain4");
    public int distance = Animator.StringToHash("distance");
    public int distanceBack = Animator.StringToHash("distanceBack");
    public int distanceEdge = Animator.StringToHash("distanceEdge");
    public int jump = Animator.StringToHash("jump");
    public int jumpHeight = Animator.StringToHash("jumpHeight");
    /// <summary>purchase1..purchase4, indexed from 1 like the trick slots.</summary>
    public int[] purchase = new int[5];

    /// <summary>
    /// The loop starts at 1, so purchase[1] to purchase[4] hold the hashes of "purchase1" to
    /// "purchase4" and purchase[0] stays 0. For example, i = 3 stores the hash of "purchase3".
    /// </summary>
    public MotionParam(Animator animator)
    {
        this.animator = animator;
        for (int i = 1; i < purchase.Length; i++)
        {
            purchase[i] = Animator.StringToHash("purchase" + i);
        }
    }

    /// <summary>
    /// Each wrapper passes the id and value to the stored Animator unchanged.
    /// </summary>
    public void SetFloat(int id, float value) { animator.SetFloat(id, value); }
    public void SetBool(int id, bool value) { animator.SetBool(id, value); }
    public void SetInteger(int id, int value) { animator.SetInteger(id, value); }
    public void SetTrigger(int id) { animator.SetTrigger(id); }
    public void ResetTrigger(int id) { animator.ResetTrigger(id); }
    public bool GetBool(int id) { return animator.GetBool(id); }
    public int GetInteger(int id) { return animator.GetInteger(id); }
}
