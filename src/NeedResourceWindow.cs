using UnityEngine.UI;

/// <summary>
/// Shortfall window (code 5): what is missing and how much; Shop opens the resource shop.
/// </summary>
public class NeedResourceWindow : WarningWindow
{
    public Text CountLabel;
    public ResourceType Type;
    public int Count;

    void Start()
    {
        AutoHide = false;
    }

    public void SetInfo(string text, int count, ResourceType type)
    {
        SetText(text);
        Count = count;
        Type = type;
        CountLabel.text = count.ToString();
    }

    public void Shop()
    {
        CloseWindow();
        Interface.Instance.OpenResourceShop();
    }
}
