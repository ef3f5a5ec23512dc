/*
 * A class tab of the skill screen. Pressing it switches ScienceSkillListNew to the tab's
 * ClassType. A selected tab is 67 high with the selected sprite, and an unselected tab is 63 high
 * with the normal sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillTab : ButtonState {

	
	public Text TabText;
	private Image BackImage;
	public ScienceSkillListNew.UpgradeTypeNew ClassType;

	private bool selected;

	void Awake()
	{
		BackImage=GetComponent<Image>();
	}

	public void SetName(string text)
	{
		TabText.text=text;
	}
	
	/// <summary>
	/// PressTab already selects this tab through RefreshTabs, and Select then applies the same look
	/// again.
	/// </summary>
	public void Press()
    {
		ScienceSkillListNew.Instance.PressTab(ClassType);
		Select ();
    }
	
	public void Select()
	{
		RectTransform rect=GetComponent<RectTransform>();
		rect.SetHeight(67);
		GetComponent<Image>().sprite=selectedSprite;
		selected=true;
	}
	
	public void Unselect()
	{
		RectTransform rect=GetComponent<RectTransform>();
		rect.SetHeight(63);
		GetComponent<Image>().sprite=normalSprite;
	}
}
