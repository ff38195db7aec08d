/*
 * Casts a level fan of rays from one unit behind and one unit above the vehicle, stores them left
 * to right in results, and returns the direction of the entry whose neighbourhood is most free of
 * hits. Inner rays reach the look-ahead distance and outer rays only outerRayLength; in sweep mode
 * a single rigidbody sweep along the vehicle's forward takes the place of the inner rays. If every
 * entry hits, the force points straight back. If none hits, the last chosen direction is kept
 * until maintainDirectionTime runs out, and after that the force is zero.
 */
using UnityEngine;

public class SyberioSteerWorldAvoidance : Steering {
	internal class RayTestResult {
		public Ray Ray;
		public float RayLength;
		
		public bool DidHit;
		public RaycastHit Hit;
		
		/// <summary>
		/// A hit gets 4 minus the hit distance over the look-ahead distance, so a nearer hit weighs
		/// more; a miss gets 1.
		/// </summary>
		public float WeightFactor;
	};
	
	public bool useRigidbodySweep;
	public LayerMask LayersToCollide = -1;
	public float minTimeToCollision = 2f;
	public float maxInnerLookAheadDistance = 20f;
	public float minInnerLookAheadDistance = 10f;
	public float innerAvoidanceAngleDegrees = 20f;
	public int innerAngleSteps = 5;
	public float OuterAvoidanceAngleDegrees = 50f;
	public int outerAngleSteps = 4;
	public float outerRayLength = 2f;
	public float maintainDirectionTime = 0.35f;

	private Vector3 lastAvoidance;
	private float lastAvoidanceTimer;
	private float lookAheadDistance;
	/// <summary>
	/// Ordered from the leftmost outer ray to the rightmost, which LeftmostRayHit and
	/// RightmostRayHit rely on.
	/// </summary>
	internal RayTestResult[] results;
	private int bestRay;
	
	public bool LeftmostRayHit {
		get {
			return results == null ? false : results[0].DidHit;
		}
	}
	
	public bool RightmostRayHit {
		get {
			return results == null ? false : results[results.Length - 1].DidHit;	
		}
	}
	
	private void Start() {
		base.Start();
		debugName = "SyberioSteerWorldAvoidance";
	}
	
	/// <summary>
	/// Fills rayCount entries from rayIndex on, turning forwardNoUp about world up by startAngle
	/// plus increment per ray. It leaves rayIndex past the last entry it filled, so the next call
	/// continues the fan, and it returns how many of these rays hit.
	/// </summary>
	private int TestRaysInRange(float startAngle, float increment, int rayCount, ref int rayIndex, 
								Vector3 origin, Vector3 forwardNoUp, float rayLength) {
		Quaternion q;
		float degrees = startAngle;
		RayTestResult rayInfo;
		int hitTotal = 0;
		
		int maxIndex = rayIndex + rayCount;
		while (rayIndex < maxIndex) {
			rayInfo = results[rayIndex];

			q = Quaternion.AngleAxis(degrees, Vector3.up);
			rayInfo.Ray.direction = q * forwardNoUp;
			rayInfo.Ray.origin = origin;
			rayInfo.RayLength = rayLength;
			if (Physics.Raycast(rayInfo.Ray, out rayInfo.Hit, rayLength, LayersToCollide)) {
				++hitTotal;
				rayInfo.DidHit = true;
				// Example: a hit at 5 with lookAheadDistance 20 gives 4 - 0.25 = 3.75.
				rayInfo.WeightFactor = 4f - rayInfo.Hit.distance / lookAheadDistance;
			} else {
				rayInfo.DidHit = false;
				rayInfo.WeightFactor = 1f;
			}

			degrees += increment;
			++rayIndex;
		}
		
		return hitTotal;
	}
	
	/// <summary>
	/// Both checks are given the current position and where the vehicle is predicted after
	/// minTimeToCollision seconds; the distance between the two sizes the look-ahead.
	/// </summary>
	protected override Vector3 CalculateForce() {
		Vector3 avoidance = Vector3.zero;
		if (null != Vehicle) {
			if (useRigidbodySweep) {
				CheckWorldWithRigidbodySweep(Vehicle.Position, Vehicle.PredictFuturePosition(minTimeToCollision), ref avoidance);
			} else {
				CheckWorldWithRays(Vehicle.Position, Vehicle.PredictFuturePosition(minTimeToCollision), ref avoidance);
			}
		}
		return avoidance;
	}	
	
	public bool CheckWorldWithRigidbodySweep(Vector3 position, Vector3 futurePosition, ref Vector3 avoidance) {
		bool resultHit = false;
		
		// With outerAngleSteps 4 there are 2 outer rays per side and 5 entries in all; an odd step
		// count loses one ray through integer division.
		int halfOuterStepCount = outerAngleSteps / 2;
		int totalRayCount = 1 + halfOuterStepCount * 2;
		// The array is rebuilt whenever the count changes, as on switching between sweep and ray
		// mode, which use different counts.
		if (null == results || totalRayCount != results.Length) {
			results = new RayTestResult[totalRayCount];
			for (int i = 0; i < totalRayCount; ++i) {
				results[i] = new RayTestResult();
			}
		}
		
		// Example with the default limits: predicted travel of 6 is raised to 10, and travel of 30
		// is lowered to 20.
		lookAheadDistance = Mathf.Clamp((futurePosition - position).magnitude, minInnerLookAheadDistance, maxInnerLookAheadDistance);
		

		Vector3 forwardNoUp = Vehicle.transform.forward;
		forwardNoUp.y = 0;
		forwardNoUp.Normalize();
		Vector3 origin = position - forwardNoUp;
		origin.y += 1;

		int rayIndex = 0;
			
		// Example with the defaults: the 30-degree outer arc in 2 steps gives 15, so the left rays
		// sit at -50 and -35 and the right rays, starting at 50 - 15, sit at 35 and 50.
		float outerAvoidArc = OuterAvoidanceAngleDegrees - innerAvoidanceAngleDegrees;
		// Note, this will only match expected results if outer span is multiple of step count
		float outerAvoidIncrement = outerAvoidArc / halfOuterStepCount;

		// Test the outer left rays
		int hitTotal = TestRaysInRange(-OuterAvoidanceAngleDegrees, outerAvoidIncrement, halfOuterStepCount, ref rayIndex, 
									   origin, forwardNoUp, outerRayLength);

		// Start simulating sphere check
		RayTestResult rayResult = results[rayIndex];
		float degrees = 0;

		// With degrees at 0 the rotation is the identity, so the sweep runs along the vehicle's
		// own forward, tilt included.
		Quaternion q = Quaternion.AngleAxis(-degrees, transform.up);
		rayResult.Ray.direction = q * transform.forward;
		
		// Only sweep hits on LayersToCollide count, and the nearest one becomes the center entry's
		// hit distance.
		RaycastHit[] hits = rigidbody.SweepTestAll(rayResult.Ray.direction, lookAheadDistance);
		float minHit = float.PositiveInfinity;
		for (int i = hits.Length - 1; i >= 0; --i) {
			RaycastHit hit = hits[i];
			int objectlayer = 1 << hit.transform.gameObject.layer;
			if ((objectlayer & LayersToCollide) != 0 && hit.distance < minHit) {
				minHit = hit.distance;
			}
		}
		
		// Origin and length are stored so the gizmo can draw this entry like the rays around it.
		rayResult.Ray.origin = origin;
		rayResult.RayLength = lookAheadDistance;
		
		if (minHit < float.PositiveInfinity) {
			++hitTotal;
			rayResult.DidHit = true;
			rayResult.WeightFactor = 4f - minHit / lookAheadDistance;
		} else {
			rayResult.DidHit = false;
			rayResult.WeightFactor = 1f;
		}

		++rayIndex;	

		// Through the simulated sphere, do the outer right
		hitTotal += TestRaysInRange(OuterAvoidanceAngleDegrees - outerAvoidIncrement * (halfOuterStepCount - 1), outerAvoidIncrement, halfOuterStepCount, ref rayIndex, 
									origin, forwardNoUp, outerRayLength);
		
		// When every entry hits there is no open side, so the vehicle is steered straight
		// backward.
		if (hitTotal == totalRayCount) {
			avoidance = -forwardNoUp;
		} else if (hitTotal > 0) {
			float highestWeight = float.NegativeInfinity;
			bestRay = 0;
			
			// Each candidate i sums every entry's weight divided by 1 plus its index distance from
			// i, adding it for misses and subtracting it for hits. Example: among 5 entries with
			// only entry 0 hit at 3.75, candidate 4 loses only 3.75/5 = 0.75 from that hit.
			for (int i = 0; i < totalRayCount; ++i) {
				float weight = 0;
				for (int j = 0; j < totalRayCount; ++j) {
					if (results[j].DidHit) {
						weight -= results[j].WeightFactor / (1 + Mathf.Abs(j - i));
					} else {
						weight += results[j].WeightFactor / (1 + Mathf.Abs(j - i));
					}
				}
				if (weight > highestWeight) {
					highestWeight = weight;
					bestRay = i;
				}
			}
			
			avoidance = results[bestRay].Ray.direction;
			lastAvoidance = avoidance;
			lastAvoidanceTimer = maintainDirectionTime;
			resultHit = true;
		} else if ((lastAvoidanceTimer -= Tick.TickLapse) > 0) {
			avoidance = lastAvoidance;
			resultHit = true;	
		}

		return resultHit;
	}

	public bool CheckWorldWithRays(Vector3 position, Vector3 futurePosition, ref Vector3 avoidance) {
		bool resultHit = false;
		
		int halfOuterStepCount = outerAngleSteps / 2;
		// Example with the defaults: 5 inner rays plus 2 outer rays per side make 9 rays, and the
		// inner rays run from -20 to 20 in steps of 20/(5/2) = 10, using integer division.
		int totalRayCount = innerAngleSteps + halfOuterStepCount * 2;
		if (null == results || totalRayCount != results.Length) {
			results = new RayTestResult[totalRayCount];
			for (int i = 0; i < totalRayCount; ++i) {
				results[i] = new RayTestResult();
			}
		}
		
		lookAheadDistance = Mathf.Clamp((futurePosition - position).magnitude, minInnerLookAheadDistance, maxInnerLookAheadDistance);
		
		Vector3 forwardNoUp = Vehicle.transform.forward;
		forwardNoUp.y = 0;
		forwardNoUp.Normalize();
		Vector3 origin = position - forwardNoUp;
		origin.y += 1;

		int rayIndex = 0;
			
		float outerAvoidArc = OuterAvoidanceAngleDegrees - innerAvoidanceAngleDegrees;
		// Note, this will only match expected results if outer span is multiple of step count
		float outerAvoidIncrement = outerAvoidArc / halfOuterStepCount;

		// Test the outer left rays
		int hitTotal = TestRaysInRange(-OuterAvoidanceAngleDegrees, outerAvoidIncrement, halfOuterStepCount, ref rayIndex, 
									   origin, forwardNoUp, outerRayLength);
		
		// Test the inner rays
		hitTotal += TestRaysInRange(-innerAvoidanceAngleDegrees, innerAvoidanceAngleDegrees / (innerAngleSteps / 2), innerAngleSteps, ref rayIndex, 
									origin, forwardNoUp, lookAheadDistance);

		// Test the outer right rays
		hitTotal += TestRaysInRange(OuterAvoidanceAngleDegrees - outerAvoidIncrement * (halfOuterStepCount - 1), outerAvoidIncrement, halfOuterStepCount, ref rayIndex, 
									origin, forwardNoUp, outerRayLength);
		
		if (hitTotal == totalRayCount) {
			avoidance = -forwardNoUp;
		} else if (hitTotal > 0) {
			float highestWeight = float.NegativeInfinity;
			bestRay = 0;
			
			for (int i = 0; i < totalRayCount; ++i) {
				float weight = 0;
				for (int j = 0; j < totalRayCount; ++j) {
					if (results[j].DidHit) {
						weight -= results[j].WeightFactor / (1 + Mathf.Abs(j - i));
					} else {
						weight += results[j].WeightFactor / (1 + Mathf.Abs(j - i));
					}
				}
				if (weight > highestWeight) {
					highestWeight = weight;
					bestRay = i;
				}
			}
			
			avoidance = results[bestRay].Ray.direction;
			lastAvoidance = avoidance;
			lastAvoidanceTimer = maintainDirectionTime;
			resultHit = true;
		} else if ((lastAvoidanceTimer -= Tick.TickLapse) > 0) {
			avoidance = lastAvoidance;
			resultHit = true;
		}

		return resultHit;
	}

	public void OnDrawGizmos() {
		if (enabled && Vehicle) {
			if (Vehicle.DrawGizmos) {
				if (null != results) {
					for (int i = results.Length - 1; i >= 0; --i) {
						RayTestResult rayInfo = results[i];
						// The chosen entry is drawn in blue, other hits in red and misses in
						// green, each at its stored length.
						if (i == bestRay) {
							Gizmos.color = Color.blue;
						} else if(rayInfo.DidHit) {
							Gizmos.color = Color.red;
						} else {
							Gizmos.color = Color.green;
						}
						
						Ray ray = rayInfo.Ray;
						Gizmos.DrawLine(ray.origin, ray.origin + ray.direction * rayInfo.RayLength);
					}
				}
				
				if (lastAvoidance.sqrMagnitude > Mathf.Epsilon) {
					Gizmos.color = Color.blue;
					Gizmos.DrawLine(Vehicle.Position, Vehicle.Position + lastAvoidance * 2);
				}
			}			
		}
	}
}
