/*
 * Serves parts from serialized lookups, picked at random or by key, and flat parts by size or at
 * random; resetParts empties the dictionary both getPart overloads read.
 */
using UnityEngine;
using System;
using System.Linq;
using AdvancedInspector;

public class Parts : Singleton<Parts> {

	[SerializeField]
	public PartColliderDictionary partColliders;
	[SerializeField]
	public PartDictionary parts;
	[SerializeField]
	public FlatPart[] flatParts;

	[Inspect]
	public void resetParts() {
		parts = new PartDictionary ();
	}

	public Part getPart() {
		int random = Mathf.RoundToInt (UnityEngine.Random.Range (0, parts.Count));
		return parts [parts.Keys.ElementAt (random)];
	}

	public FlatPart getFlatPart(int maxsize) {
		// Size n maps to index n-1, clamped to the array: size 0 gives 0, and size 5 with three
		// entries gives 2.
		int index = Mathf.Clamp (maxsize-1, 0, flatParts.Length-1);
		return flatParts[index];
	}

	public FlatPart getFlatPart() {
		int random = Mathf.RoundToInt (UnityEngine.Random.Range (0, flatParts.Length));
		return flatParts[random];
	}

	public Part getPart(int index) {
		// -1 requests a random part; any other value is a dictionary key.
		if (index == -1)
			return getPart ();
		else
			return parts [index];
	}
}
