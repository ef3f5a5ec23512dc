/*
 * Shows one skill icon inside a skill card or the detail panel. SetState maps 0 to the disabled
 * look, 1 to the selected look and any other value to the normal look, and only state 1 marks the
 * button Selected. SetSkill picks the icon by skill ID and a material from ScienceSkillListNew by
 * the static CurrentTree: ClassNMat when masked, ClassNMatSelect otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillButton : ButtonState
{
	public Image Icon;
	public SkillUpgrade CurrentSkill;
	
	public bool Selected;
	
	private bool loaded;

	public void SetState(int state)
	{
		if(state==0)
		{
		GetComponent<Image>().sprite=disabledSprite;
		Selected=false;
		}
		else
		if(state==1)
		{
		GetComponent<Image>().sprite=selectedSprite;
		Selected=true;
		}
		else
		{
		GetComponent<Image>().sprite=normalSprite;
		Selected=false;
		}
	}
	
	public void SetSkill(SkillUpgrade skill,bool masked)
	{
		CurrentSkill=skill;
		Sprite icon=Storage.Instance.GetSkillIcon((int)skill.ID);
		
		// If there is no icon for the skill ID, the image and material are left as they were.
		if(icon!=null)
		{
			Icon.sprite=icon;
			Icon.SetNativeSize();
			
			// A CurrentTree outside 1 to 5 leaves the material unchanged.
			int type=ScienceSkillListNew.CurrentTree;
			
			if(masked==true)
			{
				if(type==1)
				{
					Icon.material=ScienceSkillListNew.Instance.Class1Mat;
				}
				else
				if(type==2)
				{
					Icon.material=ScienceSkillListNew.Instance.Class2Mat;
				}
				else
				if(type==3)
				{
					Icon.material=ScienceSkillListNew.Instance.Class3Mat;
				}
				else
				if(type==4)
				{
					Icon.material=ScienceSkillListNew.Instance.Class4Mat;
				}
				else
				if(type==5)
				{
					Icon.material=ScienceSkillListNew.Instance.Class5Mat;
				}
			}
			else
			{
				if(type==1)
				{
					Icon.material=ScienceSkillListNew.Instance.Class1MatSelect;
				}
				else
				if(type==2)
				{
					Icon.material=ScienceSkillListNew.Instance.Class2MatSelect;
				}
				else
				if(type==3)
				{
					Icon.material=ScienceSkillListNew.Instance.Class3MatSelect;
				}
				else
				if(type==4)
				{
					Icon.material=ScienceSkillListNew.Instance.Class4MatSelect;
				}
				else
				if(type==5)
				{
					Icon.material=ScienceSkillListNew.Instance.Class5MatSelect;
				}
			}
		}
		loaded=true;
	}
	
	
	/// <summary>
	/// A click is forwarded to the screen, which asks the server only for skills not yet upgraded.
	/// </summary>
	public void press ()
    {
		ScienceSkillListNew.Instance.pressOnSkill(this);
	}
}
