/*
 * Runs a sideways-scrolling strip of hero cards. Load sorts the player's heroes, builds or
 * reactivates the cards through LoadCards, and then refreshes them every four seconds through
 * UpdatePanel. Language and team change events also trigger UpdatePanel. A tap is resolved by
 * raycasting the pointer into the UI to find a PressPanel component. Update arms AllowPress on
 * each mouse-down, and OnScroll clears it once the scroll velocity passes a threshold, so a drag
 * does not count as a tap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLogicHelpers;

public class HeroPanel : MonoBehaviour {

	/// <summary>
	/// Only the first panel to wake sets this and subscribes to language changes; later instances
	/// leave it alone.
	/// </summary>
	public static HeroPanel Instance;

	public ManagePanel				ButtonPanel;
	public GameObject				ScrollGroup;
	public ScrollRect				ScrollArea;
	private Vector3					InitPosition;
	public GameObject				CardPrefab;
	private int						HeroCount;
	private int						CardHeroCount;

	public List<HeroCard> 			CardList = new List<HeroCard>();

	/// <summary>
	/// Local position of the first card; each following card sits CardWidth further right, so card
	/// 2 is at -337 + 2 × 134.3 = -68.4.
	/// </summary>
	private Vector2					LeftPosition = new Vector2(-337,0);
	private int						MinVisibleCards = 8;
	private float					CardWidth = 134.3f;
	private float					PressStartTime;
	private float					PressDelay = 0.2f;
	private bool					Loaded;
	private bool					AllowPress;

	public Material					ShineMaterial;
	public Material					SimpleMaterial;

	private int selectedCard;
	private Hero TempHero;

	void Awake () {
		if(Instance == null) {
			Instance = this;
			ServerController.OnLanguageChange += UpdatePanel; 
		}
	}

	public void SetActiveMode(bool value) {
		ScrollArea.gameObject.SetActive(value);
	}

	public void HideButtons(bool smooth) {
		ButtonPanel.HideButtons(smooth);
	}

	public void ShowAddTeamHint(){
		foreach (var hero in CardList) {
			if(hero.CurrentHero != null){
				if(!hero.CurrentHero.isChoosen)
					hero.ShowAddTeamButton();
			}
		}
	}

	public void HideAddTeamHint(){
		foreach (var hero in CardList) {
			hero.HideAddTeamButton();
		}
	}

	public void PressPanel() {
		if (AllowPress && Interface.InterfaceMode == InterfaceMode.InGameHero) {
			GameObject go = GetSelectedObject();
			if (go != null) {
				// A second tap on the card whose buttons are open closes them smoothly; a tap on
				// another card closes them at once and presses the new card.
				if (ManagePanel.Instance.ButtonsOpened) {
					if (selectedCard != go.GetInstanceID()) {
						HideButtons(false);
						PressHero();
					} else {
						HideButtons(true);
					}
				} else {
					HideButtons(false);
					PressHero();
				}
			}
		}
	}

	private GameObject GetSelectedObject() {
		PointerEventData pointerData = new PointerEventData(EventSystem.current);
		pointerData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult> ();
		EventSystem.current.RaycastAll (pointerData, results);
		foreach (var res in results) {
			if(res.gameObject.GetComponent<PressPanel>())
				return res.gameObject;
		}
		return null;
	}

	void Update() {
		if(Input.GetMouseButtonDown(0))
			AllowPress = true;
	}

	private void PressHero() {
		
		PressStartTime = Time.realtimeSinceStartup;
		GameObject go = GetSelectedObject();
		if (go != null) {
			go.GetComponent<PressPanel>().Press();
			// The instance ID is remembered so that PressPanel can tell a repeat tap on the same
			// card.
			selectedCard = go.GetInstanceID();
		}
	}
		
	void Start () {
		InitPosition = ScrollGroup.transform.localPosition;
		ServerController.OnTeamChange += UpdateAll;
	}

	void OnDestroy() {
		ServerController.OnLanguageChange -= UpdatePanel;
		ServerController.OnTeamChange -= UpdateAll;
	}
		
	public void UpdateAll(){
		LoadCards ();
		UpdatePanel ();
	}


	public void Load() {
		if(Player.Instance != null) {
			Player.Instance.SortHeroes();
			Loaded = true;
			CancelInvoke("UpdatePanel");
			LoadCards ();
			// CancelInvoke runs first so that repeated Load calls do not stack several refresh
			// timers.
			InvokeRepeating ("UpdatePanel", 0, 4);
		}
	}



	private void LoadCards() {
		
		// The count is padded to MinVisibleCards, so at least 8 cards exist; cards without a hero
		// get state 0 in UpdatePanel. Cards are only added or activated here, so CardList can be
		// longer than the count.
		CardHeroCount = Player.Instance.GetActiveCardCount();
		if(CardHeroCount < MinVisibleCards)
			CardHeroCount = MinVisibleCards;

		Vector3 pos = new Vector3(LeftPosition.x, LeftPosition.y, 0);

		for(int i = 0; i < CardHeroCount; i++) {

			// A card is instantiated only when the list has no card at index i; existing cards are
			// reused.
			if(i + 1 > CardList.Count) {			

				GameObject go = Instantiate(CardPrefab, pos, Quaternion.identity);
				go.transform.SetParent(ScrollGroup.transform);
				go.transform.localPosition = pos;
				go.transform.localScale = Vector3.one;
				CardList.Add(go.GetComponent<HeroCard>());

			}

			CardList[i].gameObject.SetActive(true);
			pos.x += CardWidth;

		}
		CardHeroCount = Player.Instance.GetActiveCardCount();
		if(CardHeroCount < MinVisibleCards)
			CardHeroCount = MinVisibleCards;
	}



	public void UpdatePanel() {

		int i = 0;
		int j = 0;
		if(Interface.InterfaceMode == InterfaceMode.InGameHero) {
			if(Player.Instance != null) {
				foreach(var card in CardList) {
					TempHero = Player.Instance.getHeroAtIndex(j);
					if (TempHero != null) {
						if(TempHero.isChoosen){
							card.SetHero(TempHero);
							card.SetState(1);
							j++;
						}
						else if((card.Index + 1) > Player.Instance.FirstSlotsCount){
							card.SetHero(TempHero);
							card.SetState(2);
							j++;
						}
						else card.SetState(0);
					}else card.SetState(0);
					card.Index = i;
					i++;
				}
				MainController.TrainingAvaliable = TrainingController.Instance.IsTrainingsAvaliable();
			}
		}
	}

	public void OnScroll(Vector2 dir){

		// The argument is ignored and replaced by the ScrollRect's own velocity.
		dir = ScrollArea.velocity;

		int activeCards = Player.Instance.GetActiveCardCount();
		// With 10 active cards the strip is 1343 units wide.
		float ScrollWidth = CardWidth * activeCards;

		if(dir.magnitude > MainController.ScrollSencity)	// if scroll - disable press instantly
			AllowPress = false;

		// With six or fewer active cards the strip is pinned at InitPosition and cannot scroll.
		if(activeCards > 6) {
			
			PressStartTime = Time.realtimeSinceStartup;

			if(dir.x > 0) {

				//LEFT
				if(ScrollGroup.transform.localPosition.x >= 0) {
					ScrollArea.StopMovement();
					ScrollGroup.transform.localPosition = InitPosition;
				}

			}
			else if(dir.x < 0) {

				//RIGHT
				if(ScrollGroup.transform.localPosition.x + ScrollWidth <= Interface.Instance.UIWidth) {
					ScrollArea.StopMovement();
					// This aligns the strip's right end with UIWidth; with UIWidth 1024 and a
					// width of 1343, x becomes -319.
					Vector3 newPos = new Vector3(Interface.Instance.UIWidth - ScrollWidth, InitPosition.y, InitPosition.z);			
					ScrollGroup.transform.localPosition = newPos;
				}

			}
		}else {
			ScrollArea.StopMovement();
			ScrollGroup.transform.localPosition = InitPosition;
		}

		for(int i = 0; i < CardList.Count; i++) {
			CardList[i].VisibleCard();
		}
	}

}
