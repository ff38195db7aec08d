/*
 * Each physics step predicts where the vehicle will be after PredictionTime seconds at its current
 * velocity. SyberioPath.GetTarget then updates the remembered target node from the current and
 * predicted positions, and the step returns a unit vector from the predicted position toward that
 * node. When obstruction layers are set, a raycast toward the current node can clear it first, so
 * GetTarget must choose afresh. Reset seeds the target with a hint node.
 */
using UnityEngine;

/// <summary>
/// Steers toward a node on SyberioPath chosen from where the vehicle will be after predictionTime
/// seconds at its current velocity.
/// </summary>
public class SyberioSteerToFollowPath : Steering {
	private Vector3 futurePosition;
	private SyberioPathNode targetNode;
	private float obstructionTestTimer;
	
	[SerializeField]
	private SyberioPath syberioPath;
	
	private FollowDirection direction = FollowDirection.Forward;
	[SerializeField]
	private float predictionTime = 2f;
	[SerializeField]
	private float obstructionTestDelay = 2f;
	[SerializeField]
	private LayerMask obstructionTestLayers = 0;
	
	public SyberioPathNode TargetNode {
		get {
			return targetNode;
		}
	}
	
	/// <summary>
	/// Setting a path calls CheckAndGetPathway on it at once, as Start does for a path assigned in
	/// the Inspector.
	/// </summary>
	public SyberioPath SyberioPath {
		get {
			return syberioPath;
		}
		set {
			syberioPath = value;
			if (null != syberioPath) {
				syberioPath.CheckAndGetPathway();
			}
		}
	}
	
	public FollowDirection Direction {
		get {
			return direction;
		}
		set {
			direction = value;
		}
	}
	
	public float PredictionTime {
		get {
			return predictionTime;
		}
		set {
			predictionTime = value;
		}
	}
	
	private void Start() {
		if (null != SyberioPath) {
			SyberioPath.CheckAndGetPathway();
		}
		// A random offset of up to obstructionTestDelay gives vehicles created together different
		// timer values.
		obstructionTestTimer = Time.time + Random.Range(0f, obstructionTestDelay);
		base.Start();
		debugName = "SyberioSteerToFollowPath";
	}
		
	public void Reset(SyberioPathNode hintNode) {
		targetNode = hintNode;
	}
	
	protected override Vector3 CalculateForce() {
		if (SyberioPath != null) {
			// Example: at (0,0,0) moving at (5,0,0) with PredictionTime 2, the predicted position
			// is (10,0,0).
			futurePosition = transform.position + rigidbody.velocity * predictionTime;
			if ((null != targetNode) && (0 != obstructionTestLayers) && (obstructionTestDelay > (Time.time - obstructionTestTimer))) {
				obstructionTestTimer = Time.time;
				
				Vector3 obstructedPath = targetNode.transform.position - transform.position;
				float obstructedDist = obstructedPath.magnitude;
				obstructedPath.Normalize();
				// A hit on obstructionTestLayers between the vehicle and its node drops the node,
				// and the timer has already been restarted.
				if (Physics.Raycast(transform.position, obstructedPath, obstructedDist, obstructionTestLayers)) {
					targetNode = null;
				}
			}

			SyberioPath.GetTarget(transform.position, futurePosition, ref targetNode);
			
			return Vector3.Normalize(targetNode.transform.position - futurePosition);
		}
		
		return Vector3.zero;
	}
	
	public void OnDrawGizmos() {
		if (enabled && Vehicle) {
			if (Vehicle.DrawGizmos) {
				Gizmos.color = Color.red;
				Gizmos.DrawLine(transform.position, futurePosition);
				if (null != targetNode) {
					Gizmos.color = Color.yellow;
					Gizmos.DrawLine(transform.position, targetNode.transform.position);
				}
			}
		}
	}
}
