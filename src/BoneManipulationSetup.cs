/*
 * One humanoid bone rotation, which BoneManipulator either adds to the pose or writes over it.
 */
using UnityEngine;

[System.Serializable]
public class BoneManipulationSetup
{
	public Vector3 angle = new Vector3();
	public HumanBodyBones bone = new HumanBodyBones();
	/// <summary>
	/// new Mode() yields the enum's zero value, so entries start in Add mode.
	/// </summary>
	public Mode mode = new Mode();
	public enum Mode
	{
		Add,
		Overwrite
	}
}
