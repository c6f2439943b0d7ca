/*
 * Turns a tap into a touch on a game piece. It casts a ray from the main camera through the
 * pointer and, if nothing touchable is hit, retries four offset points: below, above, right and
 * left. The first object in the layer mask that has an ITouchable on itself or its parent sets
 * touched, plays touchSound and is touched.
 */
using UnityEngine;

public class EnviromentTouching : MonoBehaviour {
	public bool touched = false;
	public LayerMask layer;
	Camera _camera;
	Camera cam {
		get {
			if (_camera == null) {
				_camera = Camera.main;
			}
			return _camera;
		}
	}

	public string touchSound = "touchPart";

	public void touch () {
		// touch(Vector3) sets touched to true only on a hit, so the flag is cleared first and then
		// gates the retries.
		touched = false;
		touch(Input.mousePosition);

		if (!touched) { // try bottom side
			// Offsets use integer division: on a 1080-pixel-high screen the vertical offset is
			// 1080/22 = 49 pixels and the horizontal offset is 1080/30 = 36 pixels.
			touch(Input.mousePosition + new Vector3(0,-Screen.height/22,0));
		}

		if (!touched) { // try top side
			touch(Input.mousePosition + new Vector3(0,Screen.height/22,0));
		}

		if (!touched) { // try right side
			touch(Input.mousePosition + new Vector3(Screen.height/30,0,0));
		}

		if (!touched) { // try left side
			touch(Input.mousePosition + new Vector3(-Screen.height/30,0,0));
		}
	}

	public void touch(Vector3 position) {
		var ray = cam.ScreenPointToRay(position);
		Debug.DrawLine(ray.origin, ray.origin + ray.direction*200, Color.yellow);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000, layer)) {
			Debug.DrawLine(hit.point, ray.origin, Color.red);
			int touchedLayer = 1 << hit.collider.gameObject.layer;
			if ((touchedLayer & layer) != 0) { // block on layer found
				var part = hit.collider.gameObject.GetComponent<ITouchable>();
				if (part == null && hit.transform.parent != null) {
					part = hit.transform.parent.GetComponent<ITouchable>();}

				if (part != null) {
                    touched = true;
                    Singleton<SoundEffectPlayer>.Instance.play(touchSound);
					part.touch();
				}
			}
		} else {
			touched = false;
		}
	}
}
