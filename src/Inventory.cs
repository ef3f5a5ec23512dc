/*
 * Holds the inventory screen's shared UI references, such as wear-slot containers, item-level
 * groups and stat labels, and reapplies saved cloth bonuses to heroes. Load pairs every hero in
 * Player with the item records in OnlineBuffer's cloth-at-unit dictionary. For each worn copy it
 * finds, it asks InventoryItems.SetClothBonuses to add that item's stat bonus to the hero.
 * LoadHero fills the stat labels and profile for one hero, and the container helpers scan
 * ClothContainers in list order. Instance is assigned in Awake, so other components must reach it
 * only after that.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
public class SelectCellImages
{
    public Sprite GreenSelect;
    public Sprite RedSelect;
}

[System.Serializable]
public class ItemLevelImage
{
    public Sprite OneLevel;
    public Sprite TwoLevel;
    public Sprite ThreeLevel;
}

[System.Serializable]
public class BackgroundCloth
{
    public Sprite FillContainer;
    public Sprite EmptyContainer;
}

public class Inventory : MonoBehaviour
{
    public static Inventory Instance;
    public GameObject ClothInfoPanel;

    public HeroProfile CurrentHeroProfile;

    public Text HealthLabel, LevelLabel, AttackPowerLabel, RareLabel, NameLabel;

    public List<ClothContainer> ClothContainers = new List<ClothContainer>();

    public SelectCellImages SelectImages = new SelectCellImages();

    public BackgroundCloth ClothBacks = new BackgroundCloth();

    public ItemLevelImage LevelImages = new ItemLevelImage();

    public GameObject ResetFilterPanel;

    public GameObject TutorialPanel;

    public ItemsCreatePlace[] ItemLevels;

    void Awake ()
    {
        // Later registrations overwrite this, so the most recently awakened Inventory is the one
        // every Inventory.Instance call reaches.
        Instance = this;
    }

    // Use this for initialization
    void Start () {
	
	}

    public void Load()
    {
        // The loops below read this copy of the buffer's entries rather than enumerating the
        // buffer dictionary itself.
        Dictionary<int, Item> AllClothOld = new Dictionary<int, Item>();
        // Keyed by server ID but checked by value, so an ItemOnHero record that already granted a
        // bonus is skipped on later passes.
        Dictionary<int, Item.ItemOnHero> ExistOld = new Dictionary<int, Item.ItemOnHero>();
        foreach (var data in OnlineBuffer.Instance.ClothAtUnit)
        {
            AllClothOld.Add(data.Key, data.Value);
        }
        foreach (var hero in Player.Instance.AllHeroes)
        {
            foreach (var data in AllClothOld)
            {
                foreach (var copy in data.Value.itemsOnHero)
                {
                    if (hero.ID == copy.Value.heroID && !ExistOld.ContainsValue(copy.Value))
                    {
                        bool InPercent = false;
                        // Stat IDs above 7 are percentage stats, matching Item.StatValueString;
                        // for example stat 8 with value 0.05 is shown as 5 %.
                        if (data.Value.ItemStatID > 7)
                        {
                            InPercent = true;
                        }
                        InventoryItems.Instance.SetClothBonuses(data.Value.ItemStatID, hero, data.Value.ItemStatValue, InPercent, true, OnlineBuffer.Instance.ClothAtUnit[data.Key]);
                        ExistOld.Add(copy.Key, data.Value.itemsOnHero[copy.Key]);
                        // Leaving after the first matching copy means a hero gains at most one
                        // bonus per item entry here, even if it wears two copies of that item.
                        break;
                    }
                }
            }
        }
    }

    public void ClearAllButtons()
    {
        foreach (var container in ClothContainers)
        {
            container.SetActiveCloseLabel(false);
        }
    }

    /// <summary>
    /// Returns the first container in list order whose icon has no sprite, or null when all are
    /// filled or the list is empty.
    /// </summary>
    public ClothContainer FirstEmptyClothContainer()
    {
        foreach (var container in ClothContainers)
        {
            if (container.Icon.sprite == null)
            {
                return container;
            }
        }
        return null;
    }

    public void LoadHero(Hero TempHero, int BasicClassID, int SubClassID, Enums.ProfileType Type = Enums.ProfileType.Dynamic, bool Gold = false)
    {
        HealthLabel.text = TempHero.Health.ToString();
        AttackPowerLabel.text = TempHero.AttackPower.ToString();
        LevelLabel.text = TempHero.Level.ToString();
        NameLabel.text = TextController.Instance.getRarityText(TempHero.RarityID);
        RareLabel.text = TempHero.FullName;
        CurrentHeroProfile.UpdateProfile(BasicClassID, SubClassID, Type, Gold, true);
    }

    public void OpenHelpCloth()
    {
        ClothInfoPanel.SetActive(true);
    }

    public void OpenTutorial()
    {
        TutorialPanel.SetActive(true);
    }

    public void CloseTutorial()
    {
        TutorialPanel.SetActive(false);
    }
}
