/*
 * A rush leaderboard row: pressing it toggles RushRatingWindow's shared panel, opening it at this
 * card's down point.
 */
using UnityEngine;
using UnityEngine.UI;

public class RushRatingCard : MonoBehaviour
{
	public Text rank, level, name, attacker_rating, week_grabbed, total_grabbed;
	public int userID;
	public Image clan;
	public Transform down;

	public void OnPress ()
	{
		Debug.Log ("press");
		if (RushRatingWindow.Instance.additionalPanel.activeSelf)
			RushRatingWindow.Instance.closeAdditionalPanel ();
		else
			RushRatingWindow.Instance.openAdditionalPanel (down);
	}
}
