/*
 * Shows one hero on a team-screen card (portrait, name, level and four stats) and passes taps to
 * the TeamManager singleton. SetHero only stores the hero, so UpdateWindow has to run after it to
 * refresh the labels, profile and border. OnPress keeps a local opened flag and compares it
 * against TeamManager's current hero to decide between opening the action buttons, using the hero,
 * or closing. CheckUsability, SetUseSelect and SetNormal only recolour BackImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardHeroTeam : MonoBehaviour {

    public Text NameLabel;
    public Text LvlLabel;
    public Text STRLabel;
    public Text AGLabel;
    public Text INTLabel;
    public Text SpeedLabel;


    public Hero CurrentHero;

    public bool opened;
    public Image BackImage;
    public Image Border;

    public HeroProfile ProfileObject;

    /// <summary>
    /// Half size on both screen axes. UpdateWindow applies it to the profile before every refresh.
    /// </summary>
    Vector3 HeroScale = new Vector3(0.5f, 0.5f, 1f);

    // Use this for initialization
    void Start () {
	
	}

    /// <summary>
    /// An upgraded hero always gets UpgradedColor. Otherwise the card goes back to white only when
    /// it is not the picked hero, so the picked card keeps whatever colour it already had.
    /// </summary>
    public void CheckUsability(int pickedHeroID) {
		if (CurrentHero != null) {
			if (CurrentHero.ConsumeUpgraded) {
				BackImage.color = TeamManager.Instance.UpgradedColor;
			} else {
				if (pickedHeroID != CurrentHero.ID) {
					BackImage.color = Color.white;
				}
			}
		}
    }

    public void UpdateWindow() {
        if (CurrentHero != null) {

            ProfileObject.SetScale(HeroScale);
            // The last argument is true for rare level 4 and above.
            ProfileObject.UpdateProfile(CurrentHero, Enums.ProfileType.Dynamic, (CurrentHero.RareLevel >= 4));
            NameLabel.text = CurrentHero.FullName;
            LvlLabel.text = CurrentHero.Level.ToString();
            STRLabel.text = CurrentHero.Strength.ToString();
            AGLabel.text = CurrentHero.Agility.ToString();
            INTLabel.text = CurrentHero.Intellect.ToString();
            SpeedLabel.text = CurrentHero.Speed.ToString();

            // The border sprite reflects the hero's chosen flag, and both sprites come from
            // TeamManager.
            if (CurrentHero.isChoosen) {
                Border.sprite = TeamManager.Instance.SpriteSelected;
            } else {
                Border.sprite = TeamManager.Instance.SpriteNormal;
            }
        }
    }

    public void SetHero(Hero hero) {
        CurrentHero = hero;
    }

    public void OnPress() {
        if (CurrentHero != null) {
            // Tapping a card whose hero is not TeamManager's current hero resets opened. This way
            // the first tap on a different card always opens it, even if this card was left open
            // earlier.
            if (CurrentHero != TeamManager.Instance.CurrrentHero) {
                opened = false;
            }
            
            if (!opened) {
                TeamManager.Instance.SetCurrentCard(this);
                
                // While StartHeroUse is set, a tap uses the hero directly and opened stays false,
                // so each later tap uses the hero again instead of toggling.
                if (!TeamManager.Instance.StartHeroUse) {
                    TeamManager.Instance.SetCurrentHero(CurrentHero);
                    TeamManager.Instance.ShowButtons();
                    opened = true;
                } else {
					TeamManager.Instance.UseCurrentHero (CurrentHero);
                }
            } else {
                // A second tap on the open card closes the buttons and clears the flag.
                opened = false;
                TeamManager.Instance.CloseButtons();
            }
        }
    }

    public void SetUseSelect() {
        if (BackImage != null) {
            BackImage.color = TeamManager.Instance.UseSelectColor;
        }
    }

    public void SetNormal() {
        if (BackImage != null) {
            BackImage.color = Color.white;
        }
    }

    public void HideCard() {
		gameObject.SetActive (false);
    }

	public void ShowCard(){
		gameObject.SetActive (true);
	}
}
