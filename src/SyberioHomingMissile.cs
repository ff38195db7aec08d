/*
 * Flies a homing missile as a steering Vehicle. It launches at StartSpeed, and each physics step
 * combines steering forces into one direction, limits the turn to TurningAngleLimitDeg and pushes
 * with Thrust. SetTargetAndPath chooses between target steering, path following and plain forward
 * flight, and tells targets when they are targeted or released. A collision after the grace time,
 * or outliving LifeLimit, calls Explode. Explode pushes nearby rigidbodies away, starts a hit
 * timer on struck cars, shakes a nearby camera and destroys the missile.
 */
using System;
using UnityEngine;

[RequireComponent( typeof( SyberioSteerForTarget ) )]
[RequireComponent( typeof( SyberioSteerForward ) )]
public class SyberioHomingMissile : Vehicle
{
	private const string explosionPrefabPath = "Prefabs/Powerups/MissileExplosion";
	/// <summary>
	/// Shared by all missiles and loaded only by the first missile's Awake; that one explosion is
	/// created and destroyed at once.
	/// </summary>
	private static UnityEngine.Object explosionPrefab = null;

	private Vector3 idealDirection;

	/// <summary>
	/// All bits are set, so by default a collision on any layer can set off the missile.
	/// </summary>
	public LayerMask LayersToCollide = (LayerMask)~0;

	public GameObject Owner;

	SyberioSteerToFollowPath pathSteering;
	SyberioSteerForTarget targetSteering;
	ISyberioHomingMissileTarget target;

    public float StartSpeed = 2.777778f; // m/sec
	public float Thrust = 100;
	public float ExplosionForcePower = 10;
	public float ExplosionForceRadius = 5;
	public float TargetAngleLimit = 60;
	public float TurningAngleLimitDeg = 25;
	public float LifeLimit = Mathf.Infinity;

	private float createdTime;

	public AudioClip boomClip;
	public float boomVolume = 1;
	private SyberioAudioSource audioSource;

	public float MaxCamShakeDistance = 30;

	/// <summary>
	/// This is compared against a squared distance: with 2, target-only steering stops within about
	/// 1.41 units of the target.
	/// </summary>
	public float PreferTargetingDistanceSqr = 2;

    public float IgnoreCollisionsTime = 0.25f;

	void Awake()
	{
		if( null == explosionPrefab )
		{
			explosionPrefab = Resources.Load( explosionPrefabPath, typeof( GameObject ) );
			GameObject.Destroy( GameObject.Instantiate( explosionPrefab, this.transform.position, this.transform.rotation ) );
		}
	}

    void Start()
    {
        //set heading
        this.rigidbody.velocity = StartSpeed * this.gameObject.transform.forward;

		audioSource = gameObject.AddComponent<SyberioAudioSource>();
		if( audioSource )
		{
			audioSource.AudioSource = gameObject.AddComponent<AudioSource>();
			audioSource.AudioSource.playOnAwake = false;
			audioSource.AudioSource.loop = true;
			audioSource.AudioSource.minDistance = 2;
			audioSource.AudioSource.maxDistance = 500;
			audioSource.AudioSource.rolloffMode = AudioRolloffMode.Logarithmic;
			audioSource.Volume = boomVolume;
			audioSource.AudioSource.PlayOneShot(boomClip);
		}

		createdTime = Time.time;
    }
	
	void Update()
	{
		// LifeLimit defaults to infinity, so the missile only times out when a finite value is
		// set.
		if( Time.time - createdTime > LifeLimit )
		{
			Explode();
		}
	}

	void FixedUpdate()
    {
        this.Speed = rigidbody.velocity.magnitude;
        this.idealDirection = Vector3.zero;

		// reset targeting if they get past the angle limit 
		if( target != null )
		{
			Vector3 targeting = target.transform.position - transform.position;
			float angle = Mathf.Abs( Vector3.Angle( targeting, transform.forward ) );
			// Once the target is more than TargetAngleLimit degrees (60 by default) off the nose,
			// target and path are cleared. That releases the target and turns on forward steering.
			if( TargetAngleLimit < angle )
			{
				SetTargetAndPath( null, null );
			}
		}
		// Beyond PreferTargetingDistanceSqr only the target steering force counts; when close to
		// the target or without one, all enabled steerings are summed with the target offset
		// raised by Vector3.up.
		if( null != targetSteering && target != null && PreferTargetingDistanceSqr < Vector3.SqrMagnitude( transform.position - target.transform.position ) )
		{
			// not close yet, use target steering
			targetSteering.offset = Vector3.zero;
			idealDirection = targetSteering.WeighedForce;
		}
		else
		{
			// This branch dereferences targetSteering without a null check, so an
			// SyberioSteerForTarget component must be present.
			targetSteering.offset = Vector3.up;
			if( Steerings != null )
			{
				foreach( Steering steering in Steerings )
				{
					if( steering.enabled )
					{
						this.idealDirection += steering.WeighedForce;
					}
				}
			}
		}

        //check that there is some direction:
        if( idealDirection.Equals( Vector3.zero ) )
        {
            idealDirection = transform.forward;
        }
        else
        {
			float steerAngle = Vector3.Angle( idealDirection, this.transform.forward );
			// A turn sharper than the limit is replaced by forward rotated TurningAngleLimitDeg
			// about the axis perpendicular to both; Vector3.Angle is never negative, so Mathf.Sign
			// gives 1 here.
			if( TurningAngleLimitDeg < Mathf.Abs( steerAngle ) )
			{
				Quaternion steerRot = Quaternion.AngleAxis( Mathf.Sign( steerAngle ) * TurningAngleLimitDeg, Vector3.Cross( this.transform.forward, idealDirection ) );
	            idealDirection = steerRot * this.transform.forward;
			}
			else
			{
				idealDirection.Normalize();
			}
        }

        // idealDirection is unit length in every branch above, so the applied force always has
        // magnitude Thrust.
        rigidbody.AddForce( idealDirection * Thrust );

        // set rotation to the velocity
        this.transform.LookAt( this.transform.position + rigidbody.velocity );
    }

    void OnCollisionEnter( Collision collision )
    {
        // check that I've been alive long enough so I don't explode on take off
        if( Time.time - createdTime > IgnoreCollisionsTime )
        {
            // ignore the car that launched the missile
            Transform missileOwnerRoot = ( Owner ) ? Owner.transform.root : null;

            // Comparing root transforms ignores hits on any collider under the launching car.
            if( collision.collider.transform.root != missileOwnerRoot )
            {
                if( ( LayersToCollide & ( 1 << collision.collider.gameObject.layer ) ) != 0 )
                {
                    Explode();
                }
            }
        }
    }

	public void Explode()
	{
		//inform target that we are no longer targeting it
		if( target != null ) { target.OnTargetedEnd(); }

		// instatiate explosion
		if( explosionPrefab )
		{
			GameObject.Instantiate( explosionPrefab, this.transform.position, this.transform.rotation );
		}
		
		// find nearby cars and give them a force and potentially the shield effect
		Transform missileOwnerRoot = ( Owner ) ? Owner.transform.root : null;
		Collider[] nearbyObjects = Physics.OverlapSphere( this.transform.position, ExplosionForceRadius );
		for( int c = nearbyObjects.Length - 1; c >= 0; --c )
		{
			Collider collider = nearbyObjects[c];
			Transform otherRoot = collider.transform.root;
			// Skips colliders without a rigidbody and anything under the missile's own root or the
			// owner's root.
			if( collider.rigidbody && otherRoot != this.transform.root && otherRoot != missileOwnerRoot )
			{
				// shield powerups
				GRacerCar otherCar = otherRoot.gameObject.GetComponentInChildren<GRacerCar>();
				// A car is skipped only when it is shielded and its hit timer is still running; an
				// unshielded car is pushed even during its timer.
				if( null == otherCar || !otherCar.IsShielded || otherCar.powerupForceLastHitTimer <= 0.0f )
				{
					// add explosion force
					float speed = collider.rigidbody.velocity.magnitude * 3.6f;
					float explosionPower = 0.0f;
					if (speed < 50)
						explosionPower = SyberioUtils.LerpMinMax(speed, 0.0f, 50.0f, ExplosionForcePower * 2.0f, ExplosionForcePower * 1.8f);
					else
						explosionPower = SyberioUtils.LerpMinMax(speed, 50.0f, 200.0f, ExplosionForcePower * 1.8f, ExplosionForcePower * 1.3f);

					Vector3 explosionPos;

					GRacerCar player = SyberioRace.Instance.PlayerCar as GRacerCar;
					if( player != null && player.collider == collider )
					{
						explosionPos = this.transform.position;
						if( Owner != player )
						{
							iPhoneUtils.Vibrate();
						}
					}
					else
					{
						// simulate the explosion coming from the ground to make the car lift into the air
						explosionPos = this.transform.position;
						// Puts the blast origin halfway between missile and car, 2 units below the
						// car's centre; a missile at x=0 and a car at x=4 give x=2.
						Vector3 groundDir = collider.rigidbody.position - explosionPos;
						groundDir *= 0.5f;
						explosionPos += groundDir;
						explosionPos.y = collider.rigidbody.position.y - 2.0f;
					}
					collider.rigidbody.AddExplosionForce( explosionPower, explosionPos, ExplosionForceRadius );

					// give target shield for 1.5 seconds
					if( otherCar != null )
					{
						// Restarts the hit timer, so a shielded car hit again within 1.5 seconds
						// gets no force.
						otherCar.powerupForceLastHitTimer = 1.5f;
					}
				}
			}
		}
		
		// camera shake
		float distBetwCamAndMissile = ( Camera.main.transform.position - gameObject.transform.position ).magnitude;
		if( distBetwCamAndMissile < MaxCamShakeDistance )
		{
			//shake cam
			SyberioCarCameraShake cameraShake = Camera.main.transform.root.GetComponentInChildren<SyberioCarCameraShake>();
			if( null != cameraShake )
			{
				// Shake strength falls linearly with distance: at 10 units with the default limit
				// of 30 it is 4.
				cameraShake.ShakeCamera( ( MaxCamShakeDistance - distBetwCamAndMissile ) / 5f, 0.3f, 7 );
			}
		}

		GameObject.DestroyObject( this.gameObject );
	}

	public void SetTargetAndPath( ISyberioHomingMissileTarget target, SyberioPath path )
	{
		// Forward steering is enabled only when neither target nor path steering was turned on, so
		// a missile with no target and no path flies straight.
		bool anySteeringLogics = false;
		if( this.target != null )
			this.target.OnTargetedEnd();
		this.target = target;
		this.targetSteering = GetComponent<SyberioSteerForTarget>();
		if( this.targetSteering )
		{
			if( target == null )
			{
				targetSteering.enabled = false;
			}
			else
			{
				target.OnTargeted();
				this.targetSteering.Target = target.transform;
				targetSteering.enabled = true;
				anySteeringLogics = true;
			}
		}
		this.pathSteering = GetComponent<SyberioSteerToFollowPath>();
		if( this.pathSteering )
		{
			if( null == path )
			{
				pathSteering.enabled = false;
			}
			else
			{
				this.pathSteering.SyberioPath = path;
				pathSteering.enabled = true;
				anySteeringLogics = true;
			}
		}
		SyberioSteerForward forwardSteering = GetComponent<SyberioSteerForward>();
		forwardSteering.enabled = !anySteeringLogics;
	}

}
