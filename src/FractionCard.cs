/*
 * A list entry that shows one quest group: its localized name, reputation as value over maximum, a
 * reputation rank, a quest count and an icon. UpdateInfo turns the entry's list Index into a group
 * number, looks the group up in BalanceController and fills every label from it. Locked groups get
 * the disabled material on both background and icon. MakeSelected and MakeReset only tween the
 * card's own Image colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class FractionCard : ListMember
{

    public Text NameLabel;
    public Text ReputationLabel;
    public Text QuestsLabel;
    /// <summary>
    /// 1-based group number, set in UpdateInfo from the 0-based list Index, so Index 0 shows group
    /// 1.
    /// </summary>
    public int Fraction;
    public Text ReputationStatus;


    private QuestGroup currentFraction;

    public Image Icon;
    public Image Background;

    public override void SetType(int i)
    {
    }

    public override void MakeSelected()
    {
        var image = GetComponent<Image>();

        var tweenConfig = new GoTweenConfig()
        .colorProp("color", QuestWindow.Instance.SelectedColor);



        // Selection fades in over 0.3 s; MakeReset returns to white faster, in 0.1 s.
        Go.to(image, .3f, tweenConfig);
    }

    public override void MakeReset()
    {
        var image = GetComponent<Image>();

        var tweenConfig = new GoTweenConfig()
        .colorProp("color", Color.white);



        Go.to(image, .1f, tweenConfig);
    }

    public override void UpdateInfo()
    {
        Fraction = Index + 1;

        currentFraction = BalanceController.Instance.GetQuestGroup(Fraction);

        // When no group exists for this number, the card keeps whatever it showed before.
        if (currentFraction != null)
        {
            if (currentFraction.IsUnlocked())
            {
                // A null material restores default rendering, which undoes the disabled look a
                // recycled card may still carry.
                Background.material = null;
                Icon.material = null;
            }
            else
            {
                Background.material = Interface.Instance.DisabledMaterial;
                Icon.material = Interface.Instance.DisabledMaterial;
            }

            string NameKey = currentFraction.Name;

            string nameText = TextController.Instance.getText(NameKey);

            nameText = nameText.ToUpper();

            NameLabel.text = nameText;

            // The cast drops any fractional part, and this same rep value feeds both the label and
            // the rank lookup.
            int rep = (int)currentFraction.Reputation;


            string RepValue = string.Empty + rep;

            string RepLabel = RepValue + "/" + currentFraction.MaxReputation;

            ReputationLabel.text = RepLabel;

            Enums.Reputation rank = QuestController.Instance.getReputation(rep, (int)currentFraction.ID);

            ReputationStatus.text = TextController.Instance.getReputationText((int)rank);

            QuestsLabel.text = QuestController.Instance.getQuestCount(Fraction).ToString();

            Sprite FractionIcon = Storage.Instance.GetQuestGroupIcon(Fraction);

            // The icon is only replaced when storage has a sprite; SetNativeSize then resizes the
            // Image to that sprite's pixel size.
            if (FractionIcon != null)
            {
                Icon.sprite = FractionIcon;
                Icon.SetNativeSize();

            }
        }
    }
}
