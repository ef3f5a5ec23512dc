/*
 * Sits on a collider under a hero and passes trigger contacts from Weapon objects to the parent
 * HeroAI, but only while that hero is alive. Plain weapons hit heroes of other teams, and any type
 * other than 0 also has to share the hero's line. Spells either heal same-team heroes or damage
 * other teams.
 */
using UnityEngine;

public class PhysicsDetector : MonoBehaviour {

    HeroAI currentAI;
	// Use this for initialization
	void Start () {
        currentAI = GetComponentInParent<HeroAI>();
	}

    void WeaponEnter(Weapon w) {
        if (currentAI.TeamID != w.OwnerID) {
            bool line = true;

            if (w.Type == 0) {
                line = true;
            } else {
                // A weapon without stats reports line -1, so it only matches a hero on line -1.
                if (w.GetLine() == currentAI.LineID) {
                    line = true;
                } else {
                    line = false;
                }
            }

            if (line) {
                // Only a weapon whose HitCount is still 0 lands. It is counted before the hit, so
                // every later hero ignores it while the count stays nonzero.
                if (w.HitCount == 0) {
                    w.HitCount++;
                    currentAI.HitByWeapon(w);
                }
            }
        }
    }

    void SpellEnter(Weapon w)
    {
		UnityEngine.Debug.Log ("Spell Enter");
		// Any weapon flagged as a spell is assumed to be a SpellPhysics; if it is not, the cast
		// throws.
		SpellPhysics sp = (SpellPhysics)w;
		UnityEngine.Debug.Log ("Spell Type"+sp.SpellType);

		if (sp.SpellType == 1) {
			if (currentAI.TeamID == w.OwnerID) {
				UnityEngine.Debug.Log ("Heal heroes");
				currentAI.PositiveEffect (w);
			}
		}

		if (sp.SpellType == 0) {
			if (currentAI.TeamID != w.OwnerID) {

				// A targeted spell hurts only the hero whose instance ID equals TargetID. Spells
				// have no HitCount limit, so every matching hero they touch is affected.
				if (w.IsTargeted) {
					
					if (currentAI.GetInstanceID () == w.TargetID) {
						currentAI.HitByWeapon (w);
					}
				} else {
					currentAI.HitByWeapon (w);
				}
			}
		}
    }



    void OnTriggerEnter2D(Collider2D other)
    {
        if (currentAI != null) {
                if (currentAI.Alive) {
                    Weapon w = other.GetComponent<Weapon>();
                    if (w != null) {
                        if (w.Spell)
                        {
                            SpellEnter(w);
                        }
                        else
                        {
                            WeaponEnter(w);
                        }                       
                    }
                }
            }
    }
}
