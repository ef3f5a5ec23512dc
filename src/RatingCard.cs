/*
 * One user's row in the rating list. Pressing it makes this object RatingWindow's selected member
 * and toggles the shared additional panel, which opens at this row's down transform when it is
 * closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatingCard : MonoBehaviour {

    

    public Text rank;
    public Text level;
    public Text name;
    public Text hero_level;
    public Text total;
    public Text glory;
    public Text attacker_rating;
    public Text week_grabbed;
    public Text total_grabbed;

    public int userID;

    public Image clan;
    public Transform down;


    public void OnPress()
    {
        Debug.Log("press");
        RatingWindow.Instance.SelectedMember = gameObject;
        if (RatingWindow.Instance.additionalPanel.activeSelf == true)
        {
            RatingWindow.Instance.closeAdditionalPanel();
        }
        else
        {
            RatingWindow.Instance.openAdditionalPanel(down);
        }
    }
}
