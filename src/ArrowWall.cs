/*
 * On Start, begins the arrow wall on the MagicSpell's target hero and ends it one second later.
 */
using UnityEngine;

public class ArrowWall : MonoBehaviour {

	private HeroAI Target;
	// Use this for initialization
	void Start () {
		Target = gameObject.GetComponent<MagicSpell>().GetTargetHero();
		Target.StartArrowWall();
		this.Invoke("DisableLight", 1f);
	}
	
	void DisableLight()
	{
		Target.EndArrowWall();
	}
}
