/*
 * Binds a battle profile widget to one HeroAI. SetHero stores the hero, Start copies the icon for
 * the hero's class from the battle interface, and each UpdateInfo call pushes the hero's health
 * percentage into the HP bar. When the bar's fill reaches zero, the profile adds itself once to
 * the fight controller's KickProfiles list. SetStars turns on star objects at slot indexes chosen
 * from the star count.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Examples;

/// <summary>
/// Serializable holder of a spell's ID, fill amount and price, kept in obscured types; the empty
/// constructor leaves all three at their defaults.
/// </summary>
[Serializable]
public class SpellStatus
{
    public ObscuredInt ID;
    public ObscuredFloat fill;
    public ObscuredInt SpellPrice;

    public SpellStatus()
    {

    }
}

public class BattleProfile : MonoBehaviour
{
    public ColorBar HPBar;
    public HeroAI CurrentHero;
    public Image Icon;
    BattleIcon HeroIcon;
    public List<GameObject> Stars = new List<GameObject>();
    /// <summary>
    /// Stays 0 until the profile is queued for removal and then becomes 1, so UpdateInfo adds this
    /// profile to KickProfiles at most once.
    /// </summary>
    int Dead = 0;
    public void SetHero(HeroAI hero)
    {
        CurrentHero = hero;
    }

    public void UpdateInfo()
    {
        if (HPBar != null)
        {
            if (CurrentHero != null)
            {
                float value = CurrentHero.GetHealthPercents();
                HPBar.SetProgress(value);
                // Tests the bar's fill amount after SetProgress rather than the health value, so
                // death is judged by what the bar shows.
                if (HPBar.bar.fillAmount <= 0 && Dead == 0)
                {
                    FightController.Instance.KickProfiles.Add(this);
                    Dead = 1;
                }
            }
        }
    }
    /// <summary>
    /// Fills slots from the middle outward: 3 stars gives slots 2, 3 and 4. Any count outside 1 to
    /// 6 gives an empty array, so no star turns on.
    /// </summary>
    public int[] GetStarsCount(int CountStars)
    {
        switch (CountStars)
        {
            case 1:
                return new int[] { 3 };
            case 2:
                return new int[] { 2, 3 };
            case 3:
                return new int[] { 2, 3, 4 };
            case 4:
                return new int[] { 1, 2, 3, 4 };
            case 5:
                return new int[] { 0, 1, 2, 3, 4 };
            case 6:
                return new int[] { 0, 1, 2, 3, 4, 5 };
            default:
                return new int[] { };
        }
    }
    /// <summary>
    /// A count of 6 reads index 5, so Stars needs six entries. Stars lit by an earlier call are
    /// never turned off here.
    /// </summary>
    public void SetStars(int StarsCount)
    {
        int[] slots = GetStarsCount(StarsCount);

        List<int> indexes = new List<int>();
        indexes.AddRange(slots);
        foreach (int i in indexes)
            Stars[i].SetActive(true);
    }
    void Start()
    {
        // Start reads CurrentHero, so SetHero must be called before Unity runs Start.
        Hero h = CurrentHero.GetHeroProfile();
        HeroIcon = BattleInterface.Instance.GetHeroIcon(h.BasicClass);
        // When there is no icon for the hero's class, the Icon image keeps its current sprite and
        // position.
        if (HeroIcon != null)
        {
            Icon.sprite = HeroIcon.GetComponent<Image>().sprite;
            Icon.SetNativeSize();
            Icon.transform.localPosition = HeroIcon.transform.localPosition;
        }
    }
}
