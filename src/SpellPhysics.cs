/*
 * Sets itself up as a spell in Start and sends HitGround to its parents when it collides with
 * anything tagged Ground.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
public class SpellPhysics : Weapon {
	public ObscuredInt SpellType;
	// Use this for initialization
	void Start () {
		Spell = true;
	}
	
	void OnCollisionEnter2D(Collision2D other) {
		if (other.gameObject.tag == "Ground") {
			SendMessageUpwards ("HitGround");
		}
	}
}
