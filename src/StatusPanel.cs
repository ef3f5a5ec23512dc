/*
 * Copies name, level and resources from Player into the labels each time the bar is enabled or
 * UpdatePanel is called. UpdatePanel is virtual, so subclasses can change what is shown.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Compact status bar shown over the open windows: level and resources.
/// </summary>
public class StatusPanel : MonoBehaviour
{
    public static StatusPanel Instance;

    public Text NameLabel, LevelLabel, GoldLabel, CrystalsLabel, DustLabel;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        UpdatePanel();
    }

    public virtual void UpdatePanel()
    {
        Player p = Player.Instance;
        // With no Player yet, the labels keep their previous text.
        if (p == null)
            return;
        NameLabel.text = p.Name;
        LevelLabel.text = p.Level.ToString();
        GoldLabel.text = p.Gold.ToString();
        CrystalsLabel.text = p.Crystals.ToString();
        DustLabel.text = p.MagicDust.ToString();
    }
}
