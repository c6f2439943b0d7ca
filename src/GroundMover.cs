/*
 * On each MoveTerrainUp event, lowers this object toward minus fakeFloorCount times blockHeight in
 * ticks of 1/60 s. Each tick also moves the final complete line down, and LineAdder is asked to
 * add a new line above. When the target is reached, the lines are realigned and the ticks stop.
 */
using UnityEngine;

public class GroundMover : MonoBehaviour {
	Transform tr;
	float target;
	float step;
	int insertLine;
	
	void Start() {
		Singleton<LevelOperations, DestroyOnLoad>.Instance.subscribe<MoveTerrainUp>(moveGround);
	}

	private void moveGround() {
		tr = transform;
		target = -Singleton<Level, DestroyOnLoad>.Instance.terrain.fakeFloorCount*Singleton<Level, DestroyOnLoad>.Instance.blockHeight;
		// Stops a move that is still running, so the new one restarts from the current height.
		CancelInvoke("animated");

		// Distance per tick: with a moveTerrainUpSpeed of 3, each tick moves 0.05 units.
		step = Singleton<Level, DestroyOnLoad>.Instance.terrain.moveTerrainUpSpeed/60f;
		insertLine = Singleton<PartToLineConvertor>.Instance.maxCompleteLine;

		Singleton<LineAdder>.Instance.addLineDelayled(insertLine + Singleton<Level, DestroyOnLoad>.Instance.terrain.fakeFloorCount, 1f/Singleton<Level, DestroyOnLoad>.Instance.terrain.moveTerrainUpSpeed);
		InvokeRepeating("animated", 1f/60f, 1f/60f);
	}

	private void animated() {
		float previousY = tr.position.y;

		tr.position = new Vector3(tr.position.x, Mathf.MoveTowards(tr.position.y, target, step), tr.position.z);
		Singleton<PartToLineConvertor>.Instance.moveFinalLineDown(step, insertLine);

		if (Mathf.Approximately(tr.position.y, target)) {
			Singleton<PartToLineConvertor>.Instance.alignLines();
			CancelInvoke("animated");
		}
	}
}
