/*
 * Keeps its GameObject only in the editor; a build destroys it on enable.
 */
using UnityEngine;

namespace Gesturator
{
	public class DebugDeleteOnEnable : MonoBehaviour {
		[SerializeField]
		private int number;

		void OnEnable() {
			if(!Application.isEditor) 
				DestroyImmediate(this.gameObject);
		}
	}
}
