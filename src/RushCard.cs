/*
 * One row of the rush attack list. SetCard hides every star, then shows the first `stars`, and
 * stores the row and user ids. StartRevenge asks the server for a revenge fight only after the
 * pause has passed; otherwise it shows the locked message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RushCard : MonoBehaviour
{
	public int Id;
	public Text NameUser;
	public Text Clan;
	public Text Time;
	public Text Persents;
	public Text Glory;
	public Text Gold;
	public bool IsRevenged;
	public List<GameObject> Stars = new List<GameObject>();
	public Transform LeftPoint;
	public int UserId;

	public void SetCard(int id, string nameUser, string clan, string time, int stars, int persents, int glory,
		int gold, int identUser, bool revenged)
	{
		// Stars are cleared first so a reused card drops stars from earlier data; stars must not
		// exceed Stars.Count.
		for (int i = 0; i < Stars.Count; i++)
		{
			Stars[i].SetActive(false);
		}
		Id = id;
		NameUser.text = nameUser;
		Clan.text = clan;
		Time.text = time;
		Persents.text = persents+"%";
		Glory.text = glory.ToString();
		Gold.text = gold.ToString();
		UserId = identUser;
		IsRevenged = revenged;
		for (int i = 0; i < stars; i++)
		{
			Stars[i].SetActive(true);
		}
	}

	public void StartRevenge ()
	{
		// Example: openTime 100 and pauseTime 30 allow revenge only while ServerTime is above 130;
		// at exactly 130 the row is still locked.
		if (RushController.Instance.openTime + RushController.Instance.pauseTime < OnlineBuffer.ServerTime)
			ServerController.Instance.RushRevengeOponent (UserId);
		else
			Interface.Instance.ShowMessageWindow (Interface.Instance.GetMessageWindow ((int)RushMessageType.TimePauseLocked));
	}
}
