/*
 * Shows a hero's level as text on a rush card.
 */
using UnityEngine;
using UnityEngine.UI;

public class RushHeroCard : MonoBehaviour
{
	public Text Level;

	public void SetLevel(int level)
	{
		Level.text = level.ToString();
	}
}
