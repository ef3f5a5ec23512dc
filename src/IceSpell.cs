/*
 * Freezes the MagicSpell's target hero on Start and unfreezes it after the spell's active time.
 * The ice field appears at 0.1 seconds for 3 seconds under the fight effect parent, and the wind
 * is hidden at 0.8 seconds. Every physics step keeps the spell animation at the target's layer
 * depth.
 */
using UnityEngine;

public class IceSpell : MonoBehaviour {

	public SkeletonAnimation SpellAnim;

	public GameObject IceField;
	public GameObject IceWind;
	
	private HeroAI Target;
	private MagicSpell Spell;

	// Use this for initialization
	void Start () {
		Spell = gameObject.GetComponent<MagicSpell>();
		Target = Spell.GetTargetHero();

		this.Invoke("FieldEffect",0.1f);
		this.Invoke("DisableWind",0.8f);

        Target.StartFreeze();
		// IsFreezeing is set and cleared together with StartFreeze and EndFreeze.
		Target.IsFreezeing = true;
		float time = Spell.GetTimeActive();
		this.Invoke("DisableFreeze", time);
	}

	void DisableFreeze()
	{
		Target.EndFreeze();
		Target.IsFreezeing = false;
	}

    void FixedUpdate()
    {
        if (Target != null)
        {
            SetLayer();
        }
    }

    void SetLayer()
    {
        float targetZ = Target.LayerZ;
        SpellAnim.transform.localPosition = new Vector3(SpellAnim.transform.localPosition.x,
       SpellAnim.transform.localPosition.y, targetZ - 0.01f);
    }

	void FieldEffect()
	{
		IceField.transform.SetParent(FightController.Instance.EffectParent);
		IceField.SetActive(true);
		this.Invoke("DisableEffect",3f);
	}

	void DisableEffect(){
		IceField.SetActive(false);
	}

	void DisableWind(){
		IceWind.SetActive(false);
	}
}
