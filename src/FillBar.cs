/*
 * Drives shader properties on the SpriteRenderer's material. SetFill clamps its value to the range
 * 0 to 1 before writing _Fill, for example 1.4 becomes 1. SetOpacity and SetColor fetch the
 * renderer themselves if Start has not run yet, while SetFill does nothing until then.
 */
using UnityEngine;

public class FillBar : MonoBehaviour {
    SpriteRenderer thisRenderer;
    Color thisColor = Color.white;
	void Start () {
        thisRenderer = GetComponent<SpriteRenderer>();
	}
	
    public void SetFill(float value)
    {
        if (thisRenderer != null)
        {
            if (value < 0f) value = 0f; else
            if (value > 1f) value = 1f;
            thisRenderer.material.SetFloat("_Fill", value);
        }
    }

    public void SetOpacity(float value)
    {
        if (thisRenderer != null)
            thisRenderer.material.SetFloat("_Opacity", value);
        else
        {
            thisRenderer = GetComponent<SpriteRenderer>();
            thisRenderer.material.SetFloat("_Opacity", value);
        }
    }

    public void SetColor(Color c)
    {
        thisColor = c;
        if (thisRenderer == null) thisRenderer = GetComponent<SpriteRenderer>();
        thisRenderer.color = c;
    }
}
