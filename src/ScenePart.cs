/*
 * Base for scene pieces that SceneSet shows when their scene becomes the target and hides when
 * that scene is left.
 */
using UnityEngine;

public abstract class ScenePart : MonoBehaviour {

    public abstract void show();


    public abstract void hide();
}
