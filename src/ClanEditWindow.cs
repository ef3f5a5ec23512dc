using UnityEngine;

/// <summary>
/// Clan editor: founds a clan (clan_create, the server takes its price) or changes the player's
/// clan (clan_edit). The fields start from the player's clan; join type 1 open, 2 by request,
/// 3 closed. Once the server has answered, the player's clan is shown.
/// </summary>
public class ClanEditWindow : MonoBehaviour
{
    public string ClanName = string.Empty, Description = string.Empty;
    public int JoinType = 1, MinGlory, Country = 1;

    void OnEnable()
    {
        ClanController clan = ClanController.Instance;
        if (ClanController.Joined)
        {
            ClanName = clan.ClanName;
            Description = clan.Description;
            JoinType = clan.JoinType;
            MinGlory = clan.MinGlory;
            Country = clan.CountryID;
        }
        ClanController.OnMembersUpdate += OnSaved;
    }

    void OnDisable()
    {
        ClanController.OnMembersUpdate -= OnSaved;
    }

    public void SetName(string text) { ClanName = text; }
    public void SetDescription(string text) { Description = text; }
    public void SetJoinType(int type) { JoinType = type; }
    public void SetMinGlory(int glory) { MinGlory = glory; }
    public void SetCountry(int country) { Country = country; }

    public void Save()
    {
        if (ClanController.Joined)
            ServerController.Instance.EditClan(ClanName, Description, JoinType, MinGlory, Country);
        else
            ServerController.Instance.CreateClan(ClanName, Description, JoinType, MinGlory, Country);
    }

    void OnSaved()
    {
        if (ClanController.Joined)
        {
            Close();
            Interface.Instance.OpenMyClan();
        }
    }

    public void Close()
    {
        Interface.Instance.CloseClanEditor();
    }
}
