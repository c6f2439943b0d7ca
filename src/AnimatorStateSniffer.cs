using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows the names of the runner's Animator states by their hashes, and tells the scene when the
/// Animator goes into another state (PlayerStartTransition, then PlayerStateChange).
/// </summary>
public class AnimatorStateSniffer : Singleton<AnimatorStateSniffer>
{
    public Animator animator;
    public string[] states = new string[0];
    public Dictionary<int, string> hash2name = new Dictionary<int, string>();
    int lastState;

    public string[] stateNames { get { return states; } }

    protected override void Awake()
    {
        base.Awake();
        foreach (string state in states)
        {
            hash2name[Animator.StringToHash(state)] = state;
        }
    }

    void Update()
    {
        int state = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        if (state == lastState) return;
        lastState = state;
        LevelOperations.Instance.call(new PlayerStartTransition { hash = state });
        LevelOperations.Instance.call(new PlayerStateChange { hash = state });
    }
}
