using System.Collections.Generic;
using UnityEngine;

// Bridge until the gesture control (src/Gesturator, its own issue) is in the build: only the members
// of GesturatorRoot and GestureTrickMapper that the runner reads. Delete this file when
// GesturatorRoot is written and GestureTrickMapper.cs compiles.
namespace Gesturator
{
    /// <summary>The gesture control's last gesture as the runner reads it.</summary>
    public partial class GesturatorRoot : MonoBehaviour
    {
        public int gestureInt;
        public int lastGestureDirection;
        public bool isnew;
    }

    /// <summary>Per gesture, the trick ids of its purchase slots (-1 for a trick not owned).</summary>
    public static class GestureTrickMapper
    {
        public static Dictionary<int, int[]> trickAllow = new Dictionary<int, int[]>();
    }
}
