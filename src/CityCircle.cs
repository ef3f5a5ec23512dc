/*
 * Spins and tints a circle marker, either through a SpriteRenderer's material or a UI Image, as
 * chosen by ImageRenderer; the spin is applied in FixedUpdate only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityCircle : MonoBehaviour
{


    private bool rotation;
    public Vector3 speed = new Vector3(0, 0, 1);
    
    public bool ImageRenderer;
    private Color current=Color.white;
    void Start()
    {
        if(ImageRenderer)
        {
            // Start overrides the speed set in the inspector for the Image variant, making it spin
            // the opposite way at half speed.
            speed = new Vector3(0, 0, -0.5f);
        }
    }
    void FixedUpdate()
    {
        if (rotation)
        {
            transform.Rotate(speed);
        }

    }

    public void SetColor(Color c)
    {
        if (!ImageRenderer)
        {
            Material m = gameObject.GetComponent<SpriteRenderer>().material;
            m.color = c;
        }
        else
        {
            Image img = gameObject.GetComponent<Image>();
            img.color = c;
        }

    }

    public void SetRotation(bool value)
    {
        rotation = value;
        if (!rotation)
        {
            Quaternion q = transform.localRotation;
            // Stopping clears the Y and Z Euler angles and keeps X, so the circle snaps back from
            // its Z spin.
            q.eulerAngles = new Vector3(q.eulerAngles.x, 0, 0);
            transform.localRotation = q;

        }
    }


}
