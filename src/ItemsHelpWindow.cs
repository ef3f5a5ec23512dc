/*
 * Shows an item's name and description along with the selected hero's strength, agility and
 * intellect as they would be with that item. SetData reads the hero from ProfileItems' selected
 * member, so a member must be selected first. Close hides the window and clears the close labels
 * on the inventory containers.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemsHelpWindow : MonoBehaviour
{
    public Text NameLabel, Description, PoweLabel, AgilityLabel, IntellectLabel;
    public GameObject HelpClosePanel;

    public static ItemsHelpWindow Instance;

    void Awake()
    {
        Instance = this;
    }

    public void SetData(Item MyItem)
    {
        Hero CurrentHero = ProfileItems.Instance.SelectedMember.GetComponent<MiniProfile>().MyHero;
        float power = CurrentHero.Strength, agility = CurrentHero.Agility, intellect = CurrentHero.Intellect;
        // Colours are reset to white first, so a highlight from a previously shown item does not
        // carry over.
        ClearData(CurrentHero);
        // Only stat ID 3 changes all three attributes, each by the rounded value; for example, a
        // value of 2.6 adds 3 to each.
        if (MyItem.ItemStatID == 3)
        {
            power += Mathf.RoundToInt(MyItem.ItemStatValue);
            agility += Mathf.RoundToInt(MyItem.ItemStatValue);
            intellect += Mathf.RoundToInt(MyItem.ItemStatValue);

            PoweLabel.color = Color.green;
            AgilityLabel.color = Color.green;
            this.IntellectLabel.color = Color.green;
        }
        // A changed value is shown as its new total with a "+" prefix; for example, strength 10
        // with a bonus of 3 reads ": +13".
        PoweLabel.text = power == CurrentHero.Strength ? ": " + power.ToString() : ": +" + power.ToString();
        AgilityLabel.text = agility == CurrentHero.Agility ? ": " + agility.ToString() : ": +" + agility.ToString();
        IntellectLabel.text = intellect == CurrentHero.Intellect ? ": " + intellect.ToString() : ": +" + intellect.ToString();
        NameLabel.text = MyItem.Name;
        Description.text = MyItem.Description;
        HelpClosePanel.SetActive(true);
    }


    public void ClearData(Hero TempHero)
    {
        PoweLabel.color = Color.white;
        AgilityLabel.color = Color.white;
        IntellectLabel.color = Color.white;
        NameLabel.text = string.Empty;
        Description.text = string.Empty;
    }

    public void Close()
    {
        Inventory.Instance.ClearAllButtons();
        gameObject.SetActive(false);
        HelpClosePanel.SetActive(false);
    }
}
