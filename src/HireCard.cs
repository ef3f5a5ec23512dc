/*
 * One card in the scrolling hire list. It shows a hire type's name, search price and icon, greyed
 * out and with the required science name while locked. Its list Index picks both the hire data and
 * the icon, one-based for the icon. Selection and reset fade the card's background color.
 */
using UnityEngine.UI;
using UnityEngine;

public class HireCard : ListMember {

	public Text NameLabel;
	public Text QualityLevel;
	public Text SearchCost;
	public HireStat CurrentHire;
	public Image Icon;
	public Image Back;

	public GameObject LockedState;
	public GameObject UnlockedState;
	public Text NeedScienceLabel;

	bool Unlocked;

	public override void MakeSelected()
	{
		Image image = GetComponent<Image>();
		// Tweens to the window's SelectedColor over 0.3 s. MakeReset fades back to white over 0.1
		// s.
		GoTweenConfig tweenConfig = new GoTweenConfig().colorProp("color", HireWindow.Instance.SelectedColor, false);
		Go.to(image,0.3f,tweenConfig);
	}

	public override void SetType (int i)
	{
	}

	void Start()
	{
		// Icons are numbered from 1 while list indexes start at 0, so card 0 shows icon 1.
		int index = Index+1;
		Sprite s = Storage.Instance.GetHireIcon(index);
		if(s != null)
		{
			Icon.sprite = s;
			Icon.SetNativeSize();
		}
	}

	public override void MakeReset()
	{
		Image image = GetComponent<Image>();
		GoTweenConfig tweenConfig = new GoTweenConfig().colorProp("color", Color.white, false);
		Go.to(image,0.1f,tweenConfig);
	}

	public bool IsUnlocked()
	{
		return Unlocked;
	}

	/// <summary>
	/// When the index matches no hire type, nothing is shown or changed.
	/// </summary>
	public override void UpdateInfo ()
	{
		HireStat hs = BalanceController.Instance.GetHireByIndex(Index);
		CurrentHire = hs;
		if(CurrentHire!=null)
		{
			GeneralUpgrade upgrade = null;
			// upgrade is set to the one needed to unlock this hire type, when there is one.
			if (ScienceController.Instance.IsHireUnlocked((int)hs.ID, out upgrade))
			{
				Unlocked = true;
				Back.material = null;
				Icon.material = null;

				UnlockedState.SetActive(true);
				LockedState.SetActive(false);
			}
			else
			{
				Unlocked = false;
				// Locked cards use the shared disabled material on both the background and the
				// icon. Unlocked cards clear it.
				Back.material = Interface.Instance.DisabledMaterial;
				Icon.material = Interface.Instance.DisabledMaterial;

				UnlockedState.SetActive(false);
				LockedState.SetActive(true);

				// The science label is left unchanged when no required upgrade is returned.
				if(upgrade != null)
				{
					NeedScienceLabel.text = TextController.Instance.getText(upgrade.Name);
				}
			}
			
			SearchCost.text = ""+CurrentHire.SearchPrice;
			NameLabel.text = TextController.Instance.getText(CurrentHire.Name).ToUpper();

			
			QualityLevel.text = "Hire Type"+CurrentHire.ID;
		}
	}

}
