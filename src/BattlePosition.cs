/*
 * Holds only an integer Line value set on the game object.
 */
using UnityEngine;

public class BattlePosition : MonoBehaviour {

	public int Line;

}
