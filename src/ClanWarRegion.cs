/*
 * A clan war region's data with bonuses per clan level. AddBonus keeps the first bonus for a level
 * and ignores later ones, and GetBonus gives null for a level with none.
 */
using System.Collections.Generic;


	public class ClanWarRegion
	{
		public int ID;
		public int DynamicID;
		public string RegionName;
		public string Description;
		public int IsDefault;
		public bool Captured;
		public int RealGoldIncome;
		public int RealCrystalIncome;
		public int CaptureTime;	
	
		
		public Dictionary<int,RegionBonus> RegionBonusList = new Dictionary<int, RegionBonus>();
		
		public void AddBonus(RegionBonus bonus)
		{
			if(RegionBonusList.ContainsKey(bonus.ClanLevel)==false)
			{
				RegionBonusList.Add(bonus.ClanLevel,bonus);
			}
		}
		
		public RegionBonus GetBonus(int clan_level)
		{
			if(RegionBonusList.ContainsKey(clan_level))
			{
				return RegionBonusList[clan_level];
			}
			else
			{
				return null;
			}
			
		}

	}
