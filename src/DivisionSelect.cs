/*
 * Moves the Selected highlight onto one of three division images, numbered 1 to 3. Any other value
 * leaves the highlight where it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class DivisionSelect : MonoBehaviour {

    public Image Div1;
    public Image Div2;
    public Image Div3;

    public Image Selected;

	// Use this for initialization
	void Start () {
	
	}

    public void SetDivision(int div)
    {
        if(div == 1)
        {
            Selected.transform.position = Div1.transform.position;
        }
        else if (div == 2)
        {
            Selected.transform.position = Div2.transform.position;
        }
        else if (div == 3)
        {
            Selected.transform.position = Div3.transform.position;
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
