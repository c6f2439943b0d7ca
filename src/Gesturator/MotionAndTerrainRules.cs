/*
 * Inspector-editable rules that compare the motion state in context.mc against a configured
 * threshold, each returning a bool from resolve and a readable summary from ToString. The
 * comparisons are strict, so a value equal to the threshold fails both the less and the more
 * variant. StateIs compares a hashed animator state name, and StateIsNot reverses that test.
 * TerrainCheck scans terrain steps ahead of or behind the check position for a terrain macro and
 * records how far away the first match was.
 */
using UnityEngine;
using System.Collections;
using AdvancedInspector;

namespace Gesturator
{
	[System.Serializable]
	public class DistanceLess : Rule {
		public float distance;
	
		public DistanceLess() {
	
		}
		
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			// Strict: with distance 5, a terrain distance of exactly 5 fails.
			return context.mc.terrain.distance < distance;
		}
		
		public override string ToString() {
			return "distance < " + distance;
		}
	}

	[System.Serializable]
	public class GroundLess : Rule {
		public float ground;
		
		public GroundLess() {
			
		}
		
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			// A distance to the ground equal to the threshold fails.
			return context.mc.distanceToGround < ground;
		}
		
		public override string ToString() {
			return "ground < " + ground;
		}
	}

	[System.Serializable]
	public class StepPositionLess : Rule {
		public float stepPosition;
		
		public StepPositionLess() {
			
		}
		
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			// Strict comparison; pair it with StepPositionMore to bound a range.
			return context.mc.stepPosition < stepPosition;
		}
		
		public override string ToString() {
			return "stepPosition < " + stepPosition;
		}
	}

	[System.Serializable]
	public class StepPositionMore : Rule {
		public float stepPosition;
		
		public StepPositionMore() {
			
		}
		
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			return context.mc.stepPosition > stepPosition;
		}
		
		public override string ToString() {
			return "stepPosition > " + stepPosition;
		}
	}

	
	[System.Serializable]
	public class GroundMore : Rule {
		public float ground;
		
		public GroundMore() {
			
		}
		
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			// Passes only when strictly above the threshold.
			return context.mc.distanceToGround > ground;
		}
		
		public override string ToString() {
			return "ground > " + ground;
		}
	}
	
	
	[System.Serializable]
	public class SpeedLessThan : Rule {
		public float speedLessThan;
		
		public SpeedLessThan() {
			
		}
		
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			// With equal thresholds, SpeedLessThan and SpeedMoreThan both reject that exact speed.
			return context.mc.speed < speedLessThan;
		}
		
		public override string ToString() {
			return "speed < " + speedLessThan;
		}
	}
	
	
	[System.Serializable]
	public class SpeedMoreThan : Rule {
		public float speedMoreThan;
		
		public SpeedMoreThan() {
			
		}
		
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			return context.mc.speed > speedMoreThan;
		}
		
		public override string ToString() {
			return "speed > " + speedMoreThan;
		}
	}
	
	[System.Serializable]
	public class StateIs : Rule {
  
		/// <summary>
		/// Derived by the state setter; resolve compares this hash and not the name.
		/// </summary>
		[ReadOnly]
		public int stateHash;
		
		private string _state;
		
		[Inspect]
		[Restrict("getStates")]
		public string state { 
			get { 
				return _state;
			} 
			set {
				_state = value;
				// Hashing once on assignment keeps resolve to a single integer comparison.
				stateHash = Animator.StringToHash(value);
			}
		}
		
		public StateIs() {
	
		}
		
		public System.Collections.IList getStates() {
			// Supplies the inspector's choice list for state.
			return AnimatorStateSniffer.Instance.stateNames;
		}
			
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			return context.mc.actualState == stateHash;
		}
		
		public override string ToString() {
			// Shows the hash, not the state name.
			return "stateHash = " + stateHash;
		}
	}

	/// <summary>
	/// Keeps the state picker and hash from StateIs; only the comparison is reversed.
	/// </summary>
	public class StateIsNot : StateIs {

			public StateIsNot() {
	
			}
			
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			return context.mc.actualState != stateHash;
		}
		
		public override string ToString() {
			return "stateHash != " + stateHash;
		}
	} 
	
	[System.Serializable]
	[Background(1, 0, 0, 0)]
	public class TerrainCheck : Rule {
		[UnityEngine.SerializeField]
		[Restrict("terrains")]
		[Expandable(Expandable=false)]
		public Beldera.Terrain.TerrainMacro terrain;
	
		/// <summary>
		/// Signed: a positive value scans along context.direction and a negative value scans
		/// against it; the magnitude is the number of extra steps checked.
		/// </summary>
		public int maxTerrainDistace;
		
		/// <summary>
		/// When true, the player's height at the check position is used and the flag is passed on
		/// to testTerrain; otherwise the terrain's reference height is used.
		/// </summary>
		public bool heightByPlayer;
	
		/// <summary>
		/// equal passes when the terrain is found, and notEqual passes when it is not found.
		/// </summary>
		public TrueFalse okIf;
	
		public TerrainCheck() {
	
		}
		
		override public bool resolve(GesturatorRoot context, CheckPosition checkPosition) {
			// Without a terrain manager the rule fails, whatever okIf says.
			if (context.tm == null) {
				return false;
			}
			int height;
			if (heightByPlayer) {
				height = checkPosition.height;
			} else {
				height = context.tm.refHeight(terrain.parsedTerrain);
			}
			
			// Example: -2 gives sign -1 and a loop bound of 2, so steps 0, 1 and 2 test offsets 0,
			// -direction and -2*direction from checkPosition.step. A value of 0 tests only the
			// check position itself.
			int sign = (maxTerrainDistace < 0 ? -1 : 1);
			
			for (int step = 0; step <= sign * maxTerrainDistace; step++) {
				
				if (context.tm.testTerrain(checkPosition.step + sign * step * context.direction, height, terrain.parsedTerrain, context.direction, heightByPlayer, false)) {
					// Stores the unsigned distance of the nearest match, counted from the check
					// position.
					offsetToDestinationStep = step;
					return (okIf == TrueFalse.equal);
				}
			}
			
			return okIf == TrueFalse.notEqual;
			
		}
		
		
		/// <summary>
		/// Choice list for the terrain field's inspector picker.
		/// </summary>
		private Beldera.Terrain.TerrainMacro[] terrains() {
			return Beldera.Terrain.TerrainMacroManager.Instance.macros;
		}
		
		public override string ToString() {
			// Inspector hint shown until a terrain is chosen.
			if (terrain == null) 
				return "SELECT TERRAIN!";
			return "terrain " + okIf + " " + terrain.ToString();
		}
	}
}
