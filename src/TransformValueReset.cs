/*
 * Animator state behaviour that waits, once per entry into its state, until normalized time passes
 * atNormalisedTime. It then overwrites the chosen axes of one transform property of the animator's
 * object and logs the old and new values.
 */
using UnityEngine;
using BelderaLogger;
public class TransformValueReset : StateMachineBehaviour {

	public float atNormalisedTime;
	public Atribute atribute;
    public Vector3 value;

	public bool x;
    public bool y;
    public bool z;

	bool invoked;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		// Re-arms the reset on each state entry.
		invoked = false;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if(!invoked && stateInfo.normalizedTime > atNormalisedTime){
			invoke(animator.transform);
		}
	}

	void invoke(Transform tr){
		// Position is the fallback for any value not matched earlier.
		Vector3 v = (atribute == Atribute.EulerAngles ? tr.eulerAngles :
                        atribute == Atribute.LocalEulerAngles ? tr.localEulerAngles :
                        atribute == Atribute.LocalPosition ? tr.localPosition : tr.position);

		Vector3 oldValue = v;
        // Example: value (0,5,0) with only y set turns (2,1,3) into (2,5,3).
        v = new Vector3((x ? value.x : v.x), (y ? value.y : v.y), (z ? value.z : v.z));

		if(atribute == Atribute.EulerAngles){
			tr.eulerAngles = v;
		}else if(atribute == Atribute.LocalEulerAngles){
			tr.localEulerAngles = v;
		}else if(atribute == Atribute.LocalPosition){
			tr.localPosition = v;
		}else{
			tr.position = v;
		}
		CLogger.LogFormat("Reseting {0} from {1} to {2}",atribute,oldValue,v);
		Debug.Break();

		invoked = true;
	}

    public enum Atribute{
    	LocalPosition,
    	Position,
    	EulerAngles,
    	LocalEulerAngles
    }
}
