using UnityEngine;

/// <summary>
/// Runs a shine across a hero card's status flag: Offset moves from 0 to 1 at Speed per second
/// and starts over, while the component is enabled and shown.
/// </summary>
public class GradientRunner : MonoBehaviour
{
    public bool Shown;
    public float Speed = 0.5f;
    public float Offset;

    public void ShowGradient(bool show, float speed)
    {
        Shown = show;
        Speed = speed;
        Offset = 0f;
    }

    void Update()
    {
        if (!Shown)
            return;
        Offset += Speed * Time.deltaTime;
        if (Offset > 1f)
            Offset -= 1f;
    }
}
