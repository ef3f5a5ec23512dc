/*
 * On each enable, loads the description text stored under "Tutorial" + Code + ".Description", for
 * example "Tutorial3.Description". When Code is 1, it also replaces the <x> placeholder with the
 * Label_Ruler text.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Examples;

public class TutorialWindow : MonoBehaviour
{
    public int Code;
    public Text MessageText;

    void OnEnable()
    {
        if (MessageText != null)
        {
            string text_id = "Tutorial" + Code + ".Description";
            string text = TextController.Instance.getText(text_id);
            if (Code == 1)
            {
                string ruler = TextController.Instance.getText("Label_Ruler");
                text = text.Replace("<x>", ruler);
            }
            MessageText.text = text;
        }
    }
}
