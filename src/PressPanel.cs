/*
 * Passes a press to the HeroCard in its parents and returns that card's result, or false when
 * there is none.
 */
using UnityEngine;

public class PressPanel : MonoBehaviour {

	HeroCard Card;
	void Start () {
		Card = GetComponentInParent<HeroCard>();
	}

	public bool Press()
	{
		if(Card != null)
		{
			return Card.Press();
		}
		return false;
	}

}
