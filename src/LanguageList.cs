/*
 * Drives the scrolling language picker. It sizes the list by the stored language count, reloads
 * each time it is enabled, and passes a tapped card's code and name to the settings window.
 */
using UnityEngine;

public class LanguageList : MemberList 
{
	ListMember LastMember;
	Vector3 Top=new Vector3(0f,58.9f,0);
	float CardOffset=20f;
	int VisibleMembers=12;
	bool AllowSelect=true;
	
	void Start()
	{
		OnSelect+=OnMemberSelect;
		SetParametersVertical(Top,CardOffset,VisibleMembers);
		UpdateList ();
	}
	
	void OnEnable()
	{
		UpdateList ();
	}
	
	public void OnScroll(Vector2 dir)
	{
		OnScroll(dir,Storage.Instance.GetLanguageCount ());
		AllowSelect=false;
	}
	
	void UpdateList()
	{
		Load (Storage.Instance.GetLanguageCount());
	}
	
	/// <summary>
	/// A scroll clears AllowSelect, so the first select event after it is ignored. Any select,
	/// ignored or not, turns selection back on for the next one.
	/// </summary>
	public void OnMemberSelect(ListMember member)
	{
		if(AllowSelect==true)
		{
			LanguageCard card=(LanguageCard) member;
			SettingWindow.Instance.SetLanguage(card.Code,card.CurrentCountry);
		}
		AllowSelect=true;
	}
}
