/*
 * Holds one sprite per button state; ChatCard switches its background between these sprites.
 */
using UnityEngine;

public class ButtonState : MonoBehaviour {
    public Sprite normalSprite;
    public Sprite normalAlternative;
    public Sprite normalAlternative2;
    public Sprite selectedSprite;
    public Sprite disabledSprite;
}
