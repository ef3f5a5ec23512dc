using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The limited offer ("shares"): a main-screen button, shown while the player's offer is
/// available, opens the shares window with the offer's contents; Buy starts the store purchase.
/// </summary>
public class Stock : MonoBehaviour
{
    public static Stock Instance;

    public GameObject StockButton;
    public Text NameLabel, PriceLabel, GemsLabel, GoldLabel, DustLabel, HeroesLabel, TimerLabel;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ServerController.OnLoginFinished += UpdateButton;
    }

    public void UpdateButton()
    {
        StockButton.SetActive(OnlineBuffer.StockAvaliable && CurrentOffer() != null);
    }

    public void CloseButton()
    {
        StockButton.SetActive(false);
    }

    public stockData CurrentOffer()
    {
        OnlineBuffer.UserStock stock = OnlineBuffer.Instance.LastStock;
        if (stock == null)
            return null;
        return ServerController.Instance.StockData.Find(s => s.id == (int)stock.stockId);
    }

    public void Open()
    {
        Interface.Instance.OpenSharesWindow();
    }

    void OnEnable()
    {
        UpdateWindow();
    }

    public void UpdateWindow()
    {
        stockData offer = CurrentOffer();
        NameLabel.text = TextController.Instance.getText(offer.name);
        PriceLabel.text = offer.price.ToString();
        GemsLabel.text = offer.gems.ToString();
        GoldLabel.text = offer.gold.ToString();
        DustLabel.text = offer.magicDust.ToString();
        HeroesLabel.text = offer.heroCount.ToString();
        TimerLabel.text = Interface.GetTimeSpan(offer.startTime + offer.timeLenght - OnlineBuffer.ServerTime).ToString();
    }

    /// <summary>
    /// The offer's store product is the action item with the offer's id.
    /// </summary>
    public void Buy()
    {
        ShopController.Instance.BuyItem(ShopController.Instance.GetActionItem(OnlineBuffer.Instance.LastStock.stockId).packageName);
    }

    public void Close()
    {
        Interface.Instance.CloseSharesWindow();
    }
}
