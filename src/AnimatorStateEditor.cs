/*
 * Holds an Animator reference and leaves its Start, Update and OnStateChange methods empty.
 */
using UnityEngine;

public class AnimatorStateEditor : MonoBehaviour
{
	public Animator animator;
	
	void Start()
	{
		
	}

	void Update()
	{
	}

	public void OnStateChange()
	{
	}
}
