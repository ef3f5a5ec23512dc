/*
 * Passes a press on to the first Building found on this object or its parents, if there is one.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapTrigger : MapObject
{

    public override void OnPress()
    {

        Building b = GetComponentInParent<Building>();
        if (b != null)
        {
            b.OnPress();
        }
    }


}
