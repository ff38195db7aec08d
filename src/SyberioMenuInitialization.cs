/*
 * Logs a launch metric and turns off pausing when the menu starts. Whenever scene 0 or 1 loads, it
 * resets the menu view to 0, sets the default track and car, hides the accept and back buttons,
 * and plays the menu animation after SecondsToWait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Client-specific
/// Initialise menu and some metrics.
/// </summary>
public class SyberioMenuInitialization : MonoBehaviour
{
    public float SecondsToWait;	
	public string AnimationToPlay;
	// Use this for initialization
	void Start ()
	{
		SyberioMetricsAPI.Instance.logEvent("googleracer","GameLaunched");
		// Set it here for now.
		SyberioGameSession.Instance.AllowPausing = false;
	}

    void OnLevelWasLoaded(int level)
    {
        if (level == 0 || level == 1)
        {
		    SyberioMenuMainHandler.CurrentView = 0;
            SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track = GRacerRace.ETracks.Track01;
            SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.PlayerCarPrefab = GRacerRace.ECarPrefabs.AstonMartin;
		    (GameObject.Find("btnAccept")).renderer.enabled = false;
            (GameObject.Find("btnBack")).renderer.enabled = false;
		    // Waiting in a coroutine lets the scene finish setting up before AnimationToPlay
		    // starts.
		    StartCoroutine(ShowMenu());
        }
	}
	
	private IEnumerator ShowMenu()
	{
		yield return new WaitForSeconds(SecondsToWait);
		animation.Play(AnimationToPlay);
	}
}
