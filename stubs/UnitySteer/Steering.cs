// Stand-in for the steering library's Steering: one behaviour's wanted direction for its vehicle, recomputed when its Tick is due.
using UnityEngine;
using UnitySteer.Helpers;

public class Steering : MonoBehaviour, ITick
{
	public float Weight = 1f;
	public string debugName = "Steering";
	public float debugIntersectionDistance;

	[SerializeField]
	private Tick tick = new Tick();
	private Vector3 force;
	private Vehicle vehicle;

	public Tick Tick
	{
		get { return tick; }
	}

	public Vehicle Vehicle
	{
		get
		{
			if (!vehicle)
			{
				vehicle = GetComponent<Vehicle>();
			}
			return vehicle;
		}
	}

	/// <summary>
	/// The last force CalculateForce gave, recomputed first when the tick is due.
	/// </summary>
	public Vector3 Force
	{
		get
		{
			CalculateForceIfTickReady();
			return force;
		}
	}

	public Vector3 WeighedForce
	{
		get { return Force * Weight; }
	}

	protected void Start()
	{
		vehicle = GetComponent<Vehicle>();
	}

	public void CalculateForceIfTickReady()
	{
		if (tick.ShouldTick())
		{
			force = CalculateForce();
		}
	}

	protected virtual Vector3 CalculateForce()
	{
		return Vector3.zero;
	}
}
