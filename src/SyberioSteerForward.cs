using UnityEngine;

/// <summary>
/// Steers along the vehicle's own facing, so it keeps going ahead when no other steering acts.
/// </summary>
public class SyberioSteerForward : Steering {
	private void Start() {
		base.Start();
		debugName = "SyberioSteerForward";
	}
	
	protected override Vector3 CalculateForce() {
		return transform.forward;
	}
}
