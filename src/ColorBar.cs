using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar: the bar image's fill follows the value, clamped to 0..1.
/// </summary>
public class ColorBar : MonoBehaviour
{
    public Image bar;
    public float Value;

    public void SetProgress(float value01)
    {
        Value = Mathf.Clamp(value01, 0f, 1f);
        bar.fillAmount = Value;
    }
}
