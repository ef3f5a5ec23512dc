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

    public void SetBattleResult(City city, int result)
    {
        bool win = result == 1;
        WinState.SetActive(win);
        LooseState.SetActive(!win);
        ResultLabel.text = TextController.Instance.getText(win ? "Label_Victory" : "Label_Defeat");
        CityName.text = TextController.Instance.getText(city.Name);
        GoldLabel.text = win ? city.RewardGold.ToString() : "0";
        CrystalsLabel.text = win ? city.RewardCrystals.ToString() : "0";
        ExpLabel.text = win ? city.RewardXP.ToString() : "0";
    }

    public void Close()
    {
        Interface.Instance.CloseCityResult();
    }
}
