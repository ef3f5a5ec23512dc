using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result window of the non-city battles: win or loss, the battle kind, and the reward taken
/// (gold, crystals, experience, glory change and magic dust gained).
/// </summary>
public class VictoryWindow : MonoBehaviour
{
    public Text TitleLabel, TypeLabel, GoldLabel, CrystalsLabel, ExpLabel, GloryLabel, DustLabel;
    public GameObject WinState, LooseState;

    public void SetWindowType(BattleType type, bool isWin)
    {
        WinState.SetActive(isWin);
        LooseState.SetActive(!isWin);
        TitleLabel.text = TextController.Instance.getText(isWin ? "Label_Victory" : "Label_Defeat");
        TypeLabel.text = TextController.Instance.getText("Label_Battle" + type);
    }

    public void SetReward(Reward reward)
    {
        if (reward == null)
            reward = new Reward();
        GoldLabel.text = reward.Gold.ToString();
        CrystalsLabel.text = reward.Crystals.ToString();
        ExpLabel.text = reward.Exp.ToString();
        GloryLabel.text = ((int)reward.Glory >= 0 ? "+" : "") + reward.Glory;
        DustLabel.text = ((int)Player.Instance.MagicDust - (int)reward.PrevMagicDust).ToString();
    }

    public void ShowReport()
    {
        Interface.Instance.ShowReportWindow();
    }

    public void Close()
    {
        Interface.Instance.CloseResultWindow();
    }
}
