/*
 * Holds a collider field and an empty scroll handler.
 */
using UnityEngine;

public class ScrollPanel : MonoBehaviour {

	BoxCollider2D collider;
	void Start () {
		
	}

	public void OnScroll(Vector2 dir)
	{

	}
}
