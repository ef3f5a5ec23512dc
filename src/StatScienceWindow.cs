/*
 * Shows the strength, agility and wisdom stat cards. All three refresh when the window is enabled
 * and whenever the server reports a science update while the window is active.
 */
using UnityEngine;

public class StatScienceWindow : MonoBehaviour 
{
	public StatCard StrSkill;
	public StatCard AgilSkill;
	public StatCard WisdomSkill;

	void Start ()
	{
		// Subscribed in Start and removed in OnDestroy.
		ServerController.OnScienceUpdate+=OnServerUpdate;
	}

	void OnDestroy()
	{
		ServerController.OnScienceUpdate-=OnServerUpdate;
	}
	
	private void OnServerUpdate()
	{
		// Refresh is skipped while the window is inactive; OnEnable refreshes it when it is next
		// shown.
		if (this!=null && gameObject.activeInHierarchy)
		{
			UpdateWindow ();
		}

	}

	void Update () 
	{
		
	}
	
	void OnEnable()
	{
		UpdateWindow();
	}
	
	private void UpdateWindow()
	{
		StrSkill.UpdateInfo();
		AgilSkill.UpdateInfo();
		WisdomSkill.UpdateInfo();
	}
	
	public void Close()
	{
		Interface.Instance.CloseStatSciece();
	}
}
