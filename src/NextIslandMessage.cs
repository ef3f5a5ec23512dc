/*
 * Message window that announces the next island, plays the NewIsland sound each time it is enabled
 * and stays open until one of its buttons closes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NextIslandMessage : WarningWindow {
    
    public Text Label;

    void Start()
    {
        AutoHide = false;    
    }

    public void SetInfo(string message)
    {
        Label.text = message;
    }

    void OnEnable()
    {
        SoundController.Instance.PlaySound("NewIsland");
    }

    /// <summary>
    /// Closes this window first, then asks the map controller to move on.
    /// </summary>
    public void Go()
    {
        Close();
		MapController.Instance.NextIsland();
    }    

    public void Close()
    {
        Interface.Instance.CloseMessageWindow((int)Enums.WindowCode.NextIslandMessage);
    }

   
}
