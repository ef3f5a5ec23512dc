using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar: the bar image's fill follows the value, clamped to 0..1.
/// </summary>
public class ColorBar : MonoBehaviour
{
    public Image bar;

    public void SetProgress(float value01)
    {
        bar.fillAmount = Mathf.Clamp01(value01);
    }
}
