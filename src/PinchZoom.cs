using UnityEngine;
using UnityEngine.UI;

public class PinchZoom : MonoBehaviour
{
    public GameObject ZoomObject;
    public ScrollRect ScrollObject;

    public float orthoZoomSpeed = 0.5f;// The rate of change of the orthographic size in orthographic mode.

    /// <summary>
    /// Scale always stays between these two values. Start and SetDefautScale both use MaxZoom.
    /// </summary>
    private float MinZoom = 0.25f;
    
    private float MaxZoom = 0.55f;

    void Start()
    {
        // Only the stored Scale is set here. ZoomObject's localScale is left as it is.
        MapController.Scale = MaxZoom;
      
    }

    public void SetDefautScale()
    {
        
        MapController.Scale = MaxZoom;

        MapController.Instance.NormalizeMapPosition();

        ZoomObject.transform.localScale = new Vector3(MaxZoom, MaxZoom, 1);
        

    }


    /// <summary>
    /// With three or more touches neither branch runs, and the scroll rect keeps its last enabled
    /// state.
    /// </summary>
    void Update()
    {
        // If there are two touches on the device...
        if (Input.touchCount == 2)
        {
            // The scroll rect is halted and disabled so the pinch does not also pan the map. It is
            // re-enabled once one or no touch remains.
            ScrollObject.StopMovement();

            ScrollObject.enabled = false;

            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // ... change the scale based on the change in distance between the touches.
            float zoomChange = deltaMagnitudeDiff * orthoZoomSpeed * Time.deltaTime;

            // Fingers moving apart make zoomChange negative and the scale grow. For example, 20 px apart
            // at speed 0.5 and deltaTime 0.02 gives zoomChange -0.2. The current zoom is read from
            // localScale.x only.
            float zoom = ZoomObject.transform.localScale.x - zoomChange;

            // Keep the scale within the allowed range.
            zoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);

            // Scale is stored before NormalizeMapPosition is called, and the transform is updated
            // afterwards.
            MapController.Scale = zoom;

            MapController.Instance.NormalizeMapPosition();

            ZoomObject.transform.localScale = new Vector3(zoom, zoom, 1);

        }
        else if(Input.touchCount <= 1)
        {
            ScrollObject.enabled = true;

            if (Input.GetKey(KeyCode.PageUp))
            {
                // Key zoom ignores Time.deltaTime. At speed 0.5, each frame PageUp is held shrinks
                // the scale by 0.05, so the rate depends on frame rate. PageDown grows it by the
                // same amount.
                float zoomChange = orthoZoomSpeed * 0.1f;

                float zoom = ZoomObject.transform.localScale.x - zoomChange;

                // Keep the scale within the allowed range.
                zoom = Mathf.Clamp(zoom, MinZoom,MaxZoom);

                MapController.Scale = zoom;

                MapController.Instance.NormalizeMapPosition();


                ZoomObject.transform.localScale = new Vector3(zoom, zoom, 1);
            }


            if (Input.GetKey(KeyCode.PageDown))
            {
                float zoomChange = -orthoZoomSpeed * 0.1f;

                float zoom = ZoomObject.transform.localScale.x - zoomChange;

                // Keep the scale within the allowed range.
                zoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);

                MapController.Scale = zoom;

                MapController.Instance.NormalizeMapPosition();

                ZoomObject.transform.localScale = new Vector3(zoom, zoom, 1);
            }
        }
    }
}
