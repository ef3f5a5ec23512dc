using UnityEngine;

/// <summary>
/// Science rules: which science screens, general upgrades, hire types and skills are open, and
/// the skill unlock request. A general upgrade counts as bought when its position in its branch
/// is below the branch progress; an upgrade unknown to the static data requires nothing. Screens open by player level (the *Level fields).
/// </summary>
public class ScienceController : MonoBehaviour
{
    public static ScienceController Instance;

    public int GeneralLevel = 1;
    public int StatsLevel = 1;
    public int HeroesLevel = 1;
    public int BattleLevel = 1;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public int GetScienceLevelLimit(ScienceType type)
    {
        switch (type)
        {
            case ScienceType.General: return GeneralLevel;
            case ScienceType.Stats: return StatsLevel;
            case ScienceType.Heroes: return HeroesLevel;
            default: return BattleLevel;
        }
    }

    public bool IsScienceUnlocked(ScienceType type)
    {
        return Player.Instance.Level >= GetScienceLevelLimit(type);
    }

    public string GetScienceName(ScienceType type)
    {
        return TextController.Instance.getText("Label_Science" + type);
    }

    /// <summary>
    /// Index of the next general upgrade to buy in a branch.
    /// </summary>
    public int GetBranchProgress(int branch)
    {
        return (int)BalanceController.Instance.GetGeneralBranch(branch).Progress;
    }

    /// <summary>
    /// True when the general upgrade is bought or when no upgrade is required (id 0 or unknown);
    /// upgrade is the required upgrade, or null.
    /// </summary>
    public bool IsUpgradeBought(int upgradeID, out GeneralUpgrade upgrade)
    {
        upgrade = upgradeID > 0 ? BalanceController.Instance.GetGeneralUpgrade(upgradeID) : null;
        return upgrade == null || BalanceController.Instance.IsGeneralUpgradeBought(upgradeID);
    }

    public bool IsHireUnlocked(int hireID, out GeneralUpgrade requiredUpgrade)
    {
        requiredUpgrade = null;
        for (int i = 0; i < BalanceController.Instance.GetHireCount(); i++)
        {
            HireStat hire = BalanceController.Instance.GetHireByIndex(i);
            if (hire != null && hire.ID == hireID)
                return IsUpgradeBought(hire.ReqScience, out requiredUpgrade);
        }
        return true;
    }

    /// <summary>
    /// Number of skill pairs unlocked in a hero-type tree.
    /// </summary>
    public int getSkillProgress(int tree)
    {
        return (int)BalanceController.Instance.GetSkillBranch(tree).Progress;
    }

    public SkillUpgrade getSkill(int tree, int skillID)
    {
        return BalanceController.Instance.GetSkillBranch(tree).GetSkillByID(skillID);
    }

    /// <summary>
    /// Buys the skill pair that starts with skillNumber; the server answers with the new tree.
    /// </summary>
    public void UnlockSkills(int skillNumber)
    {
        ServerController.Instance.UpgradeUnitScience(skillNumber);
    }
}
