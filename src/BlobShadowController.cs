using UnityEngine;

/// <summary>
/// Marks the car's blob shadow; the car finds it among its children and flashes it on a reset.
/// </summary>
public class BlobShadowController : MonoBehaviour {
}
