using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using UnityEngine.UI;

/// <summary>
/// Plays the chest opening, then drops the won card to its resting spot and lights it.
/// </summary>
public class ChestAnimController: MonoBehaviour{
	public SkeletonAnimation ChestAnimation;
    public Image blockPanel;

    public GameObject chestPanel;

	#region Working with card

	[Header("Working with card")]
	public RectTransform gordCard;
    public GameObject cardShine;
	public Image cardImage;
	public Sprite[] cardSprites;
    private readonly Vector3 CARD_DESTINATION = new Vector3(0,70,0);
	public float cardSpeed =1;

	#endregion

	#region Attributes
	
	[Header("Attributes")]
	public Text strength;
	public Text agility;
	public Text magic;

    public Text revardInfo;
    private string[] typeLabels = new string[] { "Unit1.Name", "Unit2.Name", "Unit3.Name", "Unit4.Name", "Unit5.Name" };
	
	#endregion




	/// <summary>
	/// Clears the dark overlay so a reopened window starts transparent until setCurCard darkens it.
	/// </summary>
	void OnEnable(){
        blockPanel.color = new Color(0,0,0,0);
	}

    /// <summary>
    /// Resets the skeleton and removes the Complete handler; without that, each setCurCard would
    /// add another handler and start cardFall more than once.
    /// </summary>
    void OnDisable() {
        ChestAnimation.state.ClearTracks();
        ChestAnimation.skeleton.SetToSetupPose();
        ChestAnimation.state.Complete -= AnimationFinished;

        cardShine.SetActive(false);
        chestPanel.SetActive(false);
    }

    /// <summary>
    /// Only the opening clip's end starts the idle loop on track 1 and the card fall.
    /// </summary>
    void AnimationFinished(Spine.AnimationState state, int trackIndex, int loops){
		if(state.ToString().Equals("sunduk_cards_open")){
			ChestAnimation.state.SetAnimation(1,"sunduk_cards_idle", true);
			StartCoroutine(cardFall());
		}
	}

	/// <summary>
	/// Moves the card down each frame at cardSpeed units per second until its y reaches 70, then
	/// shows the shine. A card that starts at or below 70 in y shows the shine at once, since the
	/// loop only runs while y is above 70.
	/// </summary>
	IEnumerator cardFall(){					//для вопроизведения анимации падения 
		while(gordCard.localPosition.y > CARD_DESTINATION.y){
			gordCard.localPosition = Vector3.MoveTowards(gordCard.localPosition, CARD_DESTINATION, cardSpeed * Time.deltaTime);
			yield return null;
		}
		cardShine.SetActive(true);
	}
	
	/// <summary>
	/// hero.BasicType must be 1 to 5: it is turned into a 0-based index into typeLabels. cardIndex
	/// must be in range of cardSprites.
	/// </summary>
	public void setCurCard(int cardIndex, Hero hero){				//устанавливает атрибуты карты 
		cardImage.sprite = cardSprites[cardIndex];
		strength.text = hero.Strength.ToString();
		agility.text = hero.Agility.ToString();
		magic .text = hero.Intellect.ToString();

        revardInfo.text = TextController.Instance.getText(typeLabels[(int)hero.BasicType - 1]) + " - " + hero.Level + " " + TextController.Instance.getText("Label_Lvl");

        blockPanel.color = new Color(0,0,0,0.65f);
        chestPanel.SetActive(true);

        // The card is put back at y 350 before the clip starts, so cardFall always has distance to
        // travel.
        ChestAnimation.state.Complete += AnimationFinished;
		gordCard.transform.localPosition = new Vector3(0,350,0);
		ChestAnimation.state.SetAnimation(0, "sunduk_cards_open", false);
	}
}
