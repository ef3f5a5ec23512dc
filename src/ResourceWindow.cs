/*
 * Resource shop with five tabs. Each Set*Tab method shows its own panel and hides the other four,
 * then HighlightTab removes the disabled material from the chosen tab and applies it to the rest.
 * Every enable refreshes taxes and opens the package tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceWindow : MonoBehaviour
{
	public GameObject GoldPanel;
	public GameObject CrystalPanel;
	public GameObject PackagePanel;
	public GameObject HeroesPanel;
	public GameObject ChestPanel;

	public Image PackageTab;
	public Image GoldTab;
	public Image CrystalTab;
	public Image HeroesTab;
	public Image ChestTab;

    public void SetPackageTab()
    {
		CrystalPanel.SetActive (false);
		GoldPanel.SetActive (false);
		PackagePanel.SetActive (true);
		HeroesPanel.SetActive (false);
		ChestPanel.SetActive (false);
	    HighlightTab (1);
    }

	void OnEnable ()
	{
		// Taxes are updated on every opening, before any tab is shown.
		MainController.Instance.UpdateTaxes ();
		SetPackageTab ();
	}

	/// <summary>
	/// number selects 1 package, 2 gold, 3 crystal, 4 heroes or 5 chest. All five tabs get the
	/// disabled material first, so exactly one tab is cleared; any other number leaves all five
	/// disabled.
	/// </summary>
	public void HighlightTab (int number)
	{
		PackageTab.material = Interface.Instance.DisabledMaterial;
		HeroesTab.material = Interface.Instance.DisabledMaterial;
		GoldTab.material = Interface.Instance.DisabledMaterial;
		CrystalTab.material = Interface.Instance.DisabledMaterial;
		ChestTab.material = Interface.Instance.DisabledMaterial;
		switch (number)
		{
		case(1):
			PackageTab.material = null;
			break;
		case(2):
			GoldTab.material = null;
			break;
		case(3):
			CrystalTab.material = null;
			break;
		case(4):
			HeroesTab.material = null;
			break;
		case(5):
			ChestTab.material = null;
			break;
		}
	}

	public void SetGoldTab()
	{
		PackagePanel.SetActive (false);
		CrystalPanel.SetActive (false);
		GoldPanel.SetActive (true);
		HeroesPanel.SetActive (false);
		ChestPanel.SetActive (false);
		HighlightTab (2);
	}

	public void SetCrystalTab()
	{
		PackagePanel.SetActive (false);
		GoldPanel.SetActive (false);
		CrystalPanel.SetActive (true);
		HeroesPanel.SetActive (false);
		ChestPanel.SetActive (false);
		HighlightTab (3);
	}

	public void SetHeroesTab()
	{
		PackagePanel.SetActive (false);
		GoldPanel.SetActive (false);
		CrystalPanel.SetActive (false);
		HeroesPanel.SetActive (true);
		ChestPanel.SetActive (false);
		HighlightTab (4);
	}

	public void SetChestTab()
	{
		PackagePanel.SetActive (false);
		GoldPanel.SetActive (false);
		CrystalPanel.SetActive (false);
		HeroesPanel.SetActive (false);
		ChestPanel.SetActive (true);
		HighlightTab (5);
	}
    
	public void Close()
	{
		Interface.Instance.CloseResourceShop();
	}
}
