/*
 * Shows a full-screen image of the selected track with a loading label, and loads the playable
 * scene once the track's streamed scene is fully available; both steps read the track from the
 * shared play session.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour {
	public Texture Track1;
	public Texture Track2;
	public Texture loadIcon;
	public GUIStyle loadingText;
	
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
		if (Application.GetStreamProgressForLevel(SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track.ToString()) >= 1) {
			// For Track01 this polls "Track01" and loads "Track01_Mobile_02".
			Application.LoadLevel(SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track.ToString()+"_Mobile_02");
		}
		
	}
	
	void OnGUI() {
		if (SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track == GRacerRace.ETracks.Track01) {			
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),Track1,ScaleMode.StretchToFill,false,0);
		}
		else  {
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),Track2,ScaleMode.StretchToFill,false,0);
		}
		string loading = "LOADING...";
		
		GUI.Label(new Rect(Screen.width - 400,Screen.height - 64,366,32),loading,loadingText);
		
	}
}
