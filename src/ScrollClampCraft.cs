/*
 * Every frame, keeps the local y between upperBound and lowerBound; upperBound is the smaller
 * limit here.
 */
using UnityEngine;

public class ScrollClampCraft : MonoBehaviour {

    public float upperBound;
    public float lowerBound;

    private Transform curTransform;

    void Start()
    {
        curTransform = transform;
    }

    void Update()
    {
        if (curTransform.localPosition.y < upperBound)
        {
            // The two-argument Vector3 sets local z to 0.
            curTransform.localPosition = new Vector3(curTransform.localPosition.x, upperBound);
        }

        if (curTransform.localPosition.y > lowerBound)
        {
            curTransform.localPosition = new Vector3(curTransform.localPosition.x, lowerBound);
        }
    }
    
}
