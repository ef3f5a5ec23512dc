using UnityEngine;

/// <summary>
/// A vertical MemberList of chat cards, whose heights follow their text: each card starts below
/// the previous one, at least the card offset lower.
/// </summary>
public class ChatMemberList : MemberList
{
	float ContentLength;

	protected override void PlaceCards(int count)
	{
		Vector3 pos = ListStart;
		ContentLength = 0f;
		for (int i = 0; i < count && i < CardList.Count; i++)
		{
			ListMember card = CardList[i];
			card.transform.localPosition = pos;
			float step = Mathf.Max(ListPitch, CardHeight(card));
			pos.y -= step;
			ContentLength += step;
		}
	}

	float CardHeight(ListMember card)
	{
		RectTransform rect = card.GetComponent<RectTransform>();
		return rect != null ? rect.GetHeight() : 0f;
	}

	protected override float GetHiddenLength(int count)
	{
		float visible = ListVisible * ListPitch;
		return ContentLength > visible ? ContentLength - visible : 0f;
	}

	/// <summary>
	/// Takes away the card showing message index (a handled request or invite) before the server
	/// answers; the cards after it move up one index.
	/// </summary>
	public void RemoveCard(int index)
	{
		ListMember removed = null;
		foreach (ListMember card in CardList)
		{
			if (card.Index == index && card.gameObject.activeSelf)
			{
				removed = card;
				break;
			}
		}
		if (removed == null)
			return;
		// Kept hidden at the end for reuse: the shared action panel may sit under it.
		CardList.Remove(removed);
		removed.gameObject.SetActive(false);
		CardList.Add(removed);
		if (ListCount > 0)
			ListCount--;
		foreach (ListMember card in CardList)
		{
			if (card.Index > index)
				card.Index--;
		}
		PlaceCards(ListCount);
	}

	/// <summary>
	/// Moves the content to the last message.
	/// </summary>
	public void ScrollToEnd()
	{
		InitList();
		SlideArea.StopMovement();
		Vector3 pos = SlideObjMin;
		pos.y += GetHiddenLength(ListCount);
		SlideObject.transform.localPosition = pos;
	}
}
