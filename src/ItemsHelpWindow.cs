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

    /// <summary>
    /// Only stat ID 3 raises all three attributes, by the rounded value, and marks them green.
    /// </summary>
    public void SetData(Item MyItem)
    {
        Hero CurrentHero = ProfileItems.Instance.SelectedMember.GetComponent<MiniProfile>().MyHero;
        float PowerLabel = CurrentHero.Strength, AgilityLab = CurrentHero.Agility, IntellectLab = CurrentHero.Intellect;
        ClearData(CurrentHero);
        if (MyItem.ItemStatID == 3)
        {
            PowerLabel += Mathf.RoundToInt(MyItem.ItemStatValue);
            AgilityLab += Mathf.RoundToInt(MyItem.ItemStatValue);
            IntellectLab += Mathf.RoundToInt(MyItem.ItemStatValue);

            PoweLabel.color = Color.green;
            AgilityLabel.color = Color.green;
            this.IntellectLabel.color = Color.green;
        }
        // A "+" prefix appears only when the value differs from the base stat. It then shows the
        // new total, not the bonus.
        PoweLabel.text = PowerLabel == CurrentHero.Strength ? ": " + PowerLabel.ToString() : ": +" + PowerLabel.ToString();
        AgilityLabel.text = AgilityLab == CurrentHero.Agility ? ": " + AgilityLab.ToString() : ": +" + AgilityLab.ToString();
        IntellectLabel.text = IntellectLab == CurrentHero.Intellect ? ": " + IntellectLab.ToString() : ": +" + IntellectLab.ToString();
        NameLabel.text = MyItem.Name;
        Description.text = MyItem.Description;
        HelpClosePanel.SetActive(true);
    }


    /// <summary>
    /// Clears the colours and texts, while the stat labels themselves are overwritten by SetData.
    /// </summary>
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
