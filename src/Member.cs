/// <summary>
/// Holds one participant's ranking stats, with PlayerID and Name stored in the PublicUser object
/// rather than in fields. UpdateInfo copies everything except Rank and Active. It sets Name before
/// replacing PublicData, so afterwards PublicData is the other member's own object.
/// </summary>
public class Member
{
    public int Rank;
    public int Rating;
    public int Losses;
    public int Wins;
    public int Rewarded;
    public int FightPerformed;
    public bool Active;

    public PublicUser PublicData;

    public Member()
    {
        this.PublicData = new PublicUser();
    }

    public int PlayerID
    {
        get
        {
            return PublicData.UserID;
        }
        set
        {
            PublicData.UserID = value;
        }
    }

    public string Name
    {
        get
        {
            return PublicData.UserName;
        }
        set
        {
            PublicData.UserName = value;
        }
    }

    public void UpdateInfo(Member updatedMember)
    {
        Name = updatedMember.Name;
        Rating = updatedMember.Rating;
        Losses = updatedMember.Losses;
        Wins = updatedMember.Wins;
        FightPerformed = updatedMember.FightPerformed;
        Rewarded = updatedMember.Rewarded;
        PublicData = updatedMember.PublicData;
    }

}
