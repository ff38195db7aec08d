/*
 * Wraps a Unity WheelCollider for one car wheel. Awake finds or creates the collider and copies
 * the Settings values into its suspension and friction curves. Steer and ApplyMotorTorque act only
 * on wheels flagged for steering or driving, while ApplyBrakeTorque acts on every wheel.
 * FixedUpdate lowers friction as fwdSquaredVelocity grows and scales sideways stiffness by
 * tractionGripScale, both public fields other code can set. Update places the brake graphic and
 * spins the wheel graphic from the contact-point velocity.
 */
using UnityEngine;
public class SyberioSimpleWheel : MonoBehaviour {
	[System.Serializable]
	public class Settings {
		public float maxSteeringAngle = 28;
		public float idleBrakeForce = 75;
		public float radius = 0.38f;
		public float suspensionRange = 0.25f;
		public float suspensionDamper = 4000;
		public float suspensionSpring = 8000;
		public float sideFrictionExtremSlip = 1;
		public float sideFrictionExtremumValue = 300;
		public float sideFrictionAsymptoteSlip = 2f;
		public float sideFrictionAsymptoteValue = 150;
		public float sideFrictionStiffness = 1;
		public float fwdFrictionExtremSlip = 1;
		public float fwdFrictionExtremumValue = 300;
		public float fwdFrictionAsymptoteSlip = 2f;
		public float fwdFrictionAsymptoteValue = 150;
		public float fwdFrictionStiffness = 1;
	}
	public WheelCollider wheelCollider;
	public Transform brakeGraphic;
	public Transform wheelGraphic;
	public bool driveWheel;
	public bool steerWheel;
	public Settings _settings;
	public float steering {get; private set;}
	Rigidbody vehicleRigidbody;
	float steeringDeg;
	
	/// <summary>
	/// Multiplier on sideways stiffness, applied again each FixedUpdate, so 1 keeps the configured
	/// grip.
	/// </summary>
	public float tractionGripScale = 1f;
	/// <summary>
	/// A negative value turns off the speed-based friction reduction in FixedUpdate.
	/// </summary>
	public float fwdSquaredVelocity = -1f;
	Vector3 wheelVelo = Vector3.zero;
	Vector3 groundSpeed = Vector3.zero;
	public void Awake(){ 
		// First looks for a child WheelCollider, then builds one on a new child object aligned
		// with this transform.
		if(null == wheelCollider){ // try found
			wheelCollider = GetComponentInChildren<WheelCollider>();
			if(null == wheelCollider){ // autogenererate
				var colliderGo = new GameObject(transform.name+"Collider");	
				colliderGo.transform.position = transform.position;
				colliderGo.transform.parent = transform;
				colliderGo.transform.rotation = transform.rotation;
				wheelCollider = colliderGo.AddComponent<WheelCollider>(); 
			}
		}
		// Used by Update to read the velocity at the ground contact point.
		vehicleRigidbody = transform.root.gameObject.GetComponentInChildren<Rigidbody>();
		ApplySettings(_settings);
	}
	public void ApplySettings(Settings settings){
		_settings = settings;
		if( null != wheelCollider ) { 
			wheelCollider.suspensionDistance = settings.suspensionRange;
			wheelCollider.radius = settings.radius;
			// suspensionSpring is a struct, so it is copied, edited and written back for the
			// change to take effect.
			var spring = wheelCollider.suspensionSpring;
			spring.spring = settings.suspensionSpring;
			spring.damper = settings.suspensionDamper;
			wheelCollider.suspensionSpring = spring;
			var friction = new WheelFrictionCurve();
			friction.extremumSlip = settings.sideFrictionExtremSlip;
			friction.extremumValue = settings.sideFrictionExtremumValue;
			friction.asymptoteSlip = settings.sideFrictionAsymptoteSlip;
			friction.asymptoteValue = settings.sideFrictionAsymptoteValue;
			friction.stiffness = settings.sideFrictionStiffness;
			// The curve struct is copied on assignment, so reusing it for forward friction leaves
			// the sideways curve untouched.
			wheelCollider.sidewaysFriction = friction;
			friction.extremumSlip = settings.fwdFrictionExtremSlip;
			friction.extremumValue = settings.fwdFrictionExtremumValue;
			friction.asymptoteSlip = settings.fwdFrictionAsymptoteSlip;
			friction.asymptoteValue = settings.fwdFrictionAsymptoteValue;
			friction.stiffness = settings.fwdFrictionStiffness;
			wheelCollider.forwardFriction = friction;
		}
	}
	public void SetEnabled(bool enabled) { 
		this.enabled = enabled;
		if(null != wheelCollider){
			wheelCollider.gameObject.active = enabled;
		}
	}
	public void Steer(float steer){
		if(steerWheel){ 
			steering = steer;
			// With the default 28 degrees, steer 0.5 gives 14 degrees.
			steeringDeg = _settings.maxSteeringAngle * steer;
			wheelCollider.steerAngle = steeringDeg;
		}
	}
	public void ApplyMotorTorque(float motorTorque) {
		if(driveWheel){
			wheelCollider.motorTorque = motorTorque; 
		}
	}
	public void ApplyBrakeTorque(float brakeTorque) {
		// With no motor torque the wheel holds at least idleBrakeForce, e.g. 0 becomes 75;
		// non-drive wheels, whose motorTorque this class never sets, always get this minimum.
		if(Mathf.Abs(wheelCollider.motorTorque)<float.Epsilon){
			brakeTorque = Mathf.Max(brakeTorque,_settings.idleBrakeForce);
		}
		wheelCollider.brakeTorque = brakeTorque;
	}
	
	public void FixedUpdate(){
		var sideFriction = wheelCollider.sidewaysFriction;
		var fwdFriction = wheelCollider.forwardFriction;
		
		if(fwdSquaredVelocity >= 0) {// select by car global speed
			// Example: extremum 300 and fwdSquaredVelocity 100 give 200, while the asymptote 150
			// drops by half that, to 100; at 300 or more both reach 0.
			sideFriction.extremumValue = Mathf.Clamp(_settings.sideFrictionExtremumValue-fwdSquaredVelocity, 0, _settings.sideFrictionExtremumValue);
			sideFriction.asymptoteValue = Mathf.Clamp(_settings.sideFrictionAsymptoteValue-fwdSquaredVelocity/2, 0, _settings.sideFrictionAsymptoteValue);
			
			fwdFriction.extremumValue = Mathf.Clamp(_settings.fwdFrictionExtremumValue-fwdSquaredVelocity, 0, _settings.fwdFrictionExtremumValue);
			fwdFriction.asymptoteValue = Mathf.Clamp(_settings.fwdFrictionAsymptoteValue-fwdSquaredVelocity/2, 0, _settings.fwdFrictionAsymptoteValue);
		}
		// grip 
		sideFriction.stiffness = _settings.sideFrictionStiffness * tractionGripScale;
		// Both curves are local copies and must be assigned back to reach the collider.
		wheelCollider.sidewaysFriction = sideFriction;
		wheelCollider.forwardFriction = fwdFriction;
	}
	
	
	public void Update(){ 
		if(null != wheelCollider){ 
			WheelHit hit;
			var isGround = wheelCollider.GetGroundHit(out hit);
			if(isGround){ 
				brakeGraphic.localPosition = transform.up * (_settings.radius + transform.InverseTransformPoint(hit.point).y);
				wheelVelo = vehicleRigidbody.GetPointVelocity(hit.point);
				// Expressed in the brake graphic's frame so z is the rolling speed used for spin.
				groundSpeed = brakeGraphic.InverseTransformDirection(wheelVelo);
			}else{  // airbone wheel
				brakeGraphic.position = transform.position + (-transform.up*(_settings.suspensionRange));
				// Airborne wheels keep spinning but lose a tenth of the last velocity each frame.
				wheelVelo *= 0.9f;
				groundSpeed = brakeGraphic.InverseTransformDirection(wheelVelo);
			}
			// steering wheel animation
			if(steerWheel){ 
				// The parent's yaw shows the steering angle without disturbing the wheel's own
				// roll.
				var brakeGraphicParrentEuler = brakeGraphic.parent.localEulerAngles;
				brakeGraphicParrentEuler.y = steeringDeg;
				brakeGraphic.parent.localEulerAngles = brakeGraphicParrentEuler;
				// Rolling speed over radius gives radians per second; e.g. 3.8 / 0.38 = 10 rad/s,
				// about 573 degrees per second.
				wheelGraphic.Rotate(Vector3.right*(groundSpeed.z/_settings.radius)*Time.deltaTime*Mathf.Rad2Deg);
			}else if(driveWheel){
				wheelGraphic.Rotate(Vector3.right*(groundSpeed.z/_settings.radius)*Time.deltaTime*Mathf.Rad2Deg);
			}
		}	
	}
}
