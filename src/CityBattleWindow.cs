/*
 * Shows the selected city's capture window and starts a capture or riot event when the player
 * attacks. UpdateWindow copies WorldController's current city into the labels and loads its NPC
 * heroes to get a difficulty value. Attack uses that stored difficulty and the city status. An
 * attack on the city whose ID equals the last island ID first shows confirmation window 9.
 * ConfirmAttack sets the confirmed flag and calls Attack again to get past that prompt.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CityBattleWindow : MonoBehaviour {

	public static CityBattleWindow Instance;

	public SpriteBar DifficultyBar;





	public Text CityName;
	public Text CityDesc;
	public Text GoldLabel;
	public Text ExpLabel;
	public Text RewardGold;
	public Text RewardCrystal;
    public Text AttackPriceLabel;


	public Text WindowTitle;

	private City CurrentCity;

	public GameObject SiegeButton;
	public GameObject AttackPrice;

	public ImageSwitcher CitySwitcher;

	private float Difficulty;

	private bool confirmed;

	void Awake() {
		// The first instance to wake keeps the static reference, and later ones do not replace it.
		if (Instance == null) {
			Instance = this;
		}
	}

	public void OnEnable() {
		// Clearing confirmed on each open makes the capital prompt appear again.
		confirmed = false;
		UpdateWindow();
	}

	public void Next() {
	
	}

	public void Prev() {

	}

	public void ConfirmAttack() {
		confirmed = true;
		// Closes window 9, the same code Attack used to show the capital prompt, then retries with
		// confirmed set.
		Interface.Instance.CloseMessageWindow(9);
		Attack ();
		Interface.Instance.CloseAllWindows();
	}

	public void CancelAttack() {
		confirmed = false;
		Interface.Instance.CloseMessageWindow(9);
	}

	public void Attack() {
		// A difficulty below 1 is treated as bad city data and only shows an error.
		if (Difficulty >= 1f) {
			if (CurrentCity.ID == WorldController.Instance.GetLastIslandID() && !confirmed) {
				// player try attack capital
				string message = TextController.Instance.getText("msg.capital");
				Interface.Instance.ShowMessageWindow(9, message);
				return;
			}
			confirmed = true;
			if (CurrentCity.Status == BuildingStatus.Avaliable) {

                try
                {
                    if (Player.Instance.Gold >= CurrentCity.OccupationPrice)
                    {
                        BattleController.Instance.SetCapturedCity((int)CurrentCity.ID);
                        ServerController.Instance.StartCityCapture((int)CurrentCity.ID, CurrentCity.GetNPCStatSum());
                        Dictionary<string, string> StartingData = new Dictionary<string, string>();
                        StartingData.Add("city_id", "" + CurrentCity.ID);
                        StartingData.Add("difficulty", "" + Difficulty);
                        Close();
                    }
                    else {
                        // Shows how much gold is missing. For example, a price of 500 with 320
                        // gold gives 180.
                        int Delta = CurrentCity.OccupationPrice - Player.Instance.Gold;
                        Interface.Instance.ShowNeedResource(Delta, ResourceType.Gold);
                    }
                }
                catch (System.Exception exception)
                {
                    // Any exception during the capture start is sent to the server log instead of
                    // being thrown.
                    ServerController.Instance.SendLog(1, "Exception on City " + CurrentCity.ID + " attack start: " + exception, false);
                }
			} else if (CurrentCity.Status == BuildingStatus.Riot) {
				ServerController.Instance.StartRiotEvent((int)CurrentCity.ID);
				Close();
			} else {


			}
		} else {
			Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, "Error in city data:" + CurrentCity.ID);
		}
	}

	public void Close() {
		Interface.Instance.CloseCityWindow();
	}

	public void UpdateWindow() {
		if (WorldController.Instance.CurrentCity != null) {
			CurrentCity = WorldController.Instance.CurrentCity;
			if (CitySwitcher != null) {
				// CityType is 1-based while switcher states start at 0, so type 1 shows state 0.
				CitySwitcher.SetState ((int)CurrentCity.CityType - 1);
			}
			string title = "CAPTURE CITY";
			WindowTitle.text = title.ToUpper();
			string name = TextController.Instance.getText (CurrentCity.Name);
			CityName.text = name.ToUpper ();
			string description = TextController.Instance.getText (CurrentCity.Description);
			// Both the "<x>" and "XXX" placeholders are replaced with the localized city name.
			description = description.Replace ("<x>", name);
			description = description.Replace ("XXX", name);
			CityDesc.text = description;
			GoldLabel.text = CurrentCity.GoldIncome.ToString ();
			ExpLabel.text = CurrentCity.RewardXP.ToString ();
			RewardGold.text = CurrentCity.RewardGold.ToString ();
			RewardCrystal.text = CurrentCity.RewardCrystals.ToString ();
			AttackPriceLabel.text = CurrentCity.OccupationPrice.ToString ();
			// The siege button and price appear only for cities that Attack can act on.
			if (CurrentCity.Status == BuildingStatus.Avaliable ||
				CurrentCity.Status == BuildingStatus.Riot) {
				SiegeButton.SetActive (true);
				AttackPrice.SetActive (true);
			} else {
				SiegeButton.SetActive (false);
				AttackPrice.SetActive (false);
			}

			// NPC heroes must be loaded before GetDifficultyValue is read.
			OnlineBuffer.Instance.LoadNPCHeroes (CurrentCity.NPCList, false);
			float difficulty = OnlineBuffer.Instance.GetDifficultyValue ();
			Difficulty = difficulty;
			// The float is kept for Attack's check, while the bar gets the truncated int, so 2.7
			// shows as 2.
			DifficultyBar.SetProgress ((int)difficulty);
		}
	}

}
