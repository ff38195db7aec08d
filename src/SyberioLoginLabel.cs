using UnityEngine;

public class SyberioLoginLabel : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		TextMesh text = GetComponent<TextMesh> ();
		// Fetches the TextMesh every frame and copies the name each frame, so a later change to
		// user shows up at once.
		text.text = SyberioLogin.Instance.user;
	}
}
