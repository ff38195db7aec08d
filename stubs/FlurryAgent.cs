// Stand-in for the Flurry analytics agent: each call is written to the log so a run shows the metrics.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAgent
{
	public static void onStartSession(string apiKey)
	{
		Debug.Log("FlurryAgent.onStartSession(" + apiKey + ")");
	}

	public static void logEvent(string eventName)
	{
		Debug.Log("FlurryAgent.logEvent(" + eventName + ")");
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		string text = string.Empty;
		foreach (KeyValuePair<string, string> pair in parameters)
		{
			text += (text.Length > 0 ? ", " : string.Empty) + pair.Key + "=" + pair.Value;
		}
		Debug.Log("FlurryAgent.logEvent(" + eventName + ", {" + text + "})");
	}

	public static void onEndSession()
	{
		Debug.Log("FlurryAgent.onEndSession()");
	}
}
