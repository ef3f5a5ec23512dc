/*
 * Hero card list that is rebuilt from Player's AllHeroes each time it is enabled. It loads one
 * card per hero, fills each card's MiniProfile, and allows horizontal scrolling only when there
 * are more than six heroes. SetFirstHero selects a given hero, and PressProfile handles taps but
 * ignores them while the list is moving fast. Both selection paths redraw the chosen profile and
 * refresh InventoryItems.
 */
using UnityEngine;

public  class ProfileItems : MemberList
{
    public Transform LeftPoint;
    public float Offset=10;
    public Transform SlideObjStartPos;
    private int CardsCount;
    private bool Init;
    public static ProfileItems Instance;
    void Awake()
    {
        Instance = this;

    }
    void OnEnable()
    {
        Create(); 
    }
    
    private void Create()
    {
        CardsCount=Player.Instance.AllHeroes.Count;
        SlideObjMin = SlideObjStartPos.localPosition;
        // The 6 passed here matches the six-card threshold for scrolling below.
        SetParametersHorizontal(LeftPoint.position, Offset,6);
        FixedSize = false;
        UseMathClamp = true;
        // Load must run before the loop, because the loop expects CardList to hold at least
        // CardsCount entries.
        Load(CardsCount);
    
        for (int i=0;i<CardsCount;i++)
        {
            
            Hero hero = Player.Instance.AllHeroes[i];
            MiniProfile profile =CardList[i].GetComponentInChildren<MiniProfile>();
            profile.SetIcon(Storage.Instance.GetHeroMiniIcon(hero.BasicClass),true);
            profile.BasicClass = hero.BasicClass;
            profile.SubClass = hero.HeroSubClass;
            profile.HeroID = hero.ID;
            profile.MyHero = hero;
        }

        if (CardsCount>6)
        {
            SlideArea.horizontal = true;
        }
        else
        {
            SlideArea.horizontal = false;
        }
            
        Init = true;    
    }

    public void SetFirstHero(int HeroID)
    {

        ClearAllSelects();
        for (int i = 0; i < CardList.Count; i++)
        {


            // Only the first card with a matching HeroID is pressed, made the selected member and
            // redrawn; no match selects nothing.
            if (CardList[i].GetComponentInChildren<MiniProfile>().HeroID == HeroID)
            {
                MiniProfile mp = CardList[i].GetComponentInChildren<MiniProfile>();
                mp.GetComponent<ListMember>().Press();
                SelectedMember = mp.gameObject;


                // Heroes with RareLevel above 3 are drawn with the half flag.
                bool half = mp.MyHero.RareLevel > 3;
                mp.SetHero(mp.MyHero, half, Enums.ProfileType.Dynamic);
                break;
               
            }

        }
        // Filters are rebuilt here only when the first count entry is empty.
        if (InventoryItems.Instance.CountData[0] == string.Empty)
        {
            InventoryItems.Instance.UpdateFilters();
        }
    }
    public void Scroll(Vector2 dir)
    {
        // The passed direction is replaced by the ScrollRect's velocity, and speeds above 40 block
        // presses.
        dir = SlideArea.velocity;
        if (dir.magnitude > 40)
        {
            AllowPress = false;
        }
        else
        {
            AllowPress = true;
        }
    }
    public void PressProfile()
    {
        if (UIDRAGGER.Instance.CanSwithProfile)
        {
            // A nearly still list (speed 3 or less) re-allows presses; at speeds between 3 and 40
            // the flag keeps whatever Scroll last set.
            if (SlideArea.velocity.magnitude <= 3)
            {
                AllowPress = true;
            }
            if (AllowPress)
            {
                OnPress();

                InventoryItems.Instance.ClearAllSelects();
                // Reads the SelectedMember left by OnPress.
                MiniProfile mp = SelectedMember.GetComponent<MiniProfile>();
                bool half = mp.MyHero.RareLevel > 3;
                mp.SetHero(mp.MyHero, half, Enums.ProfileType.Dynamic);

                InventoryItems.Instance.UpdateFilters();
            }
        }
    }
}
