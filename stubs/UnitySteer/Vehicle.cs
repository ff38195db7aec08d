// Stand-in for the steering library's Vehicle: a moving agent's speed and pose, its steerings and its radar.
using UnityEngine;

public class Vehicle : MonoBehaviour
{
	public bool DrawGizmos;

	private float speed;
	private Steering[] steerings;
	private Radar radar;

	public float Speed
	{
		get { return speed; }
		set { speed = value; }
	}

	/// <summary>
	/// Speed along the vehicle's facing.
	/// </summary>
	public Vector3 Velocity
	{
		get { return transform.forward * speed; }
	}

	public Vector3 Position
	{
		get { return transform.position; }
	}

	/// <summary>
	/// The Steering components on the vehicle's object, found on first use.
	/// </summary>
	public Steering[] Steerings
	{
		get
		{
			if (null == steerings)
			{
				steerings = GetComponents<Steering>();
			}
			return steerings;
		}
	}

	public Radar Radar
	{
		get
		{
			if (!radar)
			{
				radar = GetComponent<Radar>();
			}
			return radar;
		}
	}

	public Vector3 PredictFuturePosition(float predictionTime)
	{
		return Position + Velocity * predictionTime;
	}
}
