/// <summary>
/// Container of the small shared enums and constant sets.
/// </summary>
public static class Enums
{
	public enum ProfileType { Dynamic, Static, Hiden }

	/// <summary>
	/// Member names are the localisation keys (used through ToString()).
	/// </summary>
	public enum LabelType
	{
		Label_Lvl, Label_JoinType1, Label_JoinType2, Label_JoinType3,
		Label_Member, Label_Elder, Label_CoLeader, Label_Leader,
		Label_BuySlot, Label_NeedLevel, Label_QuestFaction
	}

	/// <summary>
	/// Ascending tiers; the numbers are the ids TextController.getReputationText expects.
	/// </summary>
	public enum Reputation { Neutral = 0, Friendly = 1, Respect = 2, Honorable = 3 }

	public enum ServerStatus { Disconnected, Connected, Registered }

	/// <summary>
	/// Codes of message windows (WarningWindow.Code in the scene).
	/// </summary>
	public enum WindowCode { UserInfoMessage = 1, NextIslandMessage = 2, UpRarityMessage = 7 }

	/// <summary>
	/// Hero basic types 1..5 (Hero.BasicType, cf. HeroType); types 4 and 5 are ranged.
	/// </summary>
	public enum BasicTypes { Warrior = 1, Tanker = 2, Healer = 3, Additional = 4, Mage = 5 }

	/// <summary>
	/// Battle spell branch ids (BattleScienceBranch.BranchID, an ObscuredInt), hence constants.
	/// </summary>
	public static class BattleSpellType
	{
		public const int Fireball = 1;
		public const int Ice = 2;
		public const int Lightning = 3;
		public const int ArrowWall = 4;
	}

	public enum TextType { HeroSubClass }

	public enum CityType { Village = 1, Town = 2, Castle = 3, Capital = 4 }

	public enum HireQuality { Common = 1, Rare = 2, Epic = 3 }
}
