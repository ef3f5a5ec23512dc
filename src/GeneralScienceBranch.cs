using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A general science branch: upgrades bought in order; Progress is how many are bought.
/// </summary>
public class GeneralScienceBranch
{
	public ObscuredInt ID;
	public string Name = string.Empty;
	public ObscuredInt Progress = 0;
	public IndexedDictionary UpgradeList = new IndexedDictionary();

	public void AddUpgrade(GeneralUpgrade upgrade)
	{
		UpgradeList.Add((int)upgrade.ID, upgrade);
	}

	/// <summary>
	/// Null outside the list.
	/// </summary>
	public GeneralUpgrade GetUpgradeByIndex(int index)
	{
		return (GeneralUpgrade)UpgradeList.ElementAtIndex(index);
	}

	public GeneralUpgrade GetUpgradeByID(int id)
	{
		if (UpgradeList.ContainsKey(id))
			return (GeneralUpgrade)UpgradeList[id];
		return null;
	}
}
