/*
 * Measures the terrain ahead of the player on the circle each frame and feeds it to the animator.
 * A ray cast down over each of the next steps columns in the facing direction gives whole-unit
 * heights. Two walks along the circle, column by column at two heights, then find how far away the
 * nearest obstacle on the stayCubes layers is. Heights go to the animator integers terrain0,
 * terrain1 and so on, and the smaller distance goes to the float distance.
 */
using UnityEngine;

public class RaycastCircleTerrainScanner : CircleTerrainScanner {
	
	void Update() {
        // Snaps the player's angle to the nearest multiple of angleStep for the downward rays; the
        // horizontal scans below start from the unsnapped angle.
        float playerStep = Mathf.Round(mc.positionAngle / Level.Instance.angleStep) * Level.Instance.angleStep;

        for (int i = 0; i < steps; i++) {
			// Column i is i + 1 steps ahead; facing Left means decreasing angle.
			float angle = playerStep + (1 + i) * ((mc.direction == MotionControl.Direction.Left) ? -Level.Instance.angleStep : Level.Instance.angleStep);
			Vector3 poz = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * Level.Instance.radius, player.transform.position.y + maxheight, Mathf.Sin(angle * Mathf.Deg2Rad) * Level.Instance.radius);
            RaycastHit hitInfo;
			if (Physics.Raycast(poz, -Vector3.up, out hitInfo, 100f, (int)Level.Instance.stayCubes)) { 
				float dist = hitInfo.distance;
				// Height relative to the player: with maxheight 4, a hit 3.2 below the ray start
				// rounds to 3 and gives 1. Without a hit, the value from an earlier frame stays.
				structure[i] = maxheight - Mathf.RoundToInt(dist);
                Debug.DrawLine(poz, hitInfo.point, Color.cyan);
                mc.animator.SetInteger("terrain" + i, structure[i]);
			}
		}
		
		bool findActive = false;
		int iter = 0;
		while (!findActive) {
			float angle, angle2;
            if(mc.direction == MotionControl.Direction.Left) {
				angle = mc.positionAngle - iter * Level.Instance.angleStep;
				angle2 = angle - Level.Instance.angleStep;
			} else {
				angle = mc.positionAngle + iter * Level.Instance.angleStep;
				angle2 = angle + Level.Instance.angleStep;
			}
			Vector3 poz = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * Level.Instance.radius, player.transform.position.y + .5f, Mathf.Sin(angle * Mathf.Deg2Rad) * Level.Instance.radius);
			Vector3 poz2 = new Vector3(Mathf.Cos(angle2 * Mathf.Deg2Rad) * Level.Instance.radius, player.transform.position.y + .5f, Mathf.Sin(angle2 * Mathf.Deg2Rad) * Level.Instance.radius);
			Vector3 direction = poz2 - poz;
            RaycastHit hitInfo;
            // Each ray reaches at most 1.1 from one column's point toward the next, half a unit
            // above the player's y.
            if (Physics.Raycast(poz, direction, out hitInfo, 1.1f, (int)Level.Instance.stayCubes)) {
				// Whole steps already cleared plus the distance to the hit within this step.
				distanceLow = iter + hitInfo.distance;
                Debug.DrawLine(poz, hitInfo.point, Color.green);
                findActive = true;
			} else {
                Debug.DrawLine(poz, poz2, Color.green);
			}
			// Caps the search: the guard fires at iter circleSteps + 1 and sets distanceLow to
			// that count, even if this ray hit. With circleSteps 24, that is 26 rays and a
			// distanceLow of 25.
			if(iter > Level.Instance.circleSteps) {
				findActive = true;
				distanceLow = iter;
			}
			iter++;
		}

		findActive = false;
		int iter2 = 0;
		// Same scan at 1.5 above the player's y, for obstacles higher up, capped the same way.
		while (!findActive) {
			float angle, angle2;
			if(mc.direction == MotionControl.Direction.Left) {
				angle = mc.positionAngle - iter2 * Level.Instance.angleStep;
				angle2 = angle - Level.Instance.angleStep;
			} else {
				angle = mc.positionAngle + iter2 * Level.Instance.angleStep;
				angle2 = angle + Level.Instance.angleStep;
			}
			Vector3 poz = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * Level.Instance.radius, player.transform.position.y + 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * Level.Instance.radius);
			Vector3 poz2 = new Vector3(Mathf.Cos(angle2 * Mathf.Deg2Rad) * Level.Instance.radius, player.transform.position.y + 1.5f, Mathf.Sin(angle2 * Mathf.Deg2Rad) * Level.Instance.radius);
			Vector3 direction = poz2 - poz;
            RaycastHit hitInfo;
            if (Physics.Raycast(poz, direction, out hitInfo, 1.1f, (int)Level.Instance.stayCubes)) {
				distanceHigh = iter2 + hitInfo.distance;
                Debug.DrawLine(poz, hitInfo.point, Color.green);
                findActive = true;
			}else
                Debug.DrawLine(poz, poz2, Color.green);
			if(iter2 > Level.Instance.circleSteps) {
				findActive = true;
				distanceHigh = iter2;
			}
			iter2++;
		}
		
		// The nearer of the two obstacles is passed on.
		distance = Mathf.Min(distanceLow, distanceHigh);
        mc.animator.SetFloat("distance", distance);
	}
}
