using UnityEngine;

/// <summary>
/// Steers straight for Target's position moved by offset. The force is a unit vector, or zero with
/// no target.
/// </summary>
public class SyberioSteerForTarget : Steering {
	public Transform Target;
	public Vector3 offset = Vector3.zero;
	
	private void Start() {
		base.Start();
		debugName = "SyberioSteerForTarget";
	}
	
	protected override Vector3 CalculateForce() {
		if (null != Target) {
			return Vector3.Normalize(Target.position + offset - transform.position);
		}
		
		return Vector3.zero;
	}
}
