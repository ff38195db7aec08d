/*
 * Runs a timed speed boost on a car: Activate starts a boostDuration countdown, shows the effect,
 * scales grip on gripWheels and plays a clip. While the timer runs, FixedUpdate pushes the nearest
 * ancestor rigidbody forward and down. Update counts the timer down and drives motion blur and
 * field of view, but only when the camera follows the owner. After the boost ends, grip returns to
 * 1 and the view eases back to its saved width.
 */
using UnityEngine;

class SyberioBoost : MonoBehaviour
{
	public SyberioWheel[] gripWheels;
	public float wheelGripScale = 1.0f;

	public float boostDuration = 3.0f;
	private float boostTimer = 0.0f;
	public float boostForwardPower = 20000f;
	public float boostDownforcePower = -10000f;

	public Vector3 boostPowerOffset = Vector3.zero;
	public Vector3 boostDownforceOffset = Vector3.zero;

	private MotionBlur camBlur;

	private GameObject owner;
	private GameObject CameraObject;
	
	public AudioClip boostClip;
	public float boostVolume = 1f;
	private SyberioAudioSource audioSource;

	private float FOVsave = 60.0f;
	private float FOVmax = 72.0f;
	private float FOVTimer;
	private float FOVRestoreTime = 2.0f;

	private Rigidbody body;
	private SyberioCar thisCar;

	public bool IsActive
	{
		get { return ( boostTimer > 0.0f ) ? true : false; }
	}

	public GameObject Owner
	{
		get { return owner; }
		set { owner = value; }
	}

	void Awake()
	{
	}

	void Start()
	{
		if( gameObject ) { gameObject.SetVisible( false ); }

		Transform myTransform = this.transform;
		// Climbs to the first transform that has a rigidbody; if none exists, body stays null and
		// no force is ever applied.
		while(
				( myTransform != null )
			&&	( myTransform.rigidbody == null )
			)
		{
			myTransform = myTransform.parent;
		}
		if( myTransform != null )
		{
			this.body = myTransform.rigidbody;
		}

		thisCar = SyberioUtils.GetComponentFromAncestor<SyberioCar>(transform);

		if (SyberioGameSession.Instance.EnablePostFX)
		{
			CameraObject = Camera.main.gameObject;
			camBlur = Camera.main.GetComponent<MotionBlur>();

			if (camBlur == null)
			{
				camBlur = CameraObject.AddComponent<MotionBlur>();
				camBlur.shader = Shader.Find("Hidden/MotionBlur");
				camBlur.blurAmount = 0.0f;
			}
		}

		audioSource = gameObject.AddComponent<SyberioAudioSource>();
		if( audioSource )
		{
			audioSource.AudioSource = gameObject.AddComponent<AudioSource>();
			audioSource.AudioSource.playOnAwake = false;
			audioSource.Volume = boostVolume;
		}

		// Read once in Start, this is the width the boost widens from and returns to.
		FOVsave = Camera.main.fieldOfView;
	}

	void Update()
	{
		if (SyberioGameSession.Instance.IsPaused)
			return;

		if( boostTimer > 0.0f )
		{
			// Only a drop below zero hides the effect, clamps the timer to 0 and resets grip to 1.
			if( ( boostTimer -= Time.deltaTime ) < 0.0f )
			{
				if( gameObject ) { gameObject.SetVisible( false ); }

				boostTimer = 0.0f;

				//reset wheel grip
				foreach( SyberioWheel wheel in this.gripWheels )
				{
					wheel.GripScale = 1.0f;
				}
			}
			if (camBlur && SyberioGameSession.Instance.EnablePostFX && Camera.main.GetComponent<SyberioCarCamera>().TargetCar && (Camera.main.GetComponent<SyberioCarCamera>().TargetCar).transform == owner.transform)
			{
				//add camera blur
				camBlur.blurAmount = Mathf.Min((boostTimer / boostDuration) * 1.4f, 0.7f);
				camBlur.enabled = true;
			}
			else if (camBlur)
			{
				camBlur.blurAmount = 0.0f;
				camBlur.enabled = false;
			}
		}

		SyberioCar playerCar = Camera.main.GetComponent<SyberioCarCamera>().TargetCar;
		if( null != playerCar && playerCar.transform == owner.transform  )
		{
			if( IsActive )
			{	
				// The target view follows a raised cosine: with 60 and 72 it is 60 at the start
				// and 72 halfway through. Max keeps the widest value reached, so the view holds 72
				// until the boost ends.
				Camera.main.fieldOfView = Mathf.Max (Camera.main.fieldOfView,
				                                   (FOVsave + ( (-Mathf.Cos(2.0f * Mathf.PI * (boostDuration - boostTimer) / boostDuration) * 0.5f) + 0.5f ) * (FOVmax - FOVsave) ) );
			}
			else
			{
				//restore FOV
				if (FOVTimer >= 0)
					FOVTimer -= Time.deltaTime;

				// FOVTimer runs from FOVRestoreTime down to 0, which moves the target from FOVmax
				// to FOVsave over 2 seconds; Min lets the view only narrow.
				Camera.main.fieldOfView = Mathf.Min (Camera.main.fieldOfView,
				                                   (FOVsave + ( Mathf.Cos(Mathf.PI * ( (FOVRestoreTime - FOVTimer) / FOVRestoreTime) ) * 0.5f + 0.5f ) * (FOVmax - FOVsave) ) );
			}
		}
	}
	
	void FixedUpdate()
	{
		if( IsActive && body != null )
		{
			Transform myTransform = this.transform.parent.transform;

			//push the car forward only when it is grounded enough
			if( thisCar.AirborneStatus >= SyberioCar.AirborneLevel.OffroadFlat )
			{
				Vector3 boostPowerWorldPoint = myTransform.TransformPoint( boostPowerOffset );
				body.AddForceAtPosition( boostForwardPower * myTransform.forward, boostPowerWorldPoint, ForceMode.Force );
			}

			if( boostDownforcePower != 0 )
			{
				Vector3 boostDownforceWorldPoint = myTransform.TransformPoint( boostDownforceOffset );
				// add downforce to push the car down so the wheels can grab onto the ground better
				body.AddForceAtPosition( boostDownforcePower * Vector3.up, boostDownforceWorldPoint, ForceMode.Force );
			}
		}
	}

	public void Activate()
	{
		boostTimer = boostDuration;
		FOVTimer = FOVRestoreTime;

		if( gameObject ) { gameObject.SetVisible( true ); }

		foreach( SyberioWheel wheel in this.gripWheels )
		{
			wheel.GripScale = wheelGripScale;
		}

		if( audioSource != null && boostClip != null )
		{
			this.audio.PlayOneShot( boostClip );
		}
	}
}
