using UnityEngine;
// Counter sliping by scaling traction grip when car going at speed and turning in direction from direction of movement
// Works by scaling traction grip of wheel colliders (both grip for wheel sliding sideways and better turning performance)
public class SyberioTractionHelper : MonoBehaviour {
	public SyberioWheel[] front;
	
	public float compensationFactor = 0.1f;
	
	private SyberioSimpleWheel[] simpleWheels;
	private bool useSimpleWheels;
	float oldGrip, angle, angularVelo;
	SyberioCar thisCar;
	
	void Start() {
		thisCar = GetComponent<SyberioCar>();
		var carController = transform.root.gameObject.GetComponentInChildren<SyberioCarController>();
		if(null != carController){
			useSimpleWheels = carController.UseSimpleWheels;
		}
		int n = front.Length;
		// simpleWheels matches front index by index. A null front entry leaves a null slot.
		simpleWheels = new SyberioSimpleWheel[n];
		for (int i = 0; i < n; i++) {
			var wheel = front[i];   
			if(null != wheel){
				simpleWheels[i] = wheel.gameObject.GetComponent<SyberioSimpleWheel>();
			}
		}
	}
	
	
	void Update() {
		if ( !SyberioLazySingletonComponent<SyberioGameSession>.Instance.IsPaused )
		{
			float breaksFactor = 1;
			// on brakes not accelerate, let affect sliding by brakes
			if(thisCar.Controls.HandbrakeValue==1f){ return ; } // no correction if we power sliding
			else if(thisCar.Controls.HandbrakeValue>0){ 
				breaksFactor = 1f-thisCar.Controls.HandbrakeValue; // more sliding on brakes
			}
			// Get angle (slide) between car direction and velocity direction - calculate only once
			Vector3 carDirection = transform.forward;
			Vector3 velocityDirection = rigidbody.velocity;
			velocityDirection -= transform.up * Vector3.Dot(velocityDirection, transform.up); // only horizontal component
			velocityDirection.Normalize();
			// The signed slide angle between heading and horizontal velocity. At zero velocity
			// Normalize gives zero, so the angle is 0 and grip returns to 1.
			angle = -Mathf.Asin( Vector3.Dot(Vector3.Cross(carDirection, velocityDirection), transform.up));
			angularVelo = rigidbody.angularVelocity.y;

			if(useSimpleWheels){
				foreach(var wheel in simpleWheels){
					if(null == wheel){ continue; }
					// Grip drops only when steering and slide have opposite signs, e.g. 0.1 * 3
					// rad/s yaw = 0.3, so the scale is 0.7. Clamp01 keeps the scale within 0..1.
					if(angle * wheel.steering < 0) { 
						float curFactor = compensationFactor*breaksFactor;
						float gripLoss = Mathf.Clamp01(curFactor*Mathf.Abs(angularVelo));
						wheel.tractionGripScale = 1f-gripLoss;
					} else { // correction of spinning out
						wheel.tractionGripScale = 1;
					}
				}
			}else{
				foreach(var wheel in front){
					if(null == wheel){ continue; }
					if(angle * wheel.steering < 0) { 
						// only if going at steer angle
						float curFactor = compensationFactor*breaksFactor;
						float gripLoss = Mathf.Clamp01(curFactor*Mathf.Abs(angularVelo));
						wheel.tractionGripScale = 1f-gripLoss;
					} else { // correction of spinning out
						wheel.tractionGripScale = 1 ;
					}
				}
			}
		}
	}
}
