/*
 * Confirmation window for using an item on a stat. SetInfo shows the message, the stat's localized
 * name and icon, and the bonus as a whole number with a plus sign.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UseConfirm : WarningWindow {
    public Text Message;
    public Text EffectLabel;
    public Text StatName;
    public Image StatIcon;

    void Start()
    {
        AutoHide = false;    
    }

    void Update()
    {
       
    }

    public void SetInfo(string message, int statID, float bonus)
    {
        Message.text = message;
        // The bonus is truncated toward zero, so 2.9 shows as +2.
        int result =  (int)bonus;        
        BasicStat current = BalanceController.Instance.GetStat(statID);        
        StatName.text = TextController.Instance.getText(current.Name);
        EffectLabel.text = "+"+result.ToString();

        Sprite icon = Storage.Instance.GetStatIcon(statID);
        StatIcon.sprite = icon;
        StatIcon.SetNativeSize();
    }

   
}
