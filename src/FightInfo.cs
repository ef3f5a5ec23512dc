using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One PvP fight record; isWin is 1 when the attacker won.
/// </summary>
public class FightInfo
{
	public ObscuredInt attacker_id;
	public ObscuredInt defender_id;
	public ObscuredInt isWin;
	public ObscuredInt time;
}
