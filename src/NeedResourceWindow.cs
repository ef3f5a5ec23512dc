using UnityEngine.UI;

/// <summary>
/// Shortfall window (code 5): what is missing and how much; Shop opens the resource shop.
/// </summary>
public class NeedResourceWindow : WarningWindow
{
    public Text CountLabel;

    void Start()
    {
        AutoHide = false;
    }

    public void SetInfo(string text, int count, ResourceType type)
    {
        SetText(text);
        CountLabel.text = count.ToString();
    }

    public void Shop()
    {
        CloseWindow();
        Interface.Instance.OpenResourceShop();
    }
}
