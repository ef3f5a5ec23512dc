/*
 * Fills and toggles a help panel from localized text. Each dataForTranslate entry pairs a target
 * Text with a key prefix and a line count. textConstruct fetches lines key.1 to key.N, and
 * Interpreter bolds each one up to its first period. openWindow shows the panel and records the
 * index so that closeWindows hides the same target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

public class HelpWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject helpWindow;
    private Image background;
    public static HelpWindow Instance;
    private int currentOpenWindow;

    [System.Serializable]
    public class translateData
    {
        public string Name;
        public Text infoWindows;
        public string key;
        public int wordCount;
    }

    [SerializeField]
    private List<translateData> dataForTranslate = new List<translateData>();

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        background = this.gameObject.GetComponent<Image>();
    }

    /// <summary>
    /// For example, "Move. Tap twice" becomes "&lt;b&gt;- Move&lt;/b&gt;. Tap twice"; text with no
    /// period makes Insert get index -1 and throw, so the original text is returned.
    /// </summary>
    public string Interpreter(string text)
    {
        string result = text;

        try{

            result = result.Insert(result.IndexOf('.'), "</b>").Insert(0, "<b>- ");

            return result;
        }
        catch(Exception)
        {
            return text;
        }
    }

    public void openWindow(int index)
    {
        Text Screen = dataForTranslate[index].infoWindows;



        Screen.text = textConstruct(index).ToString();

        activeSelf(true);

        Screen.gameObject.SetActive(true);

        currentOpenWindow = index;

    }

    public StringBuilder textConstruct(int index)
    {
        StringBuilder resultText = new StringBuilder();
        // The count is inclusive and 1-based: key "help" with wordCount 3 reads help.1, help.2 and
        // help.3, and a count of 0 yields empty text.
        for (int i = 1; i <= dataForTranslate[index].wordCount; i++)
        {
            resultText.Append(Interpreter(TextController.Instance.getText(dataForTranslate[index].key + "." + i)) + "\n\n"); 
        }
        return resultText;
    }

    public void closeWindows()
    {
        activeSelf(false);
        // Relies on openWindow having set currentOpenWindow to a valid entry first.
        dataForTranslate[currentOpenWindow].infoWindows.gameObject.SetActive(false);
        currentOpenWindow = -1;

    }

    public void activeSelf(bool status)
    {
        
        helpWindow.SetActive(status);
        // background is fetched in Start, so this needs Start to have run.
        background.enabled = status;
    }

}
