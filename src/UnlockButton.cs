/*
 * Switches an unlock control between two looks. Ready to buy shows the price, the crystal icon and
 * the localized unlock text. Locked shows a disabled material and the localized need-level text
 * followed by the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockButton : MonoBehaviour 
{
	public Text UnlockText;
	public Image CrystalIcon;
	public Text PriceLabel;
	
	public Image Back;
	
	public void SetActive()
	{
		PriceLabel.gameObject.SetActive(true);
		CrystalIcon.gameObject.SetActive(true);
		Back.material=null;
		string text=TextController.Instance.getText("Button_Unlock");
		UnlockText.text=text;
		// The text sits at y 15.85, above the price. SetLocked centres it because the price is
		// hidden.
		UnlockText.transform.localPosition=new Vector2(0,15.85f);
	}
	
	public void SetLocked (int needlevel)
	{
		PriceLabel.gameObject.SetActive(false);
		CrystalIcon.gameObject.SetActive(false);
		Back.material=Interface.Instance.DisabledMaterial;
		string text=TextController.Instance.getText("Label_NeedLevel");
		UnlockText.text=text+" "+needlevel;
		UnlockText.transform.localPosition=new Vector2(0,0);
	}
}
