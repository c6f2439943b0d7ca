/*
 * A MonoBehaviour whose Start and Update methods are empty.
 */
using UnityEngine;

public class IK : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
