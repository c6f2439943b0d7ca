/*
 * Turns the level gesturator on or off. enable is ignored when the scene's EnviromentTouching
 * reports a touched piece, and that component is found once and cached in a static field.
 */
using UnityEngine;

public class GesturatorEnabler : MonoBehaviour {
    private static EnviromentTouching _touching;
    private static EnviromentTouching touching {
        get {
            if (_touching == null) {
                _touching = FindObjectOfType<EnviromentTouching>();
            }
            return _touching;
        }
    }

    public void enable() {
        if (!touching.touched)
            Singleton<Level, DestroyOnLoad>.Instance.gesturator.gestEnabled = true;
    }

    public void disable() {
        Singleton<Level, DestroyOnLoad>.Instance.gesturator.gestEnabled = false;
    }
}
