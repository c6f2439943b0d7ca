/*
 * Applies each configured bone rotation in LateUpdate, after the Animator has posed the character,
 * and caches each bone's Transform the first time it is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoneManipulator : MonoBehaviour
{
	[SerializeField]
	public List<BoneManipulationSetup> manipulations;
	Animator animator;
	Dictionary<int, Transform> bones = new Dictionary<int, Transform>();

	void Start()
	{
		animator = GetComponent<Animator>();
	}

	void LateUpdate()
	{
		for(int i = 0; i< manipulations.Count; i++)
		{
			BoneManipulationSetup set = manipulations[i];

			// The cache is keyed by list index, so changing an entry's bone after its first frame
			// keeps the old Transform.
			if(!bones.ContainsKey(i))
			{
				bones.Add(i, animator.GetBoneTransform(set.bone));
			}

			Transform t = bones[i];

			if(set.mode == BoneManipulationSetup.Mode.Add)
			{
				t.Rotate(set.angle);
			}
			else
			{
				t.localEulerAngles = set.angle;
			}
		}
	}
}
