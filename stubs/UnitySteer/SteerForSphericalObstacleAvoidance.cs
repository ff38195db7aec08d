// Stand-in for the steering library's SteerForSphericalObstacleAvoidance: steers sideways away from the nearest radar sphere the vehicle would run into within MinTimeToCollision.
using UnityEngine;
using UnitySteer;

public class SteerForSphericalObstacleAvoidance : Steering
{
	public float AvoidanceForceFactor = 0.75f;
	public float MinTimeToCollision = 2f;

	protected override Vector3 CalculateForce()
	{
		Vector3 avoidance = Vector3.zero;
		debugIntersectionDistance = 0f;
		if (!Vehicle || !Vehicle.Radar)
		{
			return avoidance;
		}

		Vector3 position = Vehicle.Position;
		Vector3 movement = Vehicle.Velocity * MinTimeToCollision;
		float reach = movement.magnitude;
		if (reach < Mathf.Epsilon)
		{
			return avoidance;
		}
		Vector3 heading = movement / reach;
		float ownRadius = ((SphericalObstacle)SphericalObstacle.GetObstacle(Vehicle.gameObject)).radius;

		// The threat is the sphere whose edge (grown by the vehicle's own radius) the straight path
		// enters first, within the distance covered in MinTimeToCollision.
		float nearestEntry = float.PositiveInfinity;
		Vector3 threatSide = Vector3.zero;
		foreach (Obstacle obstacle in Vehicle.Radar.Obstacles)
		{
			SphericalObstacle sphere = obstacle as SphericalObstacle;
			if (null == sphere)
			{
				continue;
			}
			Vector3 offset = sphere.center - position;
			float along = Vector3.Dot(offset, heading);
			Vector3 side = offset - heading * along;
			float combinedRadius = sphere.radius + ownRadius;
			float sideSqr = side.sqrMagnitude;
			if (sideSqr >= combinedRadius * combinedRadius)
			{
				continue;
			}
			float halfChord = Mathf.Sqrt(combinedRadius * combinedRadius - sideSqr);
			float entry = along - halfChord;
			if (along + halfChord >= 0f && entry <= reach && entry < nearestEntry)
			{
				nearestEntry = entry;
				threatSide = side;
			}
		}

		if (nearestEntry < float.PositiveInfinity)
		{
			debugIntersectionDistance = nearestEntry;
			// Away from the side the sphere's centre lies on; a sphere dead ahead is passed on the right.
			Vector3 away = (threatSide.sqrMagnitude > Mathf.Epsilon) ? -threatSide : Vector3.Cross(Vector3.up, heading);
			avoidance = away.normalized * AvoidanceForceFactor;
		}
		return avoidance;
	}
}
