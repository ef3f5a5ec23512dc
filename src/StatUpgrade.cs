/*
 * Record for one stat upgrade: its bonus, price, level gate and ReqID. Upgraded starts false
 * because the constructor never sets it.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class StatUpgrade
{
	public ObscuredInt ID;
	public ObscuredInt StatID;
	public ObscuredFloat BonusValue;
	public ObscuredInt ReqID;
	public ObscuredInt Price;
	public ObscuredInt NeedLevel;
	  
	public ObscuredBool Upgraded;
	
	public StatUpgrade( int id, int stat_id, float bonus, int req_id, int req_lvl, int price )
	{
		ID = id;
		StatID = stat_id;
		BonusValue = bonus;
		ReqID = req_id;
		Price = price;
		NeedLevel = req_lvl;
	}
}
