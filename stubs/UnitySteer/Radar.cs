// Stand-in for the steering library's Radar: each frame, the solid objects within DetectionRadius of its vehicle, as obstacles and vehicles.
using System.Collections.Generic;
using UnityEngine;
using UnitySteer;

public class Radar : MonoBehaviour
{
	public float DetectionRadius = 20f;
	public LayerMask LayersChecked = -1;

	private List<Obstacle> obstacles = new List<Obstacle>();
	private List<Vehicle> vehicles = new List<Vehicle>();

	public int NumObstacles
	{
		get { return obstacles.Count; }
	}

	public List<Obstacle> Obstacles
	{
		get { return obstacles; }
	}

	public List<Vehicle> Vehicles
	{
		get { return vehicles; }
	}

	void Update()
	{
		List<Obstacle> foundObstacles = new List<Obstacle>();
		List<Vehicle> foundVehicles = new List<Vehicle>();
		foreach (Collider collider in Physics.OverlapSphere(transform.position, DetectionRadius, LayersChecked))
		{
			// A collider counts as the body it moves with; triggers (pickups, checkpoints) are no obstacles.
			Rigidbody body = collider.attachedRigidbody;
			GameObject detected = body ? body.gameObject : collider.gameObject;
			if (collider.isTrigger || detected == gameObject)
			{
				continue;
			}
			Obstacle obstacle = SphericalObstacle.GetObstacle(detected);
			if (!foundObstacles.Contains(obstacle))
			{
				foundObstacles.Add(obstacle);
				Vehicle vehicle = detected.GetComponent<Vehicle>();
				if (vehicle)
				{
					foundVehicles.Add(vehicle);
				}
			}
		}
		obstacles = foundObstacles;
		vehicles = foundVehicles;
	}
}
