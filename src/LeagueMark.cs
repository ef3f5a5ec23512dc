using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mark of one league group (leagues BasicID, three divisions each) on the all-leagues window;
/// the player's group is marked.
/// </summary>
public class LeagueMark : MonoBehaviour
{
    public int LeagueBasicID = 1;
    public Image Icon;
    public GameObject CurrentMark;

    public void UpdateInfo()
    {
        Icon.sprite = Storage.Instance.GetLeagueIcon((LeagueBasicID - 1) * 3 + 1);
        CurrentMark.SetActive(LeagueController.Instance.CurrentLeagueInfo.BasicID == LeagueBasicID);
    }
}
