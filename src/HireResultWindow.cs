/*
 * Lists up to four buffered hire candidates on cards and runs the purchase confirmation. A card
 * press calls PressCard, which stores the hero and price and opens the confirm message. Confirm
 * checks the gold again and then sends the purchase. Enabling the window reloads the list,
 * refreshes the cards and hides any open confirmation.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class HireResultWindow : MonoBehaviour {
	
	public static HireResultWindow Instance;
	
	Hero CurrentHero;
	int CurrentPrice;

	/// <summary>
	/// Four cards, paired by position with the first four heroes in HeroesList.
	/// </summary>
	public HireHeroCard[] CardArray = new HireHeroCard[4];
	public List<Hero> HeroesList = new List<Hero>();
	
	void Awake()
	{
		if(Instance == null)
			Instance = this;
	}


	void OnEnable()
	{
		LoadHeroes();
		UpdateWindow();
		CloseConfirm();
	}



	public void LoadHeroes()
	{
		// Keeps the previous list when the buffer is missing or empty.
		if(OnlineBuffer.Instance != null && OnlineBuffer.Instance.HireHeroesList.Count > 0)
		{
			HeroesList = OnlineBuffer.Instance.HireHeroesList;
		}
	}
	
	public void UpdateWindow()
	{		
		int i = 0;
		foreach(HireHeroCard hhc in CardArray)
		{
			// A null entry leaves its card showing the last hero it was given.
			if(HeroesList[i] != null)
			{
				Hero h = HeroesList[i];
				hhc.SetHero(h);
				hhc.UpdateWindow();
			}
			i++;
		}
	}
	
	public void PressCard(Hero h, int price)
	{
		CurrentHero = h;
		CurrentPrice = price;
		ShowConfirm();
	}

	public void CloseWindow()
	{
		Interface.Instance.closeHireResult();
		Interface.Instance.CloseMessageWindow(MessageType.PurchaseConfirm);
	}

	

	public void ShowConfirm()
	{
		PurchaseConfirm pc = (PurchaseConfirm)Interface.Instance.GetMessageWindow(MessageType.PurchaseConfirm);
		pc.SetInfo(CurrentHero.FullName, CurrentPrice);
		Interface.Instance.ShowMessageWindow(pc);
	}

	public void CloseConfirm()
	{
		Interface.Instance.CloseMessageWindow(MessageType.PurchaseConfirm);
	}

	public void Confirm()
	{
		
		// Rechecks the stored hero, a positive price and the player's gold, since the gold may
		// have changed while the confirmation was open.
		if(CurrentHero != null && CurrentPrice > 0 && (int)CurrentHero.HirePrice <= (int)Player.Instance.Gold)
		{
			Interface.Instance.SetHireState(0);
			ServerController.Instance.BuyHireHero(CurrentHero.ID);
			Interface.Instance.closeHireResult();
			CloseConfirm();
			// Completes tutorial step 10 when the purchase happens during that step.
			if(TutorialController.InProgress && TutorialController.Step == 10)
			{
				TutorialController.Instance.FinishStep(10);
			}
		}
	}

	/// <summary>
	/// Resets the hire state, closes this window, abandons the current hire on the server and
	/// reopens the hire-type list.
	/// </summary>
	public void NewHire()
	{
		Interface.Instance.SetHireState(0);
		CloseWindow();
		ServerController.Instance.AbandonHire();
		Interface.Instance.openHireWindow();
	}

	public void Cancel()
	{
		CloseConfirm();
		CurrentHero = null;
	}
}
