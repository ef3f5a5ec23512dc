/*
 * Moves down each physics step by a tenth of Speed; 0.6 seconds after Start it shows PostEffect
 * under the fight effect parent for 1.5 seconds.
 */
using UnityEngine;

public class FireBall : MonoBehaviour {
	
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat Speed = 1f;

	public GameObject PostEffect;

	Vector3 tempPos;

	void FixedUpdate ()
	{
		tempPos = transform.position;
		tempPos.y -= Speed * 0.1f;
		transform.position = tempPos;
	}

	void Start ()
	{
		Invoke ("SparkleEffect", 0.6f);
	}

	void SparkleEffect ()
	{ 
		// Reparented so the effect no longer follows the falling fireball.
		PostEffect.transform.SetParent (FightController.Instance.EffectParent);
		PostEffect.SetActive (true);
		Invoke ("DisableEffect", 1.5f);
	}

	void DisableEffect ()
	{
		PostEffect.SetActive (false);
	}
}
