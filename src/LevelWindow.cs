using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level-up window: shows the new player level and pops in.
/// </summary>
public class LevelWindow : MonoBehaviour
{
    public Text LevelLabel;

    public void StartAnimation()
    {
        LevelLabel.text = Player.Instance.Level.ToString();
        Vector3 size = transform.localScale;
        transform.localScale = Vector3.zero;
        Go.to(transform, 0.3f, new GoTweenConfig().scale(size, false));
    }

    public void Close()
    {
        Interface.Instance.CloseLevelWindow();
    }
}
