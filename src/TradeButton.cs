/*
 * Gives a trade button a toggle look: selected shows the highlight overlay and the selected
 * sprite, while unselected hides the overlay and restores the normal sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TradeButton : MonoBehaviour {

	public Image SelectImage;
	public Sprite SelectedSprite;
	public Sprite NormalSprite;



	// Use this for initialization
	void Start ()
	{
	
	}
	
	public void SetSelected( bool value  )
	{
		if ( value )
		{
			SelectImage.gameObject.SetActive(true);
			GetComponent<Image>().sprite = SelectedSprite;
		}else
		{
			SelectImage.gameObject.SetActive(false);
			GetComponent<Image>().sprite = NormalSprite;		
		}
	}

}
