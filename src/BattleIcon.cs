/*
 * Holds two class numbers and hands out the sprite of this object's Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleIcon : MonoBehaviour {

	public int BasicClass;
	public int SubClass;
	
	public Sprite GetIcon ()
	{
		return gameObject.GetComponent<Image> ().sprite;
	}
}
