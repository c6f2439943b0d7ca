/*
 * Abstract base that, on each enable, allocates the structure array with steps entries and looks
 * up its MotionControl and the Level's player.
 */
using UnityEngine;
using AdvancedInspector;

[RequireComponent(typeof(MotionControl))]
public abstract class CircleTerrainScanner : MonoBehaviour
{
	[HideInInspector]
	public MotionControl mc;

	[ReadOnly]
	public int playerPos;

	[ReadOnly]
	[Collection(true)]
	[Background(1,0,0,0)]
	public int[] structure;
	[ReadOnly]
	public float distanceLow;
	[ReadOnly]
	public float distanceHigh;
	[ReadOnly]
	public float distanceEdge;
	[ReadOnly]
	public float distance;
	[ReadOnly]
	public float distanceBack;
	[ReadOnly]
	public bool forwardEdge;
	[ReadOnly]
	public bool backwardEdge;
	[Group("Nastaveni", 1f,1,0,0.3f)]
	public int steps = 5;
	[Group("Nastaveni")]
	public int maxheight = 4;

	protected GameObject player;

	protected void OnEnable()
	{
		// Reallocating here drops earlier contents and picks up a changed steps value on the next
		// enable.
		structure = new int[steps];
		mc = gameObject.GetComponent<MotionControl>();
		player = Singleton<Level>.Instance.player;
	}
}
