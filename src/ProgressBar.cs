/*
 * Sets the fill amount of the Image on the same object and skips writes when the value has not
 * changed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ProgressBar : MonoBehaviour {

    Image barImage;
	float oldValue = 0;
	
    void OnEnable()
    {
        barImage = GetComponent<Image>();
    }

    public void setProgress(float value)
    {
        if (barImage == null)
            barImage = GetComponent<Image>();
        // Zero is written even when unchanged. The Image is fetched here in case this runs before
        // OnEnable.
        if(value != oldValue || value == 0)
        {
            barImage.fillAmount = value;
			oldValue = value;
        }
        
    }

	
}
