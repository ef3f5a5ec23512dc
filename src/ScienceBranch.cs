/*
 * Holds one science branch's upgrade cards and a progress value, and can return the branch's
 * scroll content to where it started. Init must run before Reset, because Reset moves the content
 * back to the position that Init stored.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class ScienceBranch : MonoBehaviour
{
    public int BranchID;
    private int progress;

    public static Vector3 TopPosition = new Vector3(72.5f, -32.5f, 0f);
    public int CardNumber;

    Vector3 InitPos;
    public GameObject ScrollObject;
    public ScrollRect ScrollArea;


    public List<UpgradeCard> CardList = new List<UpgradeCard>();

	public void Init ()
    {
        InitPos = ScrollObject.transform.localPosition;   
	}

    public void AddCard(UpgradeCard card)
    {
        CardList.Add(card);
    }

    public void Reset()
    {
        // Stops any scrolling inertia first, so the content does not drift away from the restored
        // position.
        ScrollArea.StopMovement();
        ScrollObject.transform.localPosition = InitPos;
    }

    public int Progress
    {
        get
        {
            return progress;
        }
        set
        {
            progress = value;
        }
    }
}
