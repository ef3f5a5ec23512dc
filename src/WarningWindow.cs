/*
 * Base message window identified by Code. While AutoHide is true, holding the left mouse button
 * closes it through Interface. The subclasses shown turn AutoHide off in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WarningWindow : MonoBehaviour {

    public int Code;
    public Text userInfoLabel;
    public bool AutoHide = true;
    
    // Use this for initialization
    void Start () 
    {
        
    }

    public void SetText(string m)
    {
        // An empty string leaves the current text. ReplaceDataText also ignores empty input, and
        // otherwise puts the localized rush warning label in front of the text.
        if(m.Length > 0)
        {
            userInfoLabel.text = m;
        }
    }

    public void ReplaceDataText(string addText)
    {
        if(addText.Length > 0)
        {
            userInfoLabel.text = TextController.Instance.getText("Label_WarningRush") + " "+ addText;
        }
    }

    void Update()   
    {
        // GetMouseButton is true on every frame the button is held, not only on the frame it is
        // pressed.
        if(AutoHide && Input.GetMouseButton(0))
        {
            Debug.Log("Close userInfo");         
            CloseWindow();
            
        }


    }

    public void CloseWindow()
    {
        Interface.Instance.CloseMessageWindow(Code);
    }
}
