using UnityEngine;

/// <summary>
/// Moves and turns a camera from four private flags, set while their OnGUI buttons are held; touch
/// drags turn it too.
/// </summary>
public class SyberioButtonCameraFly : MonoBehaviour {
	
	private bool rotatingLeft = false;
	private bool rotatingRight = false;
	private bool movingForward = false;
	private bool movingBack = false;
	public float movespeed = 30f;
	public float rotateSpeed = 90f;
	
	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {
		CheckiPhoneTouch();
		// Back wins over forward when both flags are set, and left wins over right, so a frame
		// never cancels itself out.
		if(movingBack){
			transform.Translate(-Vector3.forward * movespeed * Time.deltaTime);
		}else if(movingForward){
			transform.Translate(Vector3.forward * movespeed * Time.deltaTime);
		}
		
		if(rotatingLeft){
			transform.Rotate(-Vector3.up * rotateSpeed * Time.deltaTime);
		}else if(rotatingRight){
			// The two negations make this a positive turn about the up axis, the opposite of the
			// left branch.
			transform.Rotate(-Vector3.up * -rotateSpeed * Time.deltaTime);
		}
	}
	
	private void OnGUI()
	{
		movingForward = GUI.RepeatButton(new Rect(70, Screen.height - 130, 60, 60), "forward");
		movingBack = GUI.RepeatButton(new Rect(70, Screen.height - 70, 60, 60), "back");
		rotatingLeft = GUI.RepeatButton(new Rect(10, Screen.height - 70, 60, 60), "left");
		rotatingRight = GUI.RepeatButton(new Rect(130, Screen.height - 70, 60, 60), "right");
	}
	
	/// <summary>
	/// Each moved touch rotates by its own delta, so a two-finger drag applies both deltas in the
	/// same frame.
	/// </summary>
	private void CheckiPhoneTouch() {
        foreach(Touch touch in Input.touches) {
            if(touch.phase == TouchPhase.Moved) {
                Vector3 change = Vector3.zero;

                // Change the X angle based on delta y (up or down movement)
                change.x = touch.deltaPosition.y;

                // Change the Y angle based on delta X (swipe left or right)
                change.y = -touch.deltaPosition.x;

                // now rotate the transform
                transform.Rotate(-change * 10 * Time.deltaTime);
            }
        }
    }
}
