/*
 * Fills one spell row of the battle science screen from the spell's branch data: it builds two
 * short descriptions, one for each variant, marks the chosen variant through ArrowState and loads
 * the two variant icons. Clicking a side records that choice locally, sends it to the server only
 * if it changed, and then focuses the shared BattleScienceWindow on this spell. UpdateInfo must
 * run before SelectLeft or SelectRight, because those use CurrentBranch and CurrentUpgrade.
 */
using UnityEngine;

using UnityEngine.UI;

public class BattleSciencePanel : MonoBehaviour
{
    public ArrowState StateControl;
    public Text Desc1;
    public Text Desc2;

    public GameObject SelectLine;

    public int SpellID;

    public Image IconLeft;
    public Image IconRight;

    BattleScienceSkill CurrentUpgrade;
    BattleScienceBranch CurrentBranch;

	void Start ()
    {
	}
    public void UpdateInfo()
    {
        CurrentBranch = BalanceController.Instance.GetBattleBranch(SpellID);
        // Level is treated as 1-based, so the current skill index is Level minus 1, clamped to 0;
        // levels 0 and 1 both show index 0.
        int offset = CurrentBranch.Level - 1;
        if (offset < 0)
        {
            offset = 0;
        }
        CurrentUpgrade = CurrentBranch.GetSkillByIndex(offset);
        string description1 = TextController.Instance.getText(CurrentBranch.DescLeftShort);
        string description2 = TextController.Instance.getText(CurrentBranch.DescRightShort);
        // Placeholders are filled in this order: <x> gets the activation price, <y> the damage and
        // <t> the target count.
        description1 = description1.Replace("<x>", CurrentUpgrade.Spell1.ActivationPrice.ToString());
        if (CurrentBranch.BranchID != Enums.BattleSpellType.Fireball)
        {
            description1 = description1.Replace("<y>", CurrentUpgrade.Spell1.Damage.ToString());
        }
        else
        {
            // The cast truncates Damage to an int before the float division, so for Fireball 2500
            // is shown as 2.5.
            description1 = description1.Replace("<y>", ((int)CurrentUpgrade.Spell1.Damage / 1000f).ToString());
        }
        description1 = description1.Replace("<t>", CurrentUpgrade.Spell1.TargetNumber.ToString());

        description2 = description2.Replace("<x>", CurrentUpgrade.Spell2.ActivationPrice.ToString());
        if (CurrentBranch.BranchID != Enums.BattleSpellType.Fireball)
        {
            description2 = description2.Replace("<y>", CurrentUpgrade.Spell2.Damage.ToString());
        }
        else
        {
            description2 = description2.Replace("<y>", ((int)CurrentUpgrade.Spell2.Damage / 1000f).ToString());
        }
        description2 = description2.Replace("<t>", CurrentUpgrade.Spell2.TargetNumber.ToString());

        Desc1.text = description1;
        Desc2.text = description2;

        // Any Choice other than 1 or 2 hides both arrows and the check mark.
        if (CurrentBranch.Choice == 1)
        {
            StateControl.Select1();
        }
        else if (CurrentBranch.Choice == 2)
        {
            StateControl.Select2();
        }
        else
        {
            StateControl.Unselect();
        }

        // Icon keys are the spell ID followed by the side number; for example, SpellID 3 gives
        // "31" and "32". A missing icon keeps the current sprite.
        string iconTextLeft = string.Empty + SpellID + "1";
        string iconTextRight = string.Empty + SpellID + "2";

        Sprite icon = Storage.Instance.GetBattleScienceIcon(iconTextLeft);
        if (icon != null)
        {
            IconLeft.sprite = icon;
        }
        Sprite icon2 = Storage.Instance.GetBattleScienceIcon(iconTextRight);
        if (icon2 != null)
        {
            IconRight.sprite = icon2;
        }
            // The highlight is always cleared here; BattleScienceWindow.UpdateAll calls
            // MakeSelected after UpdateInfo to turn it back on for the current spell.
            SelectLine.SetActive(false);
    }

    public void MakeSelected(bool value)
    {
        SelectLine.SetActive(value);
    }

    public void SelectLeft()
    {
        // Choice is updated locally before the server call returns, so repeated clicks on the same
        // side send no further requests.
        if (CurrentBranch.Choice != 1)
        {
            CurrentBranch.Choice = 1;
            ServerController.Instance.ChoiceBattleScience(CurrentBranch.DynamicID, 1);
        }

        BattleScienceWindow.Instance.SetCurrentSpell(SpellID, CurrentUpgrade);
    }

    public void SelectRight()
    {
        if (CurrentBranch.Choice != 2)
        {
            CurrentBranch.Choice = 2;
            ServerController.Instance.ChoiceBattleScience(CurrentBranch.DynamicID, 2);
        }
        BattleScienceWindow.Instance.SetCurrentSpell(SpellID, CurrentUpgrade);
    }
}
