using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result of a city battle (capture or revolt): the city, win or loss, and on a win the gold,
/// crystals and experience that the battle paid.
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
        Reward reward = MainController.BattleReward;
        GoldLabel.text = win ? reward.Gold.ToString() : "0";
        CrystalsLabel.text = win ? reward.Crystals.ToString() : "0";
        ExpLabel.text = win ? reward.Exp.ToString() : "0";
    }

    public void Close()
    {
        Interface.Instance.CloseCityResult();
    }
}
