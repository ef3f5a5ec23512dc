using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows one of its sprites on the image; state -1 (or any state without a sprite) hides it.
/// </summary>
public class ImageSwitcher : MonoBehaviour
{
    public List<Sprite> Sprites = new List<Sprite>();

    public void SetState(int index)
    {
        Image image = GetComponent<Image>();
        bool shown = index >= 0 && index < Sprites.Count;
        if (shown)
            image.sprite = Sprites[index];
        image.enabled = shown;
    }
}
