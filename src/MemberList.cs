using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scrolling list of cards made from CardPrefab under SlideObject. Subclasses set the layout
/// (SetParametersHorizontal/Vertical), call Load(count) to show count cards, forward their scroll
/// handler to OnScroll(dir, count) and their press handler to OnPress, and hear selections on
/// OnSelect. Subclasses own the Unity messages, so everything here starts lazily.
/// </summary>
public class MemberList : MonoBehaviour
{
	public GameObject CardPrefab;
	public ScrollRect SlideArea;
	public GameObject SlideObject;
	public List<ListMember> CardList = new List<ListMember>();
	[HideInInspector]
	public GameObject SelectedMember;
	[HideInInspector]
	public bool AllowPress = true;
	/// <summary>
	/// True: Load puts cards on the fixed pitch; false: the cards are placed by their owner.
	/// </summary>
	[HideInInspector]
	public bool FixedSize = true;
	/// <summary>
	/// True: the content is also clamped while a plain OnScroll(dir) runs.
	/// </summary>
	[HideInInspector]
	public bool UseMathClamp = false;
	/// <summary>
	/// Rest position of SlideObject, the start of the scroll range.
	/// </summary>
	[HideInInspector]
	public Vector3 SlideObjMin;

	public event Action<ListMember> OnSelect;

	protected bool ListHorizontal = true;
	protected Vector3 ListStart = Vector3.zero;
	protected float ListPitch = 50f;
	protected int ListVisible = 4;
	protected float ListRightOffset = 0f;
	protected int ListCount = 0;
	bool Initialized;

	const float PressSpeedLimit = 40f;

	protected void InitList()
	{
		if (Initialized)
			return;
		Initialized = true;
		if (SlideObjMin == Vector3.zero)
			SlideObjMin = SlideObject.transform.localPosition;
	}

	public void SetParametersHorizontal(Vector3 start, float cardOffset, int visibleCount)
	{
		ListHorizontal = true;
		SetParameters(start, cardOffset, visibleCount);
	}

	public void SetParametersVertical(Vector3 top, float cardOffset, int visibleCount)
	{
		ListHorizontal = false;
		SetParameters(top, cardOffset, visibleCount);
	}

	void SetParameters(Vector3 start, float cardOffset, int visibleCount)
	{
		InitList();
		ListStart = start;
		ListPitch = cardOffset;
		ListVisible = visibleCount;
	}

	public void SetRightOffset(float offset)
	{
		ListRightOffset = offset;
	}

	/// <summary>
	/// Shows count cards with Index 0..count-1 (CardList[i] holds index i), making the missing ones
	/// from CardPrefab and hiding the rest.
	/// </summary>
	public void Load(int count)
	{
		InitList();
		if (count < 0)
			count = 0;
		while (CardList.Count < count)
		{
			GameObject obj = Instantiate(CardPrefab);
			obj.transform.SetParent(SlideObject.transform);
			obj.transform.localScale = Vector3.one;
			CardList.Add(obj.GetComponent<ListMember>());
		}
		for (int i = 0; i < CardList.Count; i++)
		{
			ListMember card = CardList[i];
			if (i < count)
			{
				card.Index = i;
				card.gameObject.SetActive(true);
				card.SetType(i);
				card.UpdateInfo();
			}
			else
			{
				card.gameObject.SetActive(false);
			}
		}
		ListCount = count;
		if (FixedSize)
			PlaceCards(count);
	}

	/// <summary>
	/// Lays the first count cards out from the start point, the card offset apart (down for a vertical
	/// list).
	/// </summary>
	protected virtual void PlaceCards(int count)
	{
		for (int i = 0; i < count && i < CardList.Count; i++)
		{
			Vector3 pos = ListStart;
			if (ListHorizontal)
				pos.x += i * ListPitch;
			else
				pos.y -= i * ListPitch;
			CardList[i].transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Length of the content hidden beyond the view for count cards.
	/// </summary>
	protected virtual float GetHiddenLength(int count)
	{
		if (count <= ListVisible)
			return 0f;
		return (count - ListVisible) * ListPitch + ListRightOffset;
	}

	public virtual void OnScroll(Vector2 dir)
	{
		UpdatePressState();
		if (UseMathClamp)
			ClampContent(ListCount);
	}

	/// <summary>
	/// A fast scroll blocks presses, and the content is kept inside the range of count cards: a
	/// horizontal list moves left from SlideObjMin, a vertical one up.
	/// </summary>
	public void OnScroll(Vector2 dir, int count)
	{
		UpdatePressState();
		ClampContent(count);
	}

	void UpdatePressState()
	{
		if (SlideArea.velocity.magnitude > PressSpeedLimit)
			AllowPress = false;
	}

	protected void ClampContent(int count)
	{
		InitList();
		Vector3 pos = SlideObject.transform.localPosition;
		float hidden = GetHiddenLength(count);
		bool clamped = false;
		if (ListHorizontal)
		{
			float x = Mathf.Clamp(pos.x, SlideObjMin.x - hidden, SlideObjMin.x);
			clamped = x != pos.x;
			pos.x = x;
		}
		else
		{
			float y = Mathf.Clamp(pos.y, SlideObjMin.y, SlideObjMin.y + hidden);
			clamped = y != pos.y;
			pos.y = y;
		}
		if (clamped)
		{
			SlideArea.StopMovement();
			SlideObject.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// A press is allowed unless it ends a fast drag; once the list is nearly still presses are
	/// allowed again.
	/// </summary>
	public bool IsAllowPress()
	{
		if (SlideArea.velocity.magnitude < 1f)
			AllowPress = true;
		return AllowPress;
	}

	/// <summary>
	/// Selects the card under the pointer.
	/// </summary>
	public void OnPress()
	{
		if (!IsAllowPress())
			return;
		ListMember card = MainController.Instance.GetSelectedMember();
		if (card != null)
			Select(card);
	}

	/// <summary>
	/// Deselects the other cards, marks card as selected and raises OnSelect with it.
	/// </summary>
	public void Select(ListMember card)
	{
		foreach (ListMember other in CardList)
		{
			if (other != card && other.IsSelected)
				other.Reset();
		}
		card.Press();
		SelectedMember = card.gameObject;
		if (OnSelect != null)
			OnSelect(card);
	}

	public void ResetAll()
	{
		foreach (ListMember card in CardList)
			card.Reset();
		SelectedMember = null;
	}

	public void ClearAllSelects()
	{
		ResetAll();
	}
}
