/*
 * Switches the map between scales 1, 0.6 and 0.3 by tweening MapObject's scale and ScrollObject's
 * position over ScaleTime seconds, and tells MapController the new scale. Each switch clears
 * AllowScale, and EndScale restores it and re-enables the ScrollRect. Zooming out scales the
 * current scroll offset by the target scale. Zooming in re-centres on the map point under the
 * pointer. MapController.NormalizePosition adjusts each target before it is tweened to.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapScale : MonoBehaviour
{
    public GameObject MapObject;
    public GameObject ScrollObject;
    private ScrollRect ScrollArea;
    private bool MiniMap;
    private float lastPress;
    private int PressCount;
    private int ScaleState;
    private Vector3 Scale1 = new Vector3(0.6f, 0.6f, 1);
    private Vector3 Scale2 = new Vector3(0.3f, 0.3f, 1);
    private bool AllowScale = true;
    private float ScaleTime = 0.4f;

    void OnEnable()
    {
        ScrollArea = GetComponent<ScrollRect>();
    }


    public void CardPress()
    {
    }

    public void ToSuperMiniMap()
    {
        MapController.Instance.SetScale(Scale2.x);
        AllowScale = false;
       Vector3 v = GetPointOnMap();
        Vector3 scrollPos=new Vector3();
        scrollPos.x = ScrollObject.transform.localPosition.x;
        scrollPos.y = ScrollObject.transform.localPosition.y;
        // A scroll position of (1000, 500) becomes (300, 150) at scale 0.3.
        scrollPos *=Scale2.x;
        Vector3 target=MapController.Instance.NormalizePosition(scrollPos);
        MapObject.transform.scaleTo(ScaleTime, Scale2);
        ScrollObject.transform.localPositionTo(ScaleTime, target);

    }

    public void ToMiniMap()
    {

        MapController.Instance.SetScale(Scale1.x);
        AllowScale = false;
        Vector3 v = GetPointOnMap();
        Vector3 scrollPos = new Vector3();
        scrollPos.x = ScrollObject.transform.localPosition.x;
        scrollPos.y = ScrollObject.transform.localPosition.y;
        scrollPos *= Scale1.x;
        Vector3 target = MapController.Instance.NormalizePosition(scrollPos);
        MapObject.transform.scaleTo(ScaleTime, Scale1);
        ScrollObject.transform.localPositionTo(ScaleTime, target);
    }

    public void ToNormalMap()
    {
        MiniMap = false;
        MapController.Instance.SetScale(1);
        AllowScale = false;
        Vector3 v = GetPointOnMap();
        // Turns the pointer's screen position into UI units, then measures it from the screen
        // centre.
        v /= Interface.Instance.ScaleFactor;
        Vector3 offset = new Vector3();
        offset.x = v.x - (Interface.Instance.UIWidth * 0.5f);
        offset.y = v.y-(Interface.Instance.UIHeight * 0.5f);
        // Always divides by Scale2 (0.3), whatever scale is being left: a UI offset of (60, 40)
        // becomes (200, 133.3).
        offset /= Scale2.x;
        // The current scroll is unscaled back to full size, then shifted by that offset so the
        // pointed spot moves toward the centre.
        Vector3 scrollPos = new Vector3(
            ScrollObject.transform.localPosition.x / Scale2.x - offset.x,
            ScrollObject.transform.localPosition.y / Scale2.y - offset.y);
        Vector3 target = MapController.Instance.NormalizePosition(scrollPos);
        ScrollObject.transform.localPositionTo(ScaleTime, target);


        MapObject.transform.scaleTo(ScaleTime, Vector3.one);
        

       
    }

    /// <summary>
    /// Returns the screen position of the first UI raycast hit on an object named "Map", or zero if
    /// nothing is hit.
    /// </summary>
    private Vector3 GetPointOnMap()
    {

        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        List<RaycastResult> raycastRes = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, raycastRes);

        foreach (RaycastResult h in raycastRes)
        {
            if (h.gameObject.name == "Map")
            {
                return h.screenPosition;
            }
        }

        return Vector3.zero;
    }

    public void EndScale()
    {
        AllowScale = true;
        ScrollArea.enabled = true;
    }

}
