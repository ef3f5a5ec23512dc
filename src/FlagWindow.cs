/*
 * Lets the player pick a hero flag from ten buttons, starting at flag 1 each time it opens, and
 * stores the choice when Next is pressed.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Collections.Generic;

public class FlagWindow : MonoBehaviour {

	
	public GameObject SelectImage;

	public List<Button> ButtonList = new List<Button>();

	private int SelectedFlag = 1;


	// Use this for initialization
	void Start ()
	{
		SetFlag(1);
	}

	void OnEnable()
	{
		SetFlag(1);
	}

	public void SetFlag( int i )
	{
		SelectedFlag = i;
		UpdateWindow();
	}

	public void UpdateWindow()
	{
		// Flag n uses ButtonList[n-1]; values outside 1 to 10 leave the highlight where it is.
		if ( SelectedFlag >= 1 && SelectedFlag <= 10 )
		{
			if ( SelectImage != null )
			{
				Button selected = ButtonList[SelectedFlag-1];
				SelectImage.transform.position = selected.transform.position;
			}
		}
	}

	
	public void Next()
	{
		Interface.Instance.CloseFlagWindow();
		Player.Instance.setHeroFlag(SelectedFlag);
		Debug.Log("Selected" + SelectedFlag);

		// A missing key reads as 0, so a first run starts the tutorial.
		int tutProgress = PlayerPrefs.GetInt("TutorialProgress",0);

		if ( tutProgress == 0 )
		{
			TutorialController.Instance.StartTutorial();
		}

	}
	
	public void Prev()
	{
	
	}
}
