/*
 * A GestureCondition whose single rule is an AutoTerrainCheck. The rule is exposed as gesture and
 * inspected only when rules holds exactly one entry, and result starts true.
 */
using UnityEngine;
using AdvancedInspector;

namespace Gesturator
{
	public class AutoGestureCondition : GestureCondition {
		[DisplayAsParent]
		[Inspect("inspectIfOne")]
		public AutoTerrainCheck gesture {
			get {
				return (AutoTerrainCheck)rules [0];
			}
			set {
				rules [0] = value;
			}
		}

		public AutoGestureCondition () :base(){
			result = true;
		}
		public override string ToString() {
			return "AUTO:  "+(gesture.purchased ? "|" : "X")+(rules[0] as AutoTerrainCheck).fromTransition+" : "+(rules [0] as AutoTerrainCheck).terrain;
		}

		private bool inspectIfOne() {
			return rules.Length == 1;
		}
	}
}
