/*
 * Animates a container's vertical position and vertical scale and passes craft requests on to
 * ItemObjectsController. startExpand and startScale are coroutines that step once per frame until
 * they reach their target.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemContainer : MonoBehaviour {

    public ItemSlot[] slots;

    private int curIndex;

	public Image arrowImage;

    public void startSet(Vector3 pos, int itemID, int curIndex, bool isCraft = false)
    {
    }

    public void resetPos(Vector3 pos, bool withScale)
    {
        transform.localPosition = pos;

        if (withScale)
        {
            // A y scale of 0 collapses the container; startScale with scaleUP grows it back to
            // 0.5.
            transform.localScale = new Vector3(0.5f, 0, 0.5f);
        }
    }

    public IEnumerator startExpand(float expandDelta)
    {
        float x = transform.localPosition.x;
        // The target lies expandDelta below the current y; MoveTowards lands exactly on it at 200
        // units per second, so the inequality ends the loop, and a delta of 100 takes about half a
        // second.
        float dest = transform.localPosition.y - expandDelta;

        while (transform.localPosition.y != dest)
        {
            transform.localPosition = new Vector3 (x, Mathf.MoveTowards(transform.localPosition.y, dest, Time.deltaTime * 200));
            yield return null;
        }
    }

    public IEnumerator startScale(bool scaleUP, float scaleDelay)
    {
        float destScale = 0;

        // After the delay it grows to 0.5 or shrinks to 0 at 3 units per second, so a full change
        // takes about 0.17 seconds.
        yield return new WaitForSeconds(scaleDelay);

        if (scaleUP)
        {
            destScale = 0.5f;
        }
        while (transform.localScale.y != destScale)
        {
            transform.localScale = new Vector3(0.5f, Mathf.MoveTowards(transform.localScale.y, destScale, Time.deltaTime * 3f), 0.5f);
            yield return null;
        }
    }

    public void sendCraft()
    {
        ItemObjectsController.Instance.sendCraft(curIndex);
    }
}
