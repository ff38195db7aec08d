/*
 * Forwards named game events to the FlurryAgent analytics session and ties that session to the
 * application lifecycle: construction and resuming start a session, while pausing and quitting end
 * it. The gameName arguments are never sent.
 */
using UnityEngine;
using System.Collections.Generic;
	
public class SyberioMetricsAPI : SyberioLazySingletonComponent<SyberioMetricsAPI>  {
	
	private string releaseFlurryApiKey = "YOUR_FLURRY_RELEASE_API_KEY";	
	private string testFlurryApiKey = "YOUR_FLURRY_TEST_API_KEY";
	
	private Dictionary<string, string> evtParams;
	public bool showDebugConsole = false;
	
	public SyberioMetricsAPI() {
		doInitialLog ();
	}
	
	private void doInitialLog() {

        FlurryAgent.onStartSession  (releaseFlurryApiKey);
		// The parameter dictionary is recreated on each session start.
		evtParams = new Dictionary<string, string>();
	}
	
	public void logEvent( string gameName, string eventName )
	{
        FlurryAgent.logEvent(eventName);
	}
	
	public void logEvent( string gameName, string eventName, float eventValue )
	{
        // One dictionary is reused for every valued event and cleared first, so only the single
        // value entry is sent.
        evtParams.Clear();
		evtParams.Add("value", eventValue.ToString());
		FlurryAgent.logEvent(eventName, evtParams);
	}

	public void logEvent( string gameName, string eventName, float eventValue, string function )
	{
  	}

    void OnGUI()
    {    
    }

	//non-android applicationquit
	void OnApplicationQuit() {
		doFinalLog();
   }
	
	//Android
	void OnApplicationPause(bool pause) {
		if(pause)
		{
			doFinalLog();
		} else{//when it comes back
			doInitialLog();
		}
	}

		
	private void doFinalLog()
    {
        FlurryAgent.onEndSession();
	}	
}
