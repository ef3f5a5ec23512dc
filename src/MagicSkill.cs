using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle spell button: its fill shows the spell energy against the spell price; pressing a full
/// button casts the spell.
/// </summary>
public class MagicSkill : MonoBehaviour
{
    public int ID = 1;
    public Image FillImage;
    public float Fill;

    public MagicSkillStat GetSkillStat()
    {
        return BalanceController.GetMagicStat(ID);
    }

    public void SetFill(float value)
    {
        Fill = value;
        FillImage.fillAmount = Mathf.Clamp(value, 0f, 1f);
    }

    public void Press()
    {
        if (Fill >= 1f)
            BattleInterface.Instance.SpellBegin(GetSkillStat());
    }
}
