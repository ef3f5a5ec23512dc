/*
 * Switches a checkbox between the checked and unchecked looks by toggling the check mark and
 * swapping the background sprite.
 */
using UnityEngine;

using UnityEngine.UI;

public class Checkbox : MonoBehaviour {

    public GameObject Checkmark;
    public Sprite Selected;
    public Sprite Normal;

    public void Check()
    {
        Checkmark.SetActive(true);
        GetComponent<Image>().sprite = Selected;
    }

    public void Uncheck()
    {
        Checkmark.SetActive(false);
        GetComponent<Image>().sprite = Normal;

    }
}
