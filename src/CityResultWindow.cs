using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result of a city battle (capture or revolt): the city, win or loss, and on a win the city's
/// gold, crystal and experience reward.
/// </summary>
public class CityResultWindow : MonoBehaviour
{
    public Text CityName, ResultLabel, GoldLabel, CrystalsLabel, ExpLabel;
    public GameObject WinState, LooseState;
    public City CurrentCity;
    public int Result;

    public void SetBattleResult(City city, int result)
    {
        CurrentCity = city;
        Result = result;
        bool win = result == 1;
        WinState.SetActive(win);
        LooseState.SetActive(!win);
        ResultLabel.text = TextController.Instance.getText(win ? "Label_Victory" : "Label_Defeat");
        CityName.text = city != null ? TextController.Instance.getText(city.Name) : string.Empty;
        GoldLabel.text = win && city != null ? city.RewardGold.ToString() : "0";
        CrystalsLabel.text = win && city != null ? city.RewardCrystals.ToString() : "0";
        ExpLabel.text = win && city != null ? city.RewardXP.ToString() : "0";
    }

    public void Close()
    {
        Interface.Instance.CloseCityResult();
    }
}
