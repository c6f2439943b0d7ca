/*
 * Computes each frame the mass-weighted average of the world centres of mass of the child
 * Rigidbodies found on enable, and draws it as a red sphere.
 */
using UnityEngine;
using AdvancedInspector;

public class CenterOfMass : MonoBehaviour
{

	public Vector3 centerOfMass;
	Rigidbody[] parts;

	void Start()
	{

	}

	void OnEnable()
	{
		parts = GetComponentsInChildren<Rigidbody>();
	}

	void Update()
	{
		centerOfMass = Vector3.zero;
		float mass = 0;

		for (int i = 0; i < parts.Length; i++)
		{
			centerOfMass += parts[i].worldCenterOfMass * parts[i].mass;
			mass += parts[i].mass;
		}

		centerOfMass /= mass;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(centerOfMass, 0.2f);
	}
}
