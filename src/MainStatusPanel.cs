using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Status bar of the main screen: the player's name, level, glory and resources.
/// </summary>
public class MainStatusPanel : MonoBehaviour
{
    public static MainStatusPanel Instance;

    public Text NameLabel, LevelLabel, GloryLabel, GoldLabel, CrystalsLabel, DustLabel, QuestPointsLabel;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        UpdatePanel();
    }

    public void UpdatePanel()
    {
        Player p = Player.Instance;
        if (p == null)
            return;
        NameLabel.text = p.Name;
        LevelLabel.text = p.Level.ToString();
        GloryLabel.text = p.Glory.ToString();
        GoldLabel.text = p.Gold.ToString();
        CrystalsLabel.text = p.Crystals.ToString();
        DustLabel.text = p.MagicDust.ToString();
        QuestPointsLabel.text = p.QuestPoints + "/" + Player.MaxQuestPoints;
    }
}
