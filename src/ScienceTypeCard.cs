/*
 * Shows one science category card, locked or unlocked, and opens that category's screen when
 * pressed. The unlocked state is read from ScienceController each time the card is enabled and is
 * stored for Press and IsUnlocked. An unlocked card has a gold icon and shows the category name. A
 * locked card has a disabled background and shows the level it needs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScienceTypeCard : MonoBehaviour 
{
	public Image Back;
	public Image Icon;
	
	public ScienceType Science;
      
	public GameObject LockedState;
	public GameObject UnlockedState;
	
	public Text LevelLabel;
	public Text NameLabel;
	
	private bool Unlocked;

	void OnEnable () 
	{
		Unlocked=ScienceController.Instance.IsScienceUnlocked(Science);
		
		if(Unlocked==true)
		{
			Back.material = null;
			Icon.material = Storage.Instance.GoldMaterial1;
			UnlockedState.SetActive(true);
			LockedState.SetActive(false);
			NameLabel.text=ScienceController.Instance.GetScienceName(Science);
		}
		else
		{
			Back.material = Interface.Instance.DisabledMaterial;
			Icon.material = null;
			
			LockedState.SetActive(true);
			UnlockedState.SetActive(false);
			int level=ScienceController.Instance.GetScienceLevelLimit(Science);
			LevelLabel.text=level.ToString();
		}
	}
	
	/// <summary>
	/// Presses do nothing while the card is locked. Battle opens the spells screen, General the
	/// general screen, Heroes the skill screen and Stats the stat screen; any other type does
	/// nothing.
	/// </summary>
	public void Press ()
    {
		if(Unlocked==true)
		{
		if(Science==ScienceType.Battle)
		{
			ScienceSelect.Instance.PressScienceSpells();
		}
		else
		if(Science==ScienceType.General)
		{
			ScienceSelect.Instance.PressScienceGeneral();
		}
		else
		if(Science==ScienceType.Heroes)
		{
			ScienceSelect.Instance.PressScienceSkill();
		}
		else
		if(Science==ScienceType.Stats)
		{
			ScienceSelect.Instance.PressScienceStats();
		}
		}
    }
	
	public bool IsUnlocked()
	{
		return Unlocked;
	}

}
