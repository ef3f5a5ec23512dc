using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;


public class RaidMemberCard : MonoBehaviour
{
    public Image heroIcon;
    public Text playerName;
    public Text playerLevel;

    private int userID;
    private bool isClanUsers;

    /// <summary>
    /// Заполняет карточку участника рейда
    /// </summary>
    /// <param name="user">Данные участника</param>
    /// <param name="isClanUser">Клановый рейд?</param>
    public void setCard(PersonalRaidUser user, bool isClanUser)
    {
        // Kept so that a press opens the member list for this raid type and this user.
        isClanUsers = isClanUser;
        userID = (int)user.User.UserID;
        playerName.text = user.User.UserName;
        playerLevel.text = user.User.Level.ToString();
        // The icon comes from the user's first unit, so getUnit(0) must exist.
        heroIcon.sprite = Storage.Instance.GetHeroMiniIcon(user.getUnit(0).BasicClass);
        heroIcon.SetNativeSize();
    }

    /// <summary>
	/// Пользователь нажал на карточку участника
	/// </summary>
	public void userPressed()
    {
        RaidController.Instance.openUsersList(isClanUsers, userID);
    }
}
