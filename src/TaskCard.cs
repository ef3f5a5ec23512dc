using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One open task of the task window: what it counts, the progress and the reward; Claim asks for
/// the reward once the task is complete.
/// </summary>
public class TaskCard : ListMember
{
	public Text NameLabel, ProgressLabel, GoldLabel, ExpLabel, CrystalsLabel;
	public GameObject ClaimButton;

	TaskInfo Task
	{
		get { return BalanceController.Instance.TaskList[Index]; }
	}

	bool Complete
	{
		get { return Task.Progress >= Task.ParameterMax; }
	}

	public override void UpdateInfo()
	{
		TaskInfo t = Task;
		NameLabel.text = TextController.Instance.getText(BalanceController.Instance.TaskTypes[t.TypeID].Name);
		ProgressLabel.text = t.Progress + "/" + t.ParameterMax;
		GoldLabel.text = t.RewardGold.ToString();
		ExpLabel.text = t.RewardExp.ToString();
		CrystalsLabel.text = t.RewardCrystals.ToString();
		ClaimButton.SetActive(Complete);
	}

	public void Claim()
	{
		if (Complete)
			ServerController.Instance.CollectTaskReward(Task.DynamicID);
	}
}
