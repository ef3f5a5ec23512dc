// Stands in for the game's RectTransform size helpers (extension methods over rect and sizeDelta).
using UnityEngine;

public static class RectTransformExtensions
{
    public static float GetWidth(this RectTransform trans) => trans.rect.width;
    public static float GetHeight(this RectTransform trans) => trans.rect.height;
    public static void SetWidth(this RectTransform trans, float newWidth) => trans.sizeDelta = new Vector2(newWidth, trans.sizeDelta.y);
    public static void SetHeight(this RectTransform trans, float newHeight) => trans.sizeDelta = new Vector2(trans.sizeDelta.x, newHeight);
}
