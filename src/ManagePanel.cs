using UnityEngine;

/// <summary>
/// Buttons shown under the pressed hero card of the main strip. Which upgrade button shows
/// depends on the hero's state: level up, choose a class, raise rarity, or none at max level;
/// team membership picks the add or remove button. The buttons act on CurrentCard.
/// </summary>
public class ManagePanel : MonoBehaviour
{
    public enum ButtonState { ClassLevel, NormalLevel, RarityLevel, MaxLevel }

    public static ManagePanel Instance;

    public GameObject Root;
    public GameObject LevelButton, ClassButton, RarityButton, ToTeamButton, FromTeamButton;
    public float HideTime = 0.2f;

    public bool ButtonsOpened = false;
    public HeroCard CurrentCard;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public void ShowButtons(ButtonState state, HeroCard card, bool isChoosen)
    {
        CancelInvoke("CloseRoot");
        CurrentCard = card;
        LevelButton.SetActive(state == ButtonState.NormalLevel);
        ClassButton.SetActive(state == ButtonState.ClassLevel);
        RarityButton.SetActive(state == ButtonState.RarityLevel);
        ToTeamButton.SetActive(!isChoosen);
        FromTeamButton.SetActive(isChoosen);
        Vector3 pos = Root.transform.position;
        pos.x = card.transform.position.x;
        Root.transform.position = pos;
        Root.SetActive(true);
        ButtonsOpened = true;
    }

    /// <summary>
    /// A smooth hide leaves the buttons up for HideTime before they go.
    /// </summary>
    public void HideButtons(bool smooth)
    {
        ButtonsOpened = false;
        if (smooth)
            Invoke("CloseRoot", HideTime);
        else
            CloseRoot();
    }

    void CloseRoot()
    {
        Root.SetActive(false);
    }

    public void PressHero()
    {
        HideButtons(false);
        CurrentCard.OpenHeroWindow();
    }
    public void PressClass()
    {
        HideButtons(false);
        CurrentCard.OpenClassWindow();
    }
    public void PressTraining()
    {
        HideButtons(false);
        CurrentCard.OpenTraining();
    }
    public void PressInventory()
    {
        HideButtons(false);
        CurrentCard.OpenInventoryWindow();
    }
    public void PressToTeam()
    {
        HideButtons(false);
        CurrentCard.ToTeam();
    }
    public void PressFromTeam()
    {
        HideButtons(false);
        CurrentCard.FromTeam();
    }
}
