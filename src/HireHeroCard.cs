/*
 * Card for one hire candidate. It shows the hero's model, stats, rarity and price, and starts a
 * purchase when pressed. SetHero has to be called before UpdateWindow, and the profile scale is
 * set before each profile update.
 */
using UnityEngine;
using UnityEngine.UI;

public class HireHeroCard : MonoBehaviour {
	
	public Text RareLabel;
	public Text PriceLabel;
	public Text STRLabel;
	public Text AGLabel;
	public Text INTLabel;
	public Text SPEEDLabel;
	public Text ATKLabel;
	public Text LevelLabel;
	
	Vector3 HeroScale = new Vector3(0.55f, 0.55f, 1);
	public Hero CurrentHero;
	public HeroProfile ProfileObject;
	int price;

	
	void Start () {
		
	}
	
	void Update () {
	
	}
	
	public void SetHero(Hero myHero)
	{
		CurrentHero = myHero;
	}

	public void UpdateWindow()
	{
		if(CurrentHero != null)
		{
			ProfileObject.SetScale(HeroScale);
			ProfileObject.UpdateProfile(CurrentHero.BasicClass,CurrentHero.HeroSubClass, Enums.ProfileType.Dynamic, (CurrentHero.RareLevel >= 4));
			LevelLabel.text = ""+CurrentHero.Level;
			STRLabel.text = ""+CurrentHero.Strength;
			AGLabel.text = ""+CurrentHero.Agility;
			INTLabel.text = ""+CurrentHero.Intellect;
			SPEEDLabel.text = ""+CurrentHero.Speed;
			ATKLabel.text = ""+CurrentHero.AttackPower;
			RareLabel.text = TextController.Instance.getRarityText(CurrentHero.RareLevel).ToUpper() ;
			RareLabel.color = Interface.Instance.GetColor(CurrentHero.RareLevel);
			
			// Stores the price as an int. BuyHero reads HirePrice again rather than using this
			// copy.
			price = (int)CurrentHero.HirePrice;
			PriceLabel.text = ""+price;
		}
	}
	
	
	public void BuyHero()
	{
		if(CurrentHero != null)
		{
			// With enough gold it hands the hero to the result window for confirmation. Otherwise
			// it shows the shortfall, for example a price of 500 with 320 gold gives 180.
			if((int)CurrentHero.HirePrice <= (int)Player.Instance.Gold)
			{
				HireResultWindow.Instance.PressCard(CurrentHero, (int)CurrentHero.HirePrice);
			}
			else
			{
				Interface.Instance.ShowNeedResource((int)CurrentHero.HirePrice - (int)Player.Instance.Gold, ResourceType.Gold);
			}
				
		}
	}
}
