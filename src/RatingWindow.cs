/*
 * Shows the player leaderboard as a scrolling list of RatingCard rows. Server data reaches it
 * through getUsers: the first message instantiates one card per entry, stacked downward from
 * topPosition, and later messages overwrite those same cards in order. renameButton(num) marks one
 * of three orderings as active. It rebinds the two sort buttons to the other two orderings, moves
 * the whiteEffect highlight under the active column, and sets the arrows and title; a click on a
 * sort button asks the server for a new list through sorted. A shared additional panel opens at a
 * card's position and closes on scroll or when a profile opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SimpleJSON;

public class RatingWindow : MemberList
{
	/// <summary>
	/// Its text is rewritten for each sort mode in renameButton.
	/// </summary>
	public Text titleWindow;
	/// <summary>
	/// Assigned in Awake; cards and other code reach the window through it.
	/// </summary>
	public static RatingWindow Instance;
	public Transform topPosition;
	public Transform bottomMax;
	public GameObject additionalPanel;

	/// <summary>
	/// World position of SlideObject captured in Awake; VerticalScroll snaps the list back to it.
	/// </summary>
	Vector3 intPos;
	Vector2 pointDir;
	/// <summary>
	/// Switches getUsers from building cards to refilling them; CreateRatingList sets it once it
	/// has built them.
	/// </summary>
	bool cardsCreated = false;
	bool RushInit = false;
	[SerializeField]
	public SortButtons sortButtons;
	/// <summary>
	/// Highlight bar moved sideways under the column of the active ordering.
	/// </summary>
	public Image whiteEffect;
	public labels topLabels;

	[Serializable]
	public class SortButtons
	{
		public Button button1;
		public Text text1;
		public Button button2;
		public Text text2;
	}

	[Serializable]
	public class labels
	{
		public Text heroLvl;
		public Image arrowHeroLvl;
		public Text total;
		public Image arrowTotal;
		public Text glory;
		public Image arrowGlory;
	}

	/// <summary>
	/// Cards in list order, so index i shows rank i + 1; UpdateRatingList refills these in place,
	/// so the first message fixes how many rows exist.
	/// </summary>
	List<RatingCard> users = new List<RatingCard>();

	void Awake ()
	{
		Instance = this;
		// Captured before any scrolling can move SlideObject, so it is the resting position.
		this.intPos = this.SlideObject.transform.position;
	}
		
	/// <summary>
	/// Toggles the panel; pos supplies the world position it opens at.
	/// </summary>
	public void additonalPanelActive (Transform pos)
    {
		if (!additionalPanel.activeSelf) 
		{
			openAdditionalPanel(pos);
		}
		else
		{
			closeAdditionalPanel();
		}
    }

	public override void OnScroll(Vector2 dir)
	{
		// Any scroll first hides an open panel, then clamps the list.
		if (additionalPanel.activeSelf)
		{
			additionalPanel.SetActive(false);
		}
		VerticalScroll(dir);
	}

	/// <summary>
	/// The first call builds the cards and later calls reuse them, so no cards are added or removed
	/// after the first message.
	/// </summary>
	public void getUsers (JSONNode message)
	{
		if (!cardsCreated) {
			CreateRatingList (message);
		} else {
			UpdateRatingList (message);
		}
	}

	public void OpenProfile()
	{
		closeAdditionalPanel();
		// SelectedMember comes from MemberList and must carry a RatingCard; its userID picks the
		// profile.
		Player.Instance.OpenMemberProfile(SelectedMember.GetComponent<RatingCard>().userID);
	}

	/// <summary>
	/// The branch is chosen by the normalized local position of SlideObject, not by the scroll
	/// direction. With positive y and a world y at or above 66.52, movement stops and the object is
	/// set to bottomMax's localPosition. With negative y and a position at or below topPosition, it
	/// goes back to intPos. With y exactly zero nothing happens.
	/// </summary>
	void VerticalScroll (Vector2 dir)
	{
		this.pointDir = dir;
		dir = this.SlideObject.transform.localPosition.normalized;
		if (dir.y > 0f) {
			if (this.SlideObject.transform.position.y >= 66.52f) {
				this.SlideArea.StopMovement ();
				this.SlideObject.transform.position = this.bottomMax.transform.localPosition;
			}
		} else if (dir.y < 0f && this.SlideObject.transform.position.y <= this.topPosition.transform.position.y) {
			this.SlideArea.StopMovement ();
			this.SlideObject.transform.position = this.intPos;
		}
	}

    public void openAdditionalPanel(Transform pos)
    {
		// The panel is placed before it is activated, so it appears at the card's position.
		additionalPanel.transform.position = pos.position;
		additionalPanel.SetActive(true);
    }
	public void closeAdditionalPanel()
    {
		additionalPanel.SetActive(false);
    }

	public void Close()
	{
		Interface.Instance.CloseRatingWindow();
	}

	public void CloseRushRating()
	{
		Interface.Instance.CloseRushRatingWindow();
		// Leaving the rush leaderboard always returns to this window.
		Interface.Instance.OpenRatingWindow();
	}

	/// <summary>
	/// Sums card heights plus a 0.25 gap each. count limits it to the first count cards,
	/// and 0 means all of them.
	/// </summary>
	private float GetListHeight(int count = 0)
	{
		float res = 0;
		int num = users.Count;
		if (count > 0)
			num = count;
		// Example: three cards of height 2 give 3 × (2 + 0.25) = 6.75.
		for (int i=0; i<num; i++)
		{
			res += users[i].gameObject.GetComponent<RectTransform>().GetHeight() + 0.25f;
		}
		return res;
	}

	/// <summary>
	/// Each card is instantiated one step below the previous card, starting below topPosition, so
	/// the rows follow the message order and rank is simply index + 1.
	/// </summary>
	public void CreateRatingList(JSONNode messages)
	{
		Transform pos = topPosition;
		// The step is the prefab's y scale minus 0.25; for a scale of 1, each card sits 0.75 below
		// the previous one.
		Vector3 correct = new Vector3(0, CardPrefab.transform.localScale.y - 0.25f, 0);
		for (int i=0; i<messages.Count; i++)
		{
			JSONNode data = messages[i];
			GameObject child = Instantiate(CardPrefab, pos.position - correct, Quaternion.identity);
			// SetParent keeps the world position by default, so the stacked placement survives
			// parenting.
			child.transform.SetParent(SlideObject.transform);
			// Scale is reset after parenting, because keeping the world position can change the
			// local scale.
			child.transform.localScale = Vector3.one;
			RatingCard card = child.GetComponent<RatingCard>();
			card.rank.text = (i + 1).ToString();
			// A missing clan_country hides the flag; UpdateRatingList shows it again for a later
			// user with one.
			if (data ["clan_country"] != null) {
				card.clan.sprite = Storage.Instance.GetCountryIcon (data ["clan_country"].AsInt);
			} else {
				card.clan.gameObject.SetActive (false);
			}
			card.name.text = data["name"];
			card.glory.text = data["trophies"];
			card.level.text = data["level"];
			card.hero_level.text = data["team_level"];
			card.total.text = data["team_stats"];
			card.userID = data["id"].AsInt;
			// The next card is placed relative to this one, which gives the downward chain.
			pos = child.transform;
			users.Add(card);
		}
		// The first build starts the sort UI in mode 1, the team-stats column.
		renameButton (1);
		cardsCreated = true;
	}
	/// <summary>
	/// Overwrites the existing cards by index, so messages must hold at least users.Count entries;
	/// entries beyond that are ignored. Flags are shown again here, because CreateRatingList may
	/// have hidden them.
	/// </summary>
	public void UpdateRatingList(JSONNode messages)
	{
		RatingCard card;
		JSONNode data;
		for (int i=0; i<users.Count; i++)
		{
			data = messages[i];
			card = users [i];
			card.rank.text = (i + 1).ToString();
			if (data ["clan_country"]!=null) {
				 card.clan.sprite = Storage.Instance.GetCountryIcon (data ["clan_country"].AsInt);
				 card.clan.gameObject.SetActive (true);
			} else {
				card.clan.gameObject.SetActive (false);
			}
			card.name.text = data["name"];
			card.glory.text = data["trophies"];
			card.level.text = data["level"];
			card.hero_level.text = data["team_level"];
			card.total.text = data["team_stats"];
			card.userID = data["id"].AsInt;
		}
	}

	/// <summary>
	/// Raycasts every UI element under the mouse. Each hit tagged "Detect" sends its GameObject
	/// name as the request key to sorted, so several tagged hits send several requests.
	/// </summary>
	public void pressSort ()
	{
		PointerEventData pointer = new PointerEventData(EventSystem.current);
		pointer.position = Input.mousePosition;
		List <RaycastResult> MouseDetectedObjects = new List <RaycastResult>();
		EventSystem.current.RaycastAll(pointer, MouseDetectedObjects); 
		foreach (RaycastResult res in MouseDetectedObjects)
		{
			if (res.gameObject.tag == "Detect") 
			{
				sorted (res.gameObject.name);
			}
		}
	}

	/// <summary>
	/// num is the active ordering: 0 is team level, 1 is team stats, 2 is trophies. The two buttons
	/// get the other two orderings. For example, with num 1, button1 leads to mode 0 with
	/// "user_leaderboard_teamlevel" and button2 leads to mode 2 with "user_leaderboard_trophies".
	/// Any other num only clears the listeners.
	/// </summary>
	public void renameButton (int num)
	{
		// Old listeners are removed first; without this, each call would add handlers and one
		// click would fire every earlier binding.
		sortButtons.button1.onClick.RemoveAllListeners ();
		sortButtons.button2.onClick.RemoveAllListeners ();
		switch (num) {
		case (0):
			sortButtons.text1.text = TextController.Instance.getText("Label_TotalPower");
			sortButtons.button1.onClick.AddListener(() => 
			{
				renameButton(1);
				sorted("user_leaderboard_teamstats");
			});
			sortButtons.text2.text = TextController.Instance.getText("Label_Glory");
			sortButtons.button2.onClick.AddListener(() => 
			{
				renameButton(2);
				sorted("user_leaderboard_trophies");
			});
			// Moves the highlight to the hero-level label's x position.
			whiteEffectTransform (topLabels.heroLvl.transform.position.x, topLabels.heroLvl.transform.localScale.x);
			ressetRot ();
			// The identity rotation is written here, while the other arrows get (0,0,180,0) from
			// ressetRot; only the active column's arrow differs.
			topLabels.arrowHeroLvl.GetComponent<RectTransform> ().rotation = Quaternion.identity;
			titleWindow.text = TextController.Instance.getText("Label_Top_Hero");
			break;
		case (1):
			sortButtons.text1.text = TextController.Instance.getText("Label_Hero_Lvl");
			sortButtons.button1.onClick.AddListener(() => 
			{
				renameButton(0);
				sorted("user_leaderboard_teamlevel");
			});
			sortButtons.text2.text = TextController.Instance.getText("Label_Glory");
			sortButtons.button2.onClick.AddListener(() => 
			{
				renameButton(2);
				sorted("user_leaderboard_trophies");
			});
			whiteEffectTransform (topLabels.total.transform.position.x, topLabels.total.transform.localScale.x);
			ressetRot ();
			topLabels.arrowTotal.GetComponent<RectTransform> ().rotation = Quaternion.identity;
			titleWindow.text = TextController.Instance.getText("Label_Top_Total");
			break;
		case (2):
			sortButtons.text1.text = TextController.Instance.getText("Label_Hero_Lvl");
			sortButtons.button1.onClick.AddListener(() => 
			{
				renameButton(0);
				sorted("user_leaderboard_teamlevel");
			});
			sortButtons.text2.text = TextController.Instance.getText("Label_TotalPower");
			sortButtons.button2.onClick.AddListener(() => 
			{
				renameButton(1);
				sorted("user_leaderboard_teamstats");
			});
			whiteEffectTransform (topLabels.glory.transform.position.x, topLabels.glory.transform.localScale.x);
			ressetRot ();
			topLabels.arrowGlory.GetComponent<RectTransform> ().rotation = Quaternion.identity;
			titleWindow.text = TextController.Instance.getText("Label_Top_Glory");
			break;
		}
	}

	public void OpenRushTop()
	{
		Interface.Instance.CloseRatingWindow ();
		Interface.Instance.OpenRushRatingWindow ();
	}

	/// <summary>
	/// Gives all three arrows the same rotation; renameButton then overrides the active column's
	/// arrow.
	/// </summary>
	public void ressetRot ()
	{
		topLabels.arrowGlory.GetComponent<RectTransform> ().rotation = new Quaternion (0, 0, 180, 0);
		topLabels.arrowHeroLvl.GetComponent<RectTransform>().rotation = new Quaternion (0, 0, 180, 0);
		topLabels.arrowTotal.GetComponent<RectTransform> ().rotation = new Quaternion (0, 0, 180, 0);
	}

	public void whiteEffectTransform (float x, float size)
	{
		// Only x changes; the highlight keeps its current y.
		whiteEffect.transform.position = new Vector3 (x, whiteEffect.transform.position.y);
	}

	/// <summary>
	/// Only forwards post to ServerController.RatingUsersGet; the cards change only when data is
	/// later passed to getUsers.
	/// </summary>
	public void sorted (string post)
	{
		ServerController.Instance.RatingUsersGet(post);
	}

}
