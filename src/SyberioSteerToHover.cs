/*
 * Pushes the vehicle up or down to keep the ground below it between MinHeightToMaintain and
 * MaxHeightToMaintain, finding the ground with a downward raycast on LayersToCheck. Inside that
 * band, or with nothing hit within MaxHeightToCheck, the force is zero.
 */
using UnityEngine;

public class SyberioSteerToHover : Steering {
	public float MinHeightToMaintain = 0.5f;
	public float MaxHeightToMaintain = 1.5f;
	public float MaxHeightToCheck = 5f;
	public LayerMask LayersToCheck = -1;
	
	private void Start() {
		base.Start();
		debugName = "SyberioSteerToHover";
		if(!collider) {
			Debug.Log("SyberioSteerToHover: No collider attached to this object", this);
		}	
	}
	
	protected override Vector3 CalculateForce() {
		if (collider) {
			Ray downwardRay = new Ray(transform.position, -Vector3.up);
			RaycastHit hitInfo;
			
			if (!Physics.Raycast(downwardRay, out hitInfo, MaxHeightToCheck, LayersToCheck)) {
				hitInfo.distance = MaxHeightToCheck;
			} else {
				if (hitInfo.distance < MinHeightToMaintain) {
					// Example with Min 0.5: ground at 0.25 gives an upward 1 - 0.25/0.5 = 0.5,
					// rising toward 1 as the gap closes.
					return new Vector3(0f, 1f - hitInfo.distance / MinHeightToMaintain, 0f);	
				} else if (hitInfo.distance > MaxHeightToMaintain) {
					// Example with Max 1.5: ground at 3 gives -(1 - 1.5/3) = -0.5, approaching -1
					// as the ground gets farther away.
					return new Vector3(0f, -(1f - MaxHeightToMaintain / hitInfo.distance), 0f);	
				}
			}
		}		
		
		return Vector3.zero;
	}
	
	private void OnDrawGizmos() {
		if (enabled && Vehicle) {
			if (Vehicle.DrawGizmos) {
				Gizmos.color = Color.magenta;
				Gizmos.DrawLine(transform.position, transform.position + -transform.up * MinHeightToMaintain);
				Gizmos.color = Color.cyan;
				Gizmos.DrawLine(transform.position, transform.position + -transform.up * MaxHeightToMaintain);		
			}
		}
	}
}
