using UnityEngine;

/// <summary>
/// Radial blast of the shockwave power-up. On its first frame it pushes every body within
/// ForceRadius away from its centre, sparing its owner's car and following the homing missile's
/// shield rule; the effect object is removed after LifeTime seconds.
/// </summary>
public class SyberioShockwave : MonoBehaviour
{
	public GameObject Owner;

	/// <summary>
	/// Set by the firing car: whether it is the player's.
	/// </summary>
	public bool CheckPlayer;

	public float ForcePower = 15;
	public float ForceRadius = 20;
	public float LifeTime = 1;

	void Start()
	{
		Transform ownerRoot = ( Owner ) ? Owner.transform.root : null;
		Collider[] nearbyObjects = Physics.OverlapSphere( this.transform.position, ForceRadius );
		for( int c = nearbyObjects.Length - 1; c >= 0; --c )
		{
			Collider collider = nearbyObjects[c];
			Transform otherRoot = collider.transform.root;
			if( collider.rigidbody && otherRoot != this.transform.root && otherRoot != ownerRoot )
			{
				GRacerCar otherCar = otherRoot.gameObject.GetComponentInChildren<GRacerCar>();
				// As with the missile, a shielded car is only immune while its hit timer is running.
				if( null == otherCar || !otherCar.IsShielded || otherCar.powerupForceLastHitTimer <= 0.0f )
				{
					// The push is a change of speed, ForcePower at the centre falling to zero at ForceRadius.
					collider.rigidbody.AddExplosionForce( ForcePower, this.transform.position, ForceRadius, 0.0f, ForceMode.VelocityChange );
					if( otherCar != null )
					{
						otherCar.powerupForceLastHitTimer = 1.5f;
					}
				}
			}
		}

		Destroy( gameObject, LifeTime );
	}
}
