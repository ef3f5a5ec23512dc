/*
 * Starts the lighting state on the MagicSpell's target hero and ends it after one second. It shows
 * PostEffect from 0.1 to 1.6 seconds under the fight effect parent, and each physics step keeps
 * the spell animation 0.01 below the target's LayerZ.
 */
using UnityEngine;

public class Lighting : MonoBehaviour {


	public GameObject PostEffect;
	public SkeletonAnimation SpellAnim;
	
	private HeroAI Target;

	void Start ()
	{
		Target = gameObject.GetComponent<MagicSpell>().GetTargetHero();
		this.Invoke("ElectroEffect",0.1f);

		Target.StartLighting();
		this.Invoke("DisableLight", 1f);
	}

    void FixedUpdate()
    {
        if (Target != null)
        {
            SetLayer();
        }
    }

	public void DisableLight()
	{
		Target.EndLighting();
	}

    void SetLayer()
    {
        SpellAnim.transform.localPosition = new Vector3(SpellAnim.transform.localPosition.x,
            SpellAnim.transform.localPosition.y, Target.LayerZ - 0.01f);
    }

	void ElectroEffect()
	{
		// Reparented so the effect no longer moves with this object.
		PostEffect.transform.SetParent(FightController.Instance.EffectParent);
		PostEffect.SetActive(true);
		this.Invoke("DisableEffect",1.5f);
	}

	void DisableEffect(){
		PostEffect.SetActive(false);
	}
}
