/*
 * Card that holds a hero and, when UpdateWindow runs, shows the localized name of that hero's
 * subclass.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PremiumCard : MonoBehaviour {

     public Text Name;
     public Image HeroIcon;

    public Hero CurrentHero;
    
    void Start()
    {
    }

    public void SetHero(Hero h)
    {
        CurrentHero = h;
    }

    public void UpdateWindow()
    {
        if(CurrentHero != null)
        {
            string name = TextController.Instance.getText(Enums.TextType.HeroSubClass,CurrentHero.HeroSubClass);
            // The label keeps its previous text when there is no current hero or when the lookup
            // returns null.
            if(name != null)
            {
                Debug.Log("Hero name"+name);
                Name.text = name;
            }
        }
    }
    	

	void Update () 
	{
		
	}
}
