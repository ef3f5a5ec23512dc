/*
 * One item-level group in the inventory list, titled by its sibling index plus one, with its
 * height picked from FixedSize by the Count that InventoryItems fills in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemsCreatePlace : MonoBehaviour
{
    public GameObject ItemsPoint;
    public Text Title;
    public int Count;
    public List<int> FixedSize = new List<int>();

    // Use this for initialization
    void Start ()
    {
        Title.text = TextController.Instance.getText("Label_Items") + " <color=yellow>" + (transform.GetSiblingIndex() + 1) + "</color> " + TextController.Instance.getText("Label_Lvl");
    }

    public void SetSize()
    {
        // FixedSize needs at least three entries: 0 to 4 items use the first, 5 to 8 the second,
        // and 9 or more the third.
        if (Count < 5)
        {
            GetComponent<LayoutElement>().preferredHeight = FixedSize[0];
        }
        else if (Count < 9)
        {
            GetComponent<LayoutElement>().preferredHeight = FixedSize[1];
        }
        else
        {
            GetComponent<LayoutElement>().preferredHeight = FixedSize[2];
        }
    }
}
