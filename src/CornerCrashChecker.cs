/*
 * Watches one bone of the player, a foot or a hand chosen per animator state, and signals the
 * animator when that bone enters a box placed at a rising or falling step of the predicted
 * terrain. Setups come from a JSON database whose entry 0 is the default, and init builds a shared
 * hash-to-key map. Each PlayerStateChange or PlayerStartTransition event then picks the entry for
 * the new state. rebuildCheckArea runs every 0.1 s to choose the step up, the step down and their
 * angular bounds, and Update tests the bone against them every frame, setting cornerCrash or
 * cornerFall to -1 or 1 on a hit.
 */
using UnityEngine;
using AdvancedInspector;
using Beldera;
using Beldera.JSONBase;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using System.Linq;
using static PointCollisionController;

[RequireComponent(typeof(MotionControl))]
public class CornerCrashChecker : MonoBehaviour
{
	public Transform leftFoot = null;
	public Transform rightFoot = null;

	[System.NonSerialized]
	[HideInInspector]
	[AdvancedInspector.DisplayAsParent(false)]
	public Setup defaultSetup;
	[System.NonSerialized]
 	static Database<CornerCrashState> perStateSetup;
	/// <summary>
	/// Maps an animator state hash to its database key; when init finds a duplicate hash, it keeps
	/// the first entry and logs the later one.
	/// </summary>
	static Dictionary<int,int> hashToId;
	/// <summary>
	/// Setup in use: its part decides the tracked bone and its rectangles decide the check boxes.
	/// </summary>
	[AdvancedInspector.DisplayAsParent(false)][ReadOnly]private Setup actual;

	private Vector3 predictionPoint;

	private FootInfo left;
	private FootInfo right;

	private float stepPosition;
	private int predictionStep;

	private FootInfo stationary;
	private FootInfo front;
	private FootInfo rear;

	private CollisionResolver col;
	private MotionControl mc;

	/// <summary>
	/// Set on a hit and cleared when a frame's checks find nothing.
	/// </summary>
	private bool crashUp;
	private bool crashDown;
	private bool inited;
	/// <summary>
	/// Frame of the last forced init, so several onUpdated calls in one frame rebuild only once.
	/// </summary>
	private int frameInited;
	[NonSerialized]
	[AdvancedInspector.Expandable(false)][ReadOnly]private CornerCrashState actualState;
	string debugName;
	/// <summary>
	/// Floor recorded at the last transition start; onlyForLevel values are step heights relative
	/// to it.
	/// </summary>
	public int playerLevelOnStart = 0;

	public void Awake()
	{
		inited = false;
	}

	void OnEnable()
	{
		init();
		
	}

	void init(bool force = false)
	{
		if(!inited || force)
		{
			// References found earlier survive forced re-inits, and only missing ones are looked
			// up.
			if(col == null)
			col = GameObject.FindObjectOfType<CollisionResolver>();

			if(mc == null)
			mc = GetComponent<MotionControl>();	

			left = new FootInfo(this, leftFoot, AvatarTarget.LeftFoot);
			right = new FootInfo(this, rightFoot, AvatarTarget.RightFoot);		

			if(defaultSetup == null || force)
			{
				perStateSetup = JSONBaseManager.getDatabase<CornerCrashState>();
				// Entry 0 must exist, since it supplies the default setup.
				defaultSetup = JSONBaseManager.getDatabase<CornerCrashState>().data[0].setup;
				// Removing before adding keeps a single forceInit listener across repeated inits.
				perStateSetup.onUpdated.RemoveListener(forceInit);
				perStateSetup.onUpdated.AddListener(forceInit);

				hashToId = new Dictionary<int, int>();
				foreach(KeyValuePair<int, CornerCrashState> elem in perStateSetup.data)
 				{
					if(hashToId.ContainsKey(elem.Value.hash))
					{
						Debug.LogError("already contains " + elem.Value.state);
						continue;
					}

					hashToId.Add(elem.Value.hash, elem.Key);
				}
			}

			actual = defaultSetup;

			// The same remove-then-add pattern for the level events keeps one registration per
			// handler.
			LevelOperations.Unsubscribe<PlayerStateChange>(changeState);
			LevelOperations.Unsubscribe<PlayerStartTransition>(changeState);
			Singleton<LevelOperations>.Instance.subscribe<PlayerStateChange>(changeState);
			Singleton<LevelOperations>.Instance.subscribe<PlayerStartTransition>(changeState);

			// rebuildCheckArea then refreshes the step choice every 0.1 s, starting after 0.1 s.
			InvokeRepeating("rebuildCheckArea", 0.1f,0.1f);

			inited = true;
		}
	}

	void forceInit()
	{
		// The frame is compared before it is stored, so the first call in a frame rebuilds and
		// later calls in that frame are skipped.
		if(frameInited != Time.frameCount)
		{
			init(true);
		}

		frameInited = Time.frameCount;
	}

	void OnDestroy()
	{
		// The database outlives this component, so its listener is removed with it.
		if(perStateSetup != null)
		perStateSetup.onUpdated.RemoveListener(forceInit);
	}

	void changeState(PlayerStateChange data)
	{
		// An ordinary state change keeps playerLevelOnStart.
		changeState(data.hash, false);
	}

	void changeState(PlayerStartTransition data)
	{
		// A transition start records the current floor first.
		changeState(data.hash, true);
	}

	void updatePlayerLevel()
	{
		playerLevelOnStart = mc.floor;
	}

	void changeState(int hash, bool resetLevel)
	{
		// Editor only: resolves the hash to a name for the log lines in Update; a missing name is
		// logged and the previous name stays.
		if(Application.isEditor)
		{
			try{
				debugName = Singleton<AnimatorStateSniffer>.Instance.hash2name[hash];
			}catch(Exception)
			{
				Debug.LogError("Missing state " + hash + " in sniffer. Fuck....");
			}
		}

		if(resetLevel)
		{
			updatePlayerLevel();
		}
		// Starts from entry 0, so an unknown hash leaves both actualState and actual on the
		// default.
		actualState = perStateSetup.data[0];
		var _ex = actual;
		actual = actualState.setup;
		if(hashToId.ContainsKey(hash))
		{
			actualState = perStateSetup.data[hashToId[hash]];
			// A known hash uses its own setup only when overwriteDefault is set. Otherwise, or if
			// that setup is null, the default setup is used while actualState stays the matched
			// entry.
			if(actualState.overwriteDefault)
			{
				if(actualState.setup != null)
				{
					actual = actualState.setup;
				}
				else
				{
					Debug.LogErrorFormat("setup of state {0} is null", actualState.state);
					actual = perStateSetup.data[0].setup;
				}

			}
			else
			{
				actual = perStateSetup.data[0].setup;
			}
		}

		if(actual == null)
		Debug.LogError("actual je null!!!!!!!!!!!!!! ");
		else if(!actual.Equals(_ex) || actualBone == null)
		{
			// Setup does not override Equals, so the bone is fetched again only when a different
			// Setup object was chosen or no bone is cached yet.
			actualBone = mc.animator.GetBoneTransform(PointCollisionController.IKConverter.toBodyBone(actual.part));
		}
		// Re-enables the component so Update resumes checking.
		enabled = true;
	}

	/// <summary>
	/// stepDown and stepUp expose the step indices chosen by rebuildCheckArea; -1 means there is no
	/// edge in that direction.
	/// </summary>
	public int stepDown
	{
		get{ return _stepDown; }
	}

	public int stepUp
	{
		get{ return _stepUp; }
	}

	

	void rebuildCheckArea()
	{
		// Nothing is recomputed while mc.correctAngle is false, so the previous choice stays.
		if(!mc.correctAngle)
			{
				return;

			}
		// Terrain heights at the bone's step and at its neighbours behind and ahead along
		// (int)mc.direction.
		int current = mc.terrain.predictedTerrain[boneVector.step];
		int back = mc.terrain.predictedTerrain[CollisionResolver.normalizeStep(boneVector.step - (int)mc.direction)];
		int front = mc.terrain.predictedTerrain[CollisionResolver.normalizeStep(boneVector.step + (int)mc.direction)];

		// Terrain rising from behind: if the bone's step is a peak, or the ratio of
		// getStepPosition to distanceToGround plus 0.1 is below 0.5, the current step is the step
		// up; otherwise the next one is. Example: back 1, current 2, front 3 and ratio 0.7 give
		// the next step.
		if(back < current)
		{
			if(current >= front || CollisionResolver.getStepPosition(boneVector.posAngle, mc.directionAngle) / (mc.distanceToGround + 0.1f) < 0.5f)
			{
				_stepUp = CollisionResolver.normalizeStep(boneVector.step);
			}
			else
			{
				_stepUp = CollisionResolver.normalizeStep(boneVector.step + (int)mc.direction);
			}
				
		}
		else if(current < front)
		{
			// Terrain flat or falling behind but rising ahead makes the next step the step up.
			_stepUp = CollisionResolver.normalizeStep(boneVector.step + (int)mc.direction);
		}
		else
		{
			// With no rise around the bone, there is no up check.
			_stepUp = -1;
		}
		// Mirror image for falling terrain, choosing between the previous step and the current one
		// with the same 0.5 ratio.
		if(back > current)
		{
			if(current <= front || CollisionResolver.getStepPosition(boneVector.posAngle, mc.directionAngle) / (mc.distanceToGround + 0.1f) < 0.5f)
			{
				_stepDown = CollisionResolver.normalizeStep(boneVector.step - (int)mc.direction);
			}
			else
			{
				_stepDown = CollisionResolver.normalizeStep(boneVector.step);
			}
		}
		else if(current > front)
		{
			_stepDown = CollisionResolver.normalizeStep(boneVector.step);
		}
		else
		{
			_stepDown = -1;
		}

		// z is the box width converted to an angle. x and y are the near and far edges, offset
		// from the step's angle along the direction by 0.5 plus checkAreaUp.x lengths and by that
		// plus the width. Example: x 0.1, width 0.4 and direction 1 put the edges 0.6 and 1.0
		// lengths ahead.
		stepUpAngle.z = (actual.checkAreaUp.width) * CollisionResolver.lengthToAngle;
		stepUpAngle.x = CollisionResolver.getPositionAngle(_stepUp) + (int)mc.direction  * (0.5f + actual.checkAreaUp.x) * CollisionResolver.lengthToAngle;
		stepUpAngle.y = CollisionResolver.getPositionAngle(_stepUp) + (int)mc.direction * (0.5f + actual.checkAreaUp.x + actual.checkAreaUp.width) * CollisionResolver.lengthToAngle;

		// The down box lies on the opposite side, offset by the negated terms. For a step of -1
		// these angles are still computed, but Update and OnDrawGizmos skip that side.
		stepDownAngle.z = (actual.checkAreaDown.width) * CollisionResolver.lengthToAngle;
		stepDownAngle.x = CollisionResolver.getPositionAngle(_stepDown) + (int)mc.direction * (- 0.5f - actual.checkAreaDown.x) * CollisionResolver.lengthToAngle;
		stepDownAngle.y = CollisionResolver.getPositionAngle(_stepDown) + (int)mc.direction * ( -0.5f - actual.checkAreaDown.x - actual.checkAreaDown.width) * CollisionResolver.lengthToAngle;
	}

	/// <summary>
	/// Cleared for 0.3 s after a hit, until reenable runs.
	/// </summary>
	bool check = true;
	/// <summary>
	/// x and y are a box's edge angles and z is the tolerance around each.
	/// </summary>
	Vector3 stepDownAngle;
	Vector3 stepUpAngle;
	Vector2 checkMax;
	Transform actualBone;
	/// <summary>
	/// The bone position converted to posAngle, height and step on each Update.
	/// </summary>
	RoundVector boneVector;
	float bottom;

	/// <summary>
	/// Last tested step heights, public so they show in the inspector.
	/// </summary>
	public int stepDownHeight;
	public int stepUpHeight;
	private int _stepDown;
	private int _stepUp;
	/// <summary>
	/// True on frames where the checks ran; debugStepUp holds the five up conditions from the last
	/// up test.
	/// </summary>
	public bool debugCanInvoke;
	public bool[] debugStepUp;
	public Vector3 acbpos;

	void Update()
	{
		// No checks run until changeState has fetched a bone.
		if(actualBone == null)
		return;

		acbpos = actualBone.position;
		boneVector = RoundVector.FromVector(actualBone.position);
		// Checks run only while check is set, not both directions are disabled, and layer 0's
		// normalized time is past minTime.
		if(check  && (!actualState.disableUp || !actualState.disableDown) && actualState.minTime < mc.animator.GetCurrentAnimatorStateInfo(0).normalizedTime && actualBone != null)
		{
			debugCanInvoke = true;
			//UP
			{
				if(_stepUp != -1)
				{

					stepUpHeight = mc.terrain.predictedTerrain[_stepUp];
					bottom = mc.terrain.predictedTerrain[_stepUp] + actual.checkAreaUp.y;

			// The same five conditions as the up test below, stored separately for inspection.
			debugStepUp = new bool[]{
				(actualState.onlyForLevel == null || actualState.onlyForLevel.Length == 0 || ArrayUtils.Contains(actualState.onlyForLevel, stepUpHeight - playerLevelOnStart)),
				(bottom < boneVector.height),
				(boneVector.height < bottom + actual.checkAreaUp.height),
				(Mathf.Abs(Mathf.DeltaAngle(boneVector.posAngle, stepUpAngle.x)) < stepUpAngle.z),
				(Mathf.Abs(Mathf.DeltaAngle(boneVector.posAngle, stepUpAngle.y)) < stepUpAngle.z)
				};

					// Level filter first (a null or empty onlyForLevel accepts any step), then the
					// vertical band from bottom to bottom plus checkAreaUp.height, then the angle
					// within z of both edges. Example: edges at 10° and 14° with z 4°: 12° passes
					// both, 9° fails the 14° edge by 5°.
					if( (actualState.onlyForLevel == null || actualState.onlyForLevel.Length == 0  ||  ArrayUtils.Contains(actualState.onlyForLevel, stepUpHeight - playerLevelOnStart) ) &&
						bottom < boneVector.height && boneVector.height < bottom + actual.checkAreaUp.height &&
						Mathf.Abs(Mathf.DeltaAngle(boneVector.posAngle, stepUpAngle.x)) < stepUpAngle.z &&
						Mathf.Abs(Mathf.DeltaAngle(boneVector.posAngle, stepUpAngle.y)) < stepUpAngle.z )
					{
						BelderaLogger.CLogger.LogFormat<CornerCrashChecker>("called up in state {1}, {0}", actualState.state, debugName);
						crashUp = true;
						check = false;
						// Blocks further hits for 0.3 s; the next Update takes the else branch and
						// writes 0, so the nonzero value lasts only until then.
						Invoke("reenable", 0.3f);
						
						// Left foot or left hand gives -1, and every other part gives 1.
						mc.mp.SetInteger(mc.mp.cornerCrash, (actual.part == IKGoal.LeftFoot || actual.part == IKGoal.LeftHand ? -1 : 1));
					

						// Returning skips the down test, so the up box wins when both match.
						return;
					}
				}
			}

			//DOWN
			{	
				if(_stepDown != -1)
				{

					stepDownHeight = mc.terrain.predictedTerrain[_stepDown];
					float bottomDown = mc.terrain.predictedTerrain[_stepDown] + actual.checkAreaDown.y;	
					// Same filters as the up test, applied to the down box.
					if( (actualState.onlyForLevel == null || actualState.onlyForLevel.Length == 0  ||  ArrayUtils.Contains(actualState.onlyForLevel, stepDownHeight - playerLevelOnStart) ) &&
						bottomDown < boneVector.height && boneVector.height < bottomDown + actual.checkAreaDown.height &&
						Mathf.Abs(Mathf.DeltaAngle(boneVector.posAngle, stepDownAngle.x)) < stepDownAngle.z &&
						Mathf.Abs(Mathf.DeltaAngle(boneVector.posAngle, stepDownAngle.y)) < stepDownAngle.z)
					{

						crashDown = true;
						check = false;
						Invoke("reenable", 0.3f);
						BelderaLogger.CLogger.LogFormat<CornerCrashChecker>("called down in state {1}, {0}", actualState.state, debugName);
						mc.mp.SetInteger(mc.mp.cornerFall, (actual.part == IKGoal.LeftFoot || actual.part == IKGoal.LeftHand ? -1 : 1));
						return;
					}
				}
				
			}

			// No hit this frame; the animator integers are left as they are here.
			crashUp = false;
			crashDown = false;
		}
		else
		{
			debugCanInvoke = false;
			// Clears both animator integers whenever checking is off, including the frames after a
			// hit.
			mc.mp.SetInteger(mc.mp.cornerCrash,0);
			mc.mp.SetInteger(mc.mp.cornerFall,0);
		}
	}

	void resetCount()
	{
		crashUp = false;
		crashDown = false;
	}

	/// <summary>
	/// Invoked 0.3 s after a hit; it also re-enables the component.
	/// </summary>
	void reenable()
	{
		check = true;
		enabled = true;
	}

	void OnDrawGizmos()
	{
		// Only in play mode, since the boxes depend on runtime terrain and setup.
		if(!Application.isPlaying)
			return;
		if(_stepDown != -1)
		{
		// Red while checks run and gray otherwise; each box is drawn as four edges between its two
		// edge angles and its vertical band.
		Gizmos.color = debugCanInvoke ? Color.red : Color.gray;

		Vector3 start = CollisionResolver.toWorldPos(stepDownAngle.x, mc.terrain.predictedTerrain[_stepDown] + actual.checkAreaDown.y);
		Vector3 end = CollisionResolver.toWorldPos(stepDownAngle.y,   mc.terrain.predictedTerrain[_stepDown] + actual.checkAreaDown.y);
		Vector3 startUp = start + Vector3.up * actual.checkAreaDown.height;
		Vector3 endUp = end + Vector3.up * actual.checkAreaDown.height;

		Gizmos.DrawLine(start, end);
		Gizmos.DrawLine(end, endUp);
		Gizmos.DrawLine(endUp, startUp);
		Gizmos.DrawLine(startUp, start);
		}
		if(_stepUp != -1)
		{
		Gizmos.color = debugCanInvoke ? Color.magenta : Color.gray;

		Vector3 start2 = CollisionResolver.toWorldPos(stepUpAngle.x, mc.terrain.predictedTerrain[_stepUp] + actual.checkAreaUp.y);
		Vector3 end2 = CollisionResolver.toWorldPos(stepUpAngle.y,   mc.terrain.predictedTerrain[_stepUp] + actual.checkAreaUp.y);
		Vector3 startUp2 = start2 + Vector3.up * actual.checkAreaUp.height;
		Vector3 endUp2 = end2 + Vector3.up * actual.checkAreaUp.height;

		Gizmos.DrawLine(start2, end2);
		Gizmos.DrawLine(end2, endUp2);
		Gizmos.DrawLine(endUp2, startUp2);
		Gizmos.DrawLine(startUp2, start2);
		}
	}

	[System.Serializable]
	class FootInfo
	{
		public Transform foot;
		public Vector3 lastPosition;
		public Vector3 predictionPoint;
		public Vector3 direction;

		public float magnitude;
		public float angle;
		public int step;
		public float height;
		public AvatarTarget name;
		private CornerCrashChecker context;

		public FootInfo(CornerCrashChecker context, Transform foot, AvatarTarget name)
		{
			this.foot = foot;
			this.context = context;
			this.name = name;
		}

		public void Update()
		{
			magnitude = direction.magnitude;

			angle = CollisionResolver.getPositionAngle(predictionPoint);
			step = CollisionResolver.getStep(angle);
			height = context.col.getVDistanceFromTerrain(predictionPoint.y, step);

			lastPosition = foot.position;
		}
	}





	[System.Serializable]
	public class CornerCrashState : Storable
	{
		[RestrictAttribute("states", RestrictDisplay.Toolbox)][Inspect("isDefaultNon")]public string state = string.Empty;
		int _hash = 0;
		[Inspect("isDefaultNon")]public bool disableUp = false;
		[Inspect("isDefaultNon")]public bool disableDown = false;

		[Inspect("isDefaultNon")]
		public bool overwriteDefault;
		/// <summary>
		/// Relative step heights (step height minus playerLevelOnStart) for which hits count.
		/// </summary>
		public int[] onlyForLevel;
		[Inspect("inspectCheck")]
		[AdvancedInspector.DisplayAsParent(false)]
		public Setup setup;

		[Descriptor("Min time to crash", "")]
		public float minTime = 0.3f;

		public CornerCrashState(Setup setup)
		{
			this.disableUp = false;
			this.state = string.Empty;
			this._hash = 0;
			this.disableDown = false;
			this.overwriteDefault = false;

			this.setup = setup;
		}

		public CornerCrashState() : this(new Setup())
		{
			// Only the default entry gets the name default and overwriteDefault set here.
			if(id == 0)
			{
				state = "default";
				overwriteDefault = true;
				disableDown = false;
				disableUp = false;
				_hash = 0;

				
			}	
		}

		/// <summary>
		/// inspectCheck and isDefaultNon are named by the Inspect attributes above to decide when a
		/// field is shown.
		/// </summary>
		bool inspectCheck()
		{
			return overwriteDefault;
		}

		bool isDefault()
		{
			return id == 0;
		}
		bool isDefaultNon()
		{
			return id != 0;
		}

		public int hash
		{
			get
			{
				// Computed once from the state name and cached, so a state name changed after the
				// first read keeps its old hash.
				if(_hash == 0 && id != 0)
				{
					_hash = Animator.StringToHash(state);
				}
				return _hash;
			}
			
		}

		public override string ToString()
		{
			if(id == 0)
			{
				return "Default";
			}
			// Shows ✗ or ✓ for disableUp and disableDown, then the state name.
			return string.Empty + (disableUp ? "✗":"✓") + " ┏━┓ " + (disableDown ? "✗":"✓") + " | " + state;
		}

		/// <summary>
		/// Choices for the state field: default followed by every name the sniffer lists.
		/// </summary>
		System.Collections.IList states()
 		{
			List<string> ret = new List<string>();
			ret.Add("default");
			ret.AddRange(Singleton<AnimatorStateSniffer>.Instance.stateNames);
 			return ret;
 		} 
	}

	[Serializable]
	public class Setup
	{
		public Rect checkAreaUp;
     	public Rect checkAreaDown;
     	public IKGoal part;	
		public override string ToString()
		{
			return part.ToString();
		}
	}

 	public enum leg
 	{
 		left,
 		right
 	}

}
