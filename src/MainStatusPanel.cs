using UnityEngine.UI;

/// <summary>
/// Status bar of the main screen: the status panel's values plus glory and quest points.
/// </summary>
public class MainStatusPanel : StatusPanel
{
    public static new MainStatusPanel Instance;

    public Text GloryLabel, QuestPointsLabel;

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
    }
}
