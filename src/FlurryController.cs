/*
 * Starts a Flurry session in Start, tagged with the decrypted stored user id, forwards named
 * events with optional parameters, and ends the session when the application quits.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryController : MonoBehaviour {
	bool Initialized;

	public string FlurryAPIKey = "YOUR_FLURRY_API_KEY";

	public static FlurryController Instance;

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		string str_id = PlayerPrefs.GetString("user_id");
		string userID = ServerController.Instance.EasyDecrypt(str_id);
		// int.Parse throws if the decrypted id is not a whole number, and then no session is
		// started.
		int num_id = int.Parse(userID);
		FlurryAgent.Instance.setUserID("android_" + num_id);
		// 30000 milliseconds, that is 30 seconds.
		FlurryAgent.Instance.setContinueSessionMillis(30000);
		FlurryAgent.Instance.onStartSession(FlurryAPIKey); 
		Initialize();
	}

	public void Initialize()
	{	
		Initialized = true;
	}

	public void SendEvent(string event_name)
	{	
		FlurryAgent.Instance.logEvent(event_name);
	}

	public void SendEvent(string event_name, Dictionary<string, string> Parameters)
	{	
		FlurryAgent.Instance.logEvent(event_name, Parameters);
	}
	void OnApplicationQuit() 
	{
		FlurryAgent.Instance.onEndSession();
	}
}
