/*
 * Shows which of two options is chosen on a button that uses the sprites inherited from
 * ButtonState: a check mark plus exactly one of two arrows, or nothing.
 */
using UnityEngine;

using UnityEngine.UI;

public class ArrowState : ButtonState
{
    public GameObject Arrow1;
    public GameObject Arrow2;
    public GameObject CheckMark;

    public void Select1()
    {
        GetComponent<Image>().sprite = normalSprite;
        CheckMark.SetActive(true);
        Arrow1.SetActive(true);
        Arrow2.SetActive(false);
    }

    public void Select2()
    {
        GetComponent<Image>().sprite = normalSprite;
        CheckMark.SetActive(true);
        Arrow1.SetActive(false);
        Arrow2.SetActive(true);
    }
    public void Unselect()
    {
        CheckMark.SetActive(false);
        Arrow1.SetActive(false);
        Arrow2.SetActive(false);
    }

    /// <summary>
    /// Clears the marks first, then shows the disabled sprite; Select1 or Select2 puts the normal
    /// sprite back.
    /// </summary>
    public void Deactivate()
    {
        Unselect();
        GetComponent<Image>().sprite = disabledSprite;
    }

}
