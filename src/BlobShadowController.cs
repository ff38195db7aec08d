using UnityEngine;

/// <summary>
/// Keeps the car's blob shadow (a child projector) at its offset above the car and pointing
/// straight down whatever the car's pitch and roll, turned with the car's heading.
/// </summary>
public class BlobShadowController : MonoBehaviour {
	Vector3 offset;

	void Start () {
		offset = transform.position - transform.parent.position;
	}

	void LateUpdate () {
		transform.position = transform.parent.position + offset;
		transform.rotation = Quaternion.LookRotation(-Vector3.up, transform.parent.forward);
	}
}
