// Stands in for the game's RectTransform size helpers (extension methods over rect and sizeDelta).
using UnityEngine;

public static class RectTransformExtensions
{
    public static float GetWidth(this RectTransform trans) => trans.rect.width;
    public static float GetHeight(this RectTransform trans) => trans.rect.height;

    // Grows sizeDelta by the difference, which keeps the anchors and the pivot point in place.
    public static void SetWidth(this RectTransform trans, float newWidth)
    {
        Vector2 d = trans.sizeDelta;
        trans.sizeDelta = new Vector2(d.x + newWidth - trans.rect.width, d.y);
    }

    public static void SetHeight(this RectTransform trans, float newHeight)
    {
        Vector2 d = trans.sizeDelta;
        trans.sizeDelta = new Vector2(d.x, d.y + newHeight - trans.rect.height);
    }
}
