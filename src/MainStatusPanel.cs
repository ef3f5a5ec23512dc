using UnityEngine.UI;

/// <summary>
/// Status bar of the main screen: the status panel's values plus glory, quest points and the taxes ready.
/// </summary>
public class MainStatusPanel : StatusPanel
{
    public static new MainStatusPanel Instance;

    public Text GloryLabel, QuestPointsLabel, TaxesLabel;

    void Awake()
    {
        Instance = this;
    }

    public override void UpdatePanel()
    {
        base.UpdatePanel();
        Player p = Player.Instance;
        if (p == null)
            return;
        GloryLabel.text = p.Glory.ToString();
        QuestPointsLabel.text = p.QuestPoints + "/" + Player.MaxQuestPoints;
        TaxesLabel.text = ((int)MainController.CurrentTaxesAmount).ToString();
    }
}
