/*
 * Shows the client version on start; Apply asks the server for the tax when the last entered line
 * contains "tax".
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugScript : MonoBehaviour {

	string EnteredMessage = string.Empty;
	public UnityEngine.UI.Text VersionLabel; 

	void Start () {
		VersionLabel.text = "version " + MainController.ClientVersion;
	}

	public void EnterLine(string text){
		EnteredMessage = text;
	}

	public void Apply(){
		// This is a substring match, so any line containing "tax" triggers it.
		if (EnteredMessage.Contains("tax")) {
			ServerController.Instance.GetServerTax();
		}
	}
}
