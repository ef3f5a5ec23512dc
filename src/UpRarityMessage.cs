/*
 * Confirmation window for raising a hero's rarity. SetInfo stores the hero and shows the message,
 * the point price and the names of the current and next rarities. Buy uses the stored hero either
 * to send the rarity request or to show how many crystals are missing. The window stays open until
 * Buy succeeds or Close is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpRarityMessage : WarningWindow
{    
    public Text Message;
    public Text PriceLabel;
    Hero CurrentHero;

    public Text PrevRarity;
    public Text NextRarity;

    void Start () 
    {
        AutoHide = false;    
    }

    public void SetInfo(Hero hero, string message, int need_points)
    {
        CurrentHero = hero;
        Message.text = message;
        PriceLabel.text = need_points.ToString();

        RareBonus current = CurrentHero.RarityStats;
        PrevRarity.text = TextController.Instance.getText(current.RarityName);

        RareBonus next = CurrentHero.GetNextRarity();
        string text = TextController.Instance.getText(next.RarityName);
        
        NextRarity.text = text;       
    }

    public void Buy()
    {
        if(CurrentHero != null)
        {
            RareBonus next = CurrentHero.GetNextRarity();
            // Buy compares the player's crystals with the next rarity's Price. With 70 crystals
            // and a price of 100, the need window asks for 30.
            if(Player.Instance.Crystals >= next.Price)
            {
                ServerController.Instance.RarityUp(CurrentHero.ID);
                Interface.Instance.CloseMessageWindow((int)Enums.WindowCode.UpRarityMessage);
            }
            else
            {
                int diff = next.Price - Player.Instance.Crystals;
                Interface.Instance.ShowNeedResource(diff,ResourceType.Crystals);                
            }
        }
        else
        {
            // With no stored hero, a log entry is sent instead of a request.
            ServerController.Instance.SendLog(1,"Up Rarity: Current Hero null", false);
        }
    }

    public void Close()
    {
        Interface.Instance.CloseMessageWindow((int)Enums.WindowCode.UpRarityMessage);
    }


}
