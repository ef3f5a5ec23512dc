/*
 * Holds one card of the skill tree: two skills shown as an upper and a lower button, an unlock
 * control and check marks. ScienceSkillListNew fills it with setSkills, SetNext and
 * setState(opened, up, down). UpdateInfo then marks an already upgraded skill as chosen. Selecting
 * the card calls the screen with its Index and restyles the background.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SkillCard : MonoBehaviour 
{
	/// <summary>
	/// After a refill, this is the card's zero-based position in the screen's list, which
	/// pressOnCard uses to find it.
	/// </summary>
	public int Index;
	
	public Image BackImage;
	
	public SkillButton ButtonUP;
	public SkillButton ButtonDown;
	public Image CheckIcon;
	public Image CheckMark;
	
	public Image UpSelect;
	public Image DownSelect;
	
	public SkillUpgrade skill1;
	public SkillUpgrade skill2;
	
	public GameObject UnlockButton;
	
	public Text UnlockPrice;	
	
	public bool Opened;
	
	public bool Next;

	/// <summary>
	/// Matches the skill ID against the skills on the two buttons. An ID that matches neither
	/// leaves the card unchanged.
	/// </summary>
	public void SelectSkill(SkillUpgrade skill)
	{
		if((int)skill.ID==(int)ButtonUP.CurrentSkill.ID)
		{
		Debug.Log ("SetState UP");
		setState(Opened,1);
		}
		else
		if((int)skill.ID==(int)ButtonDown.CurrentSkill.ID)
		{
		Debug.Log ("SetState Down");
		setState(Opened,2);
		}
	}

	/// <summary>
	/// Maps 1 to the upper skill chosen, 2 to the lower skill and 0 to none. Any other number
	/// changes nothing except clearing Next.
	/// </summary>
	public void setState(bool opened, int number)
	{
		// Clearing Next means a closed card set this way shows no unlock button.
		Next=false;
		if(number==1)
		{
			setState(opened,true,false);
		}
		else
		if(number==2)
		{
			setState(opened,false,true);
		}
		else
		if(number==0)
		{
			setState(opened,false,false);
		}
	}
	
	public void SetNext(bool value)
	{
		Next=value;
	}
	
	public bool[] getState()
	{
		return new bool[]{ButtonUP.Selected,ButtonDown.Selected};
	}
	
	public void setSkills(SkillUpgrade skill1,SkillUpgrade skill2)
	{
		ButtonUP.SetSkill(skill1,true);
		ButtonDown.SetSkill(skill2,true);
		this.skill1=skill1;
		this.skill2=skill2;
		
		if(skill1!=null)
		UnlockPrice.text="-"+skill1.Price;
	}
	
	/// <summary>
	/// A closed card disables both buttons and shows the unlock button only if Next is set. An
	/// opened card hides the unlock button and gives the chosen skill state 1 and the other state
	/// 2. If both flags are true, the upper skill wins.
	/// </summary>
	public void setState(bool opened,bool value1, bool value2)
	{
		Opened=opened;
		if(opened==false)
		{

			ButtonUP.SetState(0);
			ButtonDown.SetState(0);
			
			UpSelect.gameObject.SetActive(false);
			DownSelect.gameObject.SetActive(false);
			
			if(Next==true)
			{
			UnlockButton.gameObject.SetActive(true);
				// The unlock button is live once the player's level reaches the first skill's
				// NeedLevel. Otherwise it shows the level needed.
				if(Player.Instance.Level>=skill1.NeedLevel)
				UnlockButton.GetComponent<UnlockButton>().SetActive();
				else
				UnlockButton.GetComponent<UnlockButton>().SetLocked(skill1.NeedLevel);
			}
			else
			{
				UnlockButton.gameObject.SetActive(false);
			}
		}
		else
		{
			UnlockButton.gameObject.SetActive(false);
			if(value1==true)
			{
			ButtonUP.SetState(1);
			ButtonDown.SetState(2);
			
			DownSelect.gameObject.SetActive(false);
			UpSelect.gameObject.SetActive(true);
			}
			else
			if(value2==true)
			{
			ButtonUP.SetState(2);
			ButtonDown.SetState(1);
			
			UpSelect.gameObject.SetActive(false);
			DownSelect.gameObject.SetActive(true);
			}
			else
			{
			ButtonUP.SetState(2);
			ButtonDown.SetState(2);
			
			UpSelect.gameObject.SetActive(false);
			DownSelect.gameObject.SetActive(false);
			}	
		}
		
		// Check icon rules: an opened card with a chosen skill uses the selected sprite, and
		// CheckMark shows only if either skill is upgraded. An opened card with no choice uses the
		// normal sprite. A closed card uses the disabled sprite, and the next card hides the icon.
		if(opened==true && (value1==true || value2==true))
		{
			CheckIcon.sprite=CheckIcon.GetComponent<ButtonState>().selectedSprite;
			CheckIcon.gameObject.SetActive(true);
			
			if(skill1.Upgraded==true || skill2.Upgraded==true)
			{
			CheckMark.gameObject.SetActive(true);
			}
			else
			{
			CheckMark.gameObject.SetActive(false);
			
			}
		}
		else
		{
			CheckMark.gameObject.SetActive(false);
			
			if(opened==false)
			{
				if(Next==true)
				{
				CheckIcon.gameObject.SetActive(false);
				}
				else
				{
				CheckIcon.sprite=CheckIcon.GetComponent<ButtonState>().disabledSprite;
				CheckIcon.gameObject.SetActive(true);
				}
			}
			else
			{
				CheckIcon.sprite=CheckIcon.GetComponent<ButtonState>().normalSprite;
				CheckIcon.gameObject.SetActive(true);
			}
		}		
	}
	
	/// <summary>
	/// pressOnCard runs first and calls UpdateInfo on every card, which resets the backgrounds. The
	/// selected background is set afterwards so it stays: selectedSprite for closed cards,
	/// normalAlternative2 for opened ones.
	/// </summary>
	public void MakeSelected()
	{
		ScienceSkillListNew.Instance.pressOnCard(Index);
		
		if(BackImage!=null)
		{
			if(Opened==false)
			{
				BackImage.sprite=GetComponent<ButtonState>().selectedSprite;
			}
			else
			{
				BackImage.sprite=GetComponent<ButtonState>().normalAlternative2;
			}
		}
	}
	
	public void MakeReset()
	{
		if(BackImage!=null)
		{
		SetType(0);
		}
	}
	
	/// <summary>
	/// Only type 0 is handled: normalAlternative for an opened card, disabledSprite for a closed
	/// one.
	/// </summary>
	public void SetType(int i)
	{
		if(i==0)
		{
			if(Opened==true)
			{
			BackImage.sprite=GetComponent<ButtonState>().normalAlternative;
			}
			else
			{
			BackImage.sprite=GetComponent<ButtonState>().disabledSprite;
			}
		}
	}
	
	/// <summary>
	/// If both skills are upgraded, the upper one is marked. If neither is, the card keeps its
	/// current state.
	/// </summary>
	public void UpdateInfo()
	{
		MakeReset();
		if(skill1!=null && skill2!=null)
		{
			if(skill1.Upgraded==true)
			{
			setState(true,1);
			}
			else
			if(skill2.Upgraded==true)
			{
			setState(true,2);
			}
		}
	}
	
	public void BuyCard()
	{
		ScienceSkillListNew.Instance.Unlock(this);
	}
}
