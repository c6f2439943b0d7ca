/*
 * Keeps an energy amount that getEnergy lowers, never below zero, and hasEnergy tests strictly;
 * Start publishes the instance that getInstance returns.
 */
using UnityEngine;

public class EnergyControl : MonoBehaviour
{
	static EnergyControl instance;
	private float energy;
	private float loadSpeed = 10f;

	void Start()
	{
		instance = this;
	}

	void Update()
	{
		
	}

	void getEnergy(float energy)
	{
		this.energy = Mathf.Max(0.0f, this.energy - energy);
	}

	bool hasEnergy(float energy)
	{
		return this.energy > energy;
	}

	public static EnergyControl getInstance()
	{
		return instance;
	}
}
