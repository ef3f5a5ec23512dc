/*
 * Clamps a scroll position when ScrollStart is called, with the handling chosen by TypeOfScroll.
 * In vertical mode it logs the two cards given to SetCards. Once the first card's world y reaches
 * Min or below, it stops the inventory slide area and snaps SlideObject to a fixed local y. In
 * horizontal mode it clamps this object's world x to a range derived from the profile card count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollClamp : MonoBehaviour
{
    public enum TypeScroll
    {
        Horizontal,
        Vertical
    }

    public TypeScroll TypeOfScroll = TypeScroll.Vertical;

    public float Max = 100f;

    public float Min;

    public static ScrollClamp Instance;

    public Transform SlideObject;

    private Transform MyTransform;

    private Transform FirstCard;

    private Transform LastCard;

    void Awake()
    {
        Instance = this;
    }

	void Start ()
    {
        MyTransform = this.transform;

	}

    /// <summary>
    /// This must run before a vertical ScrollStart, which reads both cards.
    /// </summary>
    public void SetCards(Transform First, Transform Last)
    {
        FirstCard = First;

        LastCard = Last;
    }
	
    public void ScrollStart(Vector2 vec)
    {
        if(TypeOfScroll == TypeScroll.Vertical)
        {
            Debug.Log("FirstCard " + FirstCard.name + " : " +FirstCard.position.y);

            Debug.Log("LastCard " + LastCard.name + " : " +LastCard.position.y);

            if (FirstCard.position.y <= Min)
            {
                InventoryItems.Instance.SlideArea.StopMovement();

                SlideObject.localPosition = new Vector3(SlideObject.localPosition.x, -129.95f);
            }
        }
        else
        {
            // The lower x bound falls with the square of the card count: 10 cards give -(2.56 *
            // 2.56) = -6.5536; it never rises above the upper bound -2.7.
            float Lim = ProfileItems.Instance.CardList.Count * 0.256f;

            Lim *= -Lim;

            MyTransform.position = new Vector3(Mathf.Clamp(MyTransform.position.x, Mathf.Min(Lim, -2.7f), -2.7f), MyTransform.position.y);

            Debug.Log(Lim);
        }
    }
}
