/*
 * Holds a TextEffect reference for bonus text; its Start and OnDestroy methods are empty.
 */
using UnityEngine;
using Newtonsoft.Json;
using Beldera.JSONBase;

public class BonusReceiver : MonoBehaviour
{
	public TextEffect bonusInfoText;

	void Start()
	{
	}

	void OnDestroy()
	{
	}
}
