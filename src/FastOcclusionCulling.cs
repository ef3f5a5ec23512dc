/*
 * Turns its own SpriteRenderer off when Unity reports it invisible to all cameras, and back on
 * when it becomes visible.
 */
using UnityEngine;

public class FastOcclusionCulling : MonoBehaviour
{
	private SpriteRenderer MyRenderer;

    void Awake()
    {
		MyRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

	void OnBecameInvisible() {
		MyRenderer.enabled = false;
	}
	
	void OnBecameVisible()
	{
		MyRenderer.enabled = true;
	}
}
