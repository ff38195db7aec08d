using UnityEngine;

public class SyberioAbout : MonoBehaviour {

    public GUIStyle styleTitle;
    public GUIStyle styleCopyVersion;
    public GUIStyle styleCredHeading;
    public GUIStyle styleCredLine;
	
	public string Title;
	public string Copyright;
	public string Version;
	public string CreditsHeading;
	
	/// <summary>
	/// Top y of the panel and of every label. It is also the bottom margin, since the view height
	/// is Screen.height - 2*currPos: with 200 on a 960 high screen the view is 560 tall.
	/// </summary>
	private int currPos = 0;
	private bool Enabled;
	/// <summary>
	/// Makes Enable reset currPos once per Disable rather than on every call, because Enable can be
	/// called on every GUI event.
	/// </summary>
	private bool FirstEnable = true;
	
	//use this array to input the names....
	private string[] CredLines = {"TECHNICAL TEAM", 
			"Technical Director:", 
			"Avery Stone",
			"", 
			"Lead Engineer:", 
			"Blake Rowan",
			"", 
			"Programmers:", 
			"Casey Moor",
			"Drew Palmer",
			"Ellis Quinn", 
			"Finley Hart",
			"Gray Morgan",
			"Harper Lane",
			"Indy Brooks", 
			"", 
			"Mobile Consultant:",
			"Mobile Partner Studio",
			"", 
			"CREATIVE TEAM", 
			"Creative Director:",
			"Jordan Reed", 
			"", 
			"Lead Artist:",
			"Kai Fletcher", 
			"", 
			"Artists:",
			"Logan Price", 
			"Morgan Ash", 
			"Noel Vance",
			"Oakley Grant", 
			"Gray  Morgan", 
			"Parker Wells",
			"Reese Fletcher", 
			"", 
			"PRODUCTION TEAM", 
			"General Manager:", 
			"Sawyer Dunn",
			"",
			"Lead Designer:",
			"Tatum Vale",
			"", 
			"QA Lead:",
			"Remy Cross",
			""
	};
	
	public void Enable(){
        if(FirstEnable){
            currPos = StartPos;
            FirstEnable = false;
        }
		Enabled = true;
	}
	
	public void Disable(){
        // move it back to the start of the credits
        FirstEnable = true;
		Enabled = false;
	}
	
	//positioning
	public int WidthOfCredits = 200;
	/// <summary>
	/// Used both as the top offset and as the bottom margin of the scroll view.
	/// </summary>
	public int StartPos = 200;
	public int HeightOfDevLine = 40;
	public int HeightOfTitle = 80;
	public int HeightOfCredHeading = 120;
	public int HeightOfCredVer = 40;
	
	//scroll speed
	public float speed = 60f;

    private Vector2 scrollPos = Vector2.zero;
	
	// Use this for initialization
	void Start () {
		currPos = StartPos;
	}
	
	// Update is called once per frame
	void Update () {
		getUserInput();
	}

    private void getUserInput()
    {
        // Adds 30 px per frame while held, so the scroll rate follows the frame rate.
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetAxis("MenuVertical") > 0.1f)
        {
            scrollPos.y += 30f;
        }
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetAxis("MenuVertical") < -0.1f)
        {
            scrollPos.y -= 30f;
        }
    }
	
	void OnGUI(){
		if(Enabled){
			//position the scrolling menu in the middle
			int PosLeft = (Screen.width - WidthOfCredits)/2;
            // With the defaults and the 45 entries of CredLines: 80 + 45*40 + 40 + 120 = 2040.
            int totalHeight = HeightOfTitle + CredLines.Length * HeightOfDevLine + HeightOfCredVer + HeightOfCredHeading;

            // The content rect starts at the same screen point as the view, so labels placed at
            // absolute coordinates line up with the view origin. The extra 60 px of view width is
            // beside the vertical bar, which the final true keeps always shown.
            scrollPos = GUI.BeginScrollView(new Rect(PosLeft, currPos, WidthOfCredits + 60, Screen.height - (currPos*2)), scrollPos, new Rect(PosLeft, currPos, WidthOfCredits, totalHeight), false, true);

            //title
            GUI.Label(new Rect(PosLeft, currPos, WidthOfCredits, HeightOfTitle), Title, styleTitle);
			
			//version
			GUI.Label(new Rect(PosLeft, currPos + HeightOfTitle, WidthOfCredits, HeightOfCredVer), Version, styleCopyVersion);
			
			//copyright
			GUI.Label(new Rect(PosLeft, currPos + HeightOfTitle + HeightOfCredVer, WidthOfCredits, HeightOfCredVer), Copyright, styleCopyVersion);
			
			//credit heading
			GUI.Label(new Rect( PosLeft, currPos + HeightOfTitle + HeightOfCredVer*2, WidthOfCredits, HeightOfCredHeading), CreditsHeading, styleCredHeading);
			
			//rest of credits
			int start = currPos + HeightOfTitle + HeightOfCredVer*2 + HeightOfCredHeading;
			
			for(int i = 0; i < CredLines.Length; i++){
				// Empty strings still take a full HeightOfDevLine row, which is how blank gaps
				// between groups appear.
				GUI.Label(new Rect( PosLeft, start, WidthOfCredits, HeightOfDevLine), CredLines[i], styleCredLine);
				start += HeightOfDevLine;
			}

            // Must pair with BeginScrollView above, or the GUI layout stack is left unbalanced.
            GUI.EndScrollView();
			
		}
		
	}

}
