using UnityEngine;

/// <summary>
/// A card of a MemberList. Index is its position in the list's data; the list sets it and then
/// calls UpdateInfo. The hooks are empty here, so a plain ListMember works as a selectable card.
/// </summary>
public class ListMember : MonoBehaviour
{
	public int Index;
	bool selected;

	public bool IsSelected
	{
		get { return selected; }
	}

	public virtual void UpdateInfo()
	{
	}

	public virtual void SetType(int i)
	{
	}

	public virtual void MakeSelected()
	{
	}

	public virtual void MakeReset()
	{
	}

	public virtual void Press()
	{
		selected = true;
		MakeSelected();
	}

	public void Reset()
	{
		selected = false;
		MakeReset();
	}
}
