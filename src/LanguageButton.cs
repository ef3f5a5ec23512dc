/*
 * When enabled, moves the settings window's glow highlight onto this button if LangCode matches
 * the current language.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour {

	public int LangCode;

	void Start () {
	
	}

    void OnEnable()
    {
        if (MainController.CurrentLanguage == LangCode)
        {
            ShowSelect();
        }
    }

	public void ShowSelect()
	{

		SettingWindow.Instance.GlowRect.transform.localPosition = transform.localPosition;
	}

}
