using System;
using UnityEngine;

/// <summary>
/// Holder of the runner's IK setups.
/// </summary>
public class IKControl : MonoBehaviour
{
    [Serializable]
    public class IKSetup
    {
    }
}
