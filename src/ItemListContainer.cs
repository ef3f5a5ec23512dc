/*
 * Lays child items out in a grid of five per row under this RectTransform, each one sized
 * itemWidht by itemHeight.
 */
using UnityEngine;

public class ItemListContainer : MonoBehaviour
{
    public float itemWidht = 100;
    public float itemHeight = 100;
    public float leftPadding;
    public float topPadding;

    private RectTransform curTransform;

    private int curIndexW;
    private int curIndexH;

    private Vector3 oneScale = Vector3.one;

    void Awake()
    {
        curTransform = GetComponent<RectTransform>();
    }

    public void addToContainer(RectTransform item)
    {
        item.SetParent(curTransform);
        item.localScale = oneScale;
        item.sizeDelta = new Vector2(itemWidht, itemHeight);
        // For example, the seventh item has column 1 and row 1, so x is leftPadding plus itemWidht
        // and y is topPadding minus itemHeight.
        item.anchoredPosition = new Vector2(leftPadding + itemWidht * curIndexW, topPadding - itemHeight * curIndexH);
        curIndexW++;

        // After five items the column returns to 0 and the next row starts lower, since y is
        // subtracted.
        if (curIndexW == 5)
        {
            curIndexW = 0;
            curIndexH++;
            
        }
    }
}
