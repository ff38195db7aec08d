using UnityEngine;
// used to transfort motion of rigidbody at speed into down force downwards ( to make slide on downside ( going over loops ) )
public class SyberioWing : MonoBehaviour
{
	private Rigidbody body;
	private SyberioCar thisCar;
	public float liftCoefficient;

	void Start()
	{
		var root = transform;
		// The force goes to the nearest ancestor that has a rigidbody, or to this object's own
		// rigidbody.
		while(root != null && root.rigidbody == null) {
			root = root.parent;
		}
		if(root!=null){
			body = root.rigidbody;
		}
		thisCar = SyberioUtils.GetComponentFromAncestor<SyberioCar>(transform);
	}
	void Update()
	{
		if ( SyberioLazySingletonComponent<SyberioGameSession>.Instance.IsPaused )
			return;
		
		if (body != null && thisCar!=null && thisCar.AirborneStatus >= AirtimeLevel.high)
		{
			// Force grows with speed squared, e.g. 0.01 * 20² = 4. A full handbrake cancels it.
			float force = liftCoefficient * body.velocity.sqrMagnitude;
			if ( thisCar.Controls.HandbrakeValue > 0.0f )
				force *= 1.0f - thisCar.Controls.HandbrakeValue;
			
			if ( force != 0.0f )
				body.AddForceAtPosition(force * transform.up, transform.position);
		}
	}
}
