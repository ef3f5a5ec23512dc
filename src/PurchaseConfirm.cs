using UnityEngine.UI;

/// <summary>
/// Confirmation of buying or selling a hero (window code 3): the hero and the price. Its buttons
/// belong to the window that opened it.
/// </summary>
public class PurchaseConfirm : WarningWindow
{
    public Text Message;
    public Text PriceLabel;

    void Start()
    {
        AutoHide = false;
    }

    public void SetInfo(string heroName, int price)
    {
        Message.text = heroName;
        PriceLabel.text = price.ToString();
    }
}
