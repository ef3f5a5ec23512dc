using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A faction quest: a fight against NPCList paid with quest points. ID is the static quest,
/// DynamicID the player's instance of it on the server.
/// </summary>
public class Quest
{
	public ObscuredInt ID;
	public ObscuredInt DynamicID;
	public string Name = string.Empty;
	public string Description = string.Empty;
	public ObscuredInt GoldReward;
	public ObscuredInt CrystalReward;
	public ObscuredInt ExpReward;
	public ObscuredInt ReputationReward;
	public ObscuredInt QuestPoints;
	public List<NPCStat> NPCList = new List<NPCStat>();
	public ObscuredBool InProgress = false;
}
