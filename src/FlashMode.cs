/*
 * Turns a timed speed boost on and off. Enable shows trails and objects, raises the mixer
 * parameter, switches MotionControl to its boost speed and opens the shield. A ValAnimator then
 * eases the animator speed and the mixer value back over bonusDuration. The boost ends through
 * Disable, which restores the saved values, once a hit leaves the shield inactive.
 */
using AdvancedInspector;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using ValueAnimator;

[RequireComponent(typeof(ShieldField))]
[RequireComponent(typeof(MotionControl))]
public class FlashMode : MonoBehaviour
{
	[Expandable]
	public TrailRenderer[] trails;
	public GameObject[] objects;
	[System.NonSerialized]
	public bool isActive;
	ShieldField field;
	MotionControl mc;
	float initSpeed;
	public float startSpeed = 1.6f;
	public float endSpeed = 1.3f;
	public float bonusDuration = 5f;
	public int shieldStrength = 1;
	public UnityEvent onEnable = new UnityEvent();
	public UnityEvent onDisable = new UnityEvent();
	public AudioMixer mixer;
	public string mixerParameterName;
	float originalParameterValue;
	ValueAnimator.ValAnimator animator;
	public float parameterValueOnEnable = 1.1f;
	float defaultSpeed;
	/// <summary>
	/// Both speeds are read in Awake, so Enable can apply the boost speed and Disable can restore
	/// maxSpeed.
	/// </summary>
	float defailtBoostSpeed;

	public void Awake()
	{
		mc = GetComponent<MotionControl>();
		field = GetComponent<ShieldField>();
		defaultSpeed = mc.maxSpeed;
		defailtBoostSpeed = mc.maxBoostSpeed;
	}

    [Inspect]
    public void FindAllTrails()
    {
    	trails = GetComponentsInChildren<TrailRenderer>(true);
	}

	[Inspect]
	public void Enable()
	{
		if(isActive)
			return;
		
		for(int i = 0; i < trails.Length; i++)
		{
			trails[i].enabled = true;
		}

		for(int i = 0; i < objects.Length; i++)
		{
			objects[i].SetActive(true);
		}
		

		isActive = true;

		if(mixer != null)
		{
			// Saves the current value so that Disable can restore it.
			mixer.GetFloat(mixerParameterName, out originalParameterValue);
			mixer.SetFloat(mixerParameterName, parameterValueOnEnable);
		}		

		if(animator == null)
			animator = ValAnimator.GetDefault();

		mc.maxSpeed = defailtBoostSpeed;
		animator.addAnimation(transform, (data) =>{
			// The callbacks check isActive, so an animation still running after Disable changes
			// nothing. Example: progress 0.5 gives an animator speed of 1.45 with the default
			// values.
			if(isActive)
			{
				mc.animatorSpeed = Mathf.Lerp(startSpeed, endSpeed, data.progress);
				if(mixer != null)
					mixer.SetFloat(mixerParameterName,Mathf.Lerp(parameterValueOnEnable, originalParameterValue, data.progress));
			}
		}, bonusDuration, () => {
			if(isActive)
			{
				// Completion hits the shield rather than calling Disable, and Hitted ends the
				// boost once the shield is no longer active.
				field.Hit();
			}
		} );

		if(mc != null)
		{
			initSpeed = mc.animatorSpeed;
			mc.animatorSpeed = startSpeed;
			field.Enable(false, shieldStrength);
			// Disable removes this handler, so repeated enable-disable cycles leave one
			// subscription.
			field.onHitted += Hitted;
		}	
		
		onEnable.Invoke();
	}

	void Hitted()
	{
		if(!field.isShieldActive)
		{
			Disable();
		}
	}

	[Inspect]
	public void Disable()
	{

		
		for(int i = 0; i < trails.Length; i++)
		{
			trails[i].enabled = false;
		}
		
		for(int i = 0; i < objects.Length; i++)
		{
			objects[i].SetActive(false);
		}

		
		isActive = false;

		if(mixer != null)
		{
			mixer.SetFloat(mixerParameterName, originalParameterValue);
		}

		if(mc != null )
		{
			mc.animatorSpeed = initSpeed;
			field.onHitted -= Hitted;
		}
		
		onDisable.Invoke();
		mc.maxSpeed = defaultSpeed;
	}  
}
