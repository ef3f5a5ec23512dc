/*
 * Handles a battle spell that tweens its position linearly toward a target point, follows its
 * target hero each physics step, and applies damage or healing once when the target hero is set.
 * SetMagicStat has to come before Start, because Start reads CurrentMagic for the cast and active
 * times. SetTarget also has to come before Start for the tween to pick up that point. Start
 * schedules HideThis, which deactivates the object once the active time has passed.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
public class MagicSpell : MonoBehaviour {
    public int SpellID;
    public ObscuredFloat Range;
    public string SpellName;
    public ObscuredFloat Speed;
    ObscuredVector3 InitPos;
    public GameObject CoreEffect;
    HeroAI TargetHero;
    public MagicSkillStat CurrentMagic;
	float KickPower;

	ObscuredVector3 updated_position;

	/// <summary>
	/// The tween animates this property by its name, so it has to keep this name.
	/// </summary>
	public Vector3 SpellPosition
	{
		get
		{ 
			return (Vector3)updated_position; 
		}
		set
		{ 
			updated_position = (ObscuredVector3)value; 
		}
	}

	public HeroAI GetTargetHero(){
		return TargetHero;
	}
    public void SetMagicStat(MagicSkillStat magic)
    {
        CurrentMagic = magic;
    }

	/// <summary>
	/// ArrowWall stores its active time in milliseconds, so 1500 becomes 1.5 seconds. Other spells
	/// return the value as it is.
	/// </summary>
	public float GetTimeActive(){
		if (CurrentMagic.ID == Enums.BattleSpellType.ArrowWall){
			return (float)CurrentMagic.ActiveTime/1000;
		}
		return (float)CurrentMagic.ActiveTime;
	}

	ObscuredVector3 TargetPoint = Vector3.zero;
	void Start () {
        InitPos = transform.position;
        if (CoreEffect != null) {
			CoreEffect.SetActive (true);
		}
        Targeted = true;
		GoTweenConfig config = new GoTweenConfig()
			.vector3Prop ("SpellPosition", TargetPoint, false).setEaseType (GoEaseType.Linear);
		
		Go.to (this, (float)CurrentMagic.CastTime, config);

        this.gameObject.transform.SetParent(FightController.Instance.EffectParent);
		Invoke("HideThis", GetTimeActive());
	}

	public  void SetTarget (Vector3 pos) {
		TargetPoint = pos;}
   ObscuredBool Targeted = false;
	/// <summary>
	/// Once targeted, the spell snaps to the target hero's x and y. Start sets Targeted, so a spell
	/// that never gets a target hero deactivates on its first physics step.
	/// </summary>
	void FixedUpdate () {
        if (Targeted) {
            if (TargetHero != null) {
                Vector2 mpos = new Vector2(TargetHero.transform.position.x, TargetHero.transform.position.y);
				transform.position = mpos;
                
            } else {
                this.gameObject.SetActive(false);

            }
		}
    }


    public void SetSpeed(float speed) {
        Speed = speed;
    }
        
	/// <summary>
	/// A target outside FriendsPool counts as an enemy: bonus 8 on any friend raises the power, so
	/// power 100 with a percentage bonus of 0.2 becomes 120. A friendly target instead checks
	/// bonuses 7 and 9 on enemies, which lower the power by a percentage or by a flat amount (100
	/// with a flat 10 gives 90). Only the first entry of each bonus list is read. Each match
	/// recomputes from the base power, so the last match wins rather than the bonuses adding up.
	/// </summary>
	public void SetTargetHero (HeroAI hero)
	{
		KickPower = 0;
		if (!FightController.Instance.FriendsPool.Contains (hero)) {
			int[] bonusIDs = new int[]{ 8};


			for (int i = 0; i < bonusIDs.Length; i++) {
				for (int j = 0; j < FightController.Instance.FriendsPool.Count; j++) {
					Hero h = FightController.Instance.FriendsPool [j].CurrentHero;
					if (h.ClothBonuses.ContainsKey (bonusIDs [i])) {
						if (h.ClothBonuses [bonusIDs [i]] [0].InPersent) {
							KickPower =(float) CurrentMagic.Power + (float)CurrentMagic.Power * h.ClothBonuses [bonusIDs [i]] [0].BonusValue;
						} else {
						}
					}
				}
			}
		} else {
			int[] bonusIDs = new int[]{ 7, 9 };


			for (int i = 0; i < bonusIDs.Length; i++) {
				for (int j = 0; j < FightController.Instance.EnemyPool.Count; j++) {
					Hero h = FightController.Instance.EnemyPool [j].CurrentHero;
					if (h.ClothBonuses.ContainsKey (bonusIDs [i])) {
						if (h.ClothBonuses [bonusIDs [i]] [0].InPersent) {
							KickPower = (float)CurrentMagic.Power - (float)CurrentMagic.Power * h.ClothBonuses [bonusIDs [i]] [0].BonusValue;
						} else {
							KickPower = (float)CurrentMagic.Power - (float)h.ClothBonuses [bonusIDs [i]] [0].BonusValue;
						}

						UnityEngine.Debug.Log ("KickPower - " + KickPower);
					}
				}
			}
		}

		// If no bonus matched, or a bonus gave exactly zero, the base power is used.
		if (KickPower == 0) {
			KickPower = (float)CurrentMagic.Power;
		}
		
        TargetHero = hero;
        Targeted = true;
        // A spell that is not Positive deals damage, and a Positive one heals.
        if (!CurrentMagic.Positive) {
  
			TargetHero.SpellDamage (KickPower,0);
        } else {
			TargetHero.SpellHeal (KickPower,0);
        }
    }

	public void HideThis(){
		this.gameObject.SetActive(false);
	}

    public void DestroyThis() {
		this.gameObject.SetActive(false);
    }
}
