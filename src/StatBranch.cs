/*
 * Holds one branch's upgrades in an IndexedDictionary keyed by upgrade ID, and tracks how far
 * along that list the player has got. AddUpgrade fills the list. Lookups go by position or by ID.
 * UpdateBranchProgress raises Progress to the 1-based position of the reported upgrade.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public class StatBranch
{
	public ObscuredInt ID;
	public string Name, Description;
	public ObscuredInt Progress;
	public ObscuredInt NeedLevel;
	public ObscuredFloat TotalBonus = 0f, OpponentBonus = 0f;
	public IndexedDictionary UpgradeList;

	public StatBranch( int id, int req_lvl, string n, string d )
	{
		ID = id;
		Name = n;
		Description = d;
		NeedLevel = req_lvl;
		UpgradeList = new IndexedDictionary();
	}
	
	public void AddUpgrade( StatUpgrade upgrade )
	{
		UpgradeList.Add( (int)upgrade.ID, upgrade );
	}
	
	public StatUpgrade GetUpgrade( int index )
	{
		if( index < 0 || index > UpgradeList.Count ) {
			Debug.Log( "No element at this stat index" );
			return null;
		} else
			return (StatUpgrade)UpgradeList.ElementAtIndex( index );
	}
	
	public StatUpgrade GetUpgradeByID( int id )
	{
		if( UpgradeList.ContainsKey( id ) )
			return (StatUpgrade)UpgradeList[id];
		else
			return null;
	}
	
	public bool UpdateBranchProgress( int upgrade_id )
	{
		if( UpgradeList.ContainsKey( upgrade_id ) ) {
			int index = UpgradeList.IndexOf( upgrade_id );
			index++;
			
			// Progress only grows: reporting position 3 and then position 1 leaves it at 4.
			if( index > (int)Progress ) {
				Progress = index;
			}
			return true;
		}
		return false;
	}
}
