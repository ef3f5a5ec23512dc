/*
 * Fills the labels from MainController's tax figures each time the window is enabled, and sends a
 * collect request to the server only when CanCollect allows it, otherwise showing a wait message.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Taxes of the captured cities (computed by MainController.UpdateTaxes): amount ready, hourly
/// income, time to the next tax period; Collect takes them once the collect cooldown is over.
/// </summary>
public class TaxesWindow : MonoBehaviour
{
    /// <summary>
    /// Awake sets this with no null check, so the most recently woken window is the one referenced.
    /// </summary>
    public static TaxesWindow Instance;

    public Text AmountLabel, IncomeLabel, BestIncomeLabel, TimerLabel;
    public ColorBar Bar;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        UpdateWindow();
    }

    public void UpdateWindow()
    {
        // The int casts drop fractions, so 12.7 shows as 12.
        AmountLabel.text = ((int)MainController.CurrentTaxesAmount).ToString();
        IncomeLabel.text = ((int)MainController.TaxesPerHour).ToString();
        BestIncomeLabel.text = ((int)MainController.TaxesPerHourBest).ToString();
        TimerLabel.text = Interface.GetTimeSpan((int)MainController.SecondsToNextPeriod).ToString();
        Bar.SetProgress(MainController.TaxesProgress);
    }

    public bool CanCollect()
    {
        // Needs a whole unit ready and the cooldown passed since LastTaxTime; an amount of 0.9 is
        // refused.
        return MainController.CurrentTaxesAmount >= 1 && OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastTaxTime >= BalanceController.TaxesCooldown;
    }

    public void Collect()
    {
        if (!CanCollect())
        {
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, TextController.Instance.getText("msg.taxes.wait"));
            return;
        }
        ServerController.Instance.CollectTaxes();
        MainController.Instance.ResetTaxes();
    }

    public void Close()
    {
        Interface.Instance.CloseTaxesWindow();
    }
}
