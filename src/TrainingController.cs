using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Training rules. A training is open when its required general upgrade is bought. AddTraining
/// checks the price (training points, then gold and crystals unless free trainings are left) and
/// the hero's stat limits before asking the server; a refusal gives the message's text key.
/// </summary>
public class TrainingController : MonoBehaviour
{
    public static TrainingController Instance;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public bool IsTrainingUnlocked(int trainingID)
    {
        TrainingStats stats = BalanceController.Instance.GetTrainingStats(trainingID);
        GeneralUpgrade upgrade;
        return stats != null && ScienceController.Instance.IsUpgradeBought(stats.RequiredScienceID, out upgrade);
    }

    /// <summary>
    /// True when the player can pay for at least one open training.
    /// </summary>
    public bool IsTrainingsAvaliable()
    {
        foreach (KeyValuePair<int, TrainingStats> training in BalanceController.Instance.Trainings)
        {
            string message;
            if (IsTrainingUnlocked(training.Key) && CanPay(training.Value, out message))
                return true;
        }
        return false;
    }

    bool CanPay(TrainingStats stats, out string message)
    {
        message = string.Empty;
        if (Player.Instance.TrainingPoints < stats.TrainingPoints)
            message = "msg.need_tp";
        else if (BalanceController.FreeTrainCount <= 0 && Player.Instance.Gold < stats.GoldPrice)
            message = "msg.needgold";
        else if (BalanceController.FreeTrainCount <= 0 && Player.Instance.Crystals < stats.CrystalPrice)
            message = "msg.needcrystals";
        return message.Length == 0;
    }

    public bool AddTraining(int heroID, int trainingTypeID, out string message)
    {
        TrainingStats stats = BalanceController.Instance.GetTrainingStats(trainingTypeID);
        Hero hero = Player.Instance.getHero(heroID);
        if (stats == null || hero == null)
        {
            message = "Select_Training";
            return false;
        }
        if (!IsTrainingUnlocked(trainingTypeID))
        {
            message = "msg.training.locked";
            return false;
        }
        if (!CanPay(stats, out message))
            return false;
        int[] gains = { stats.StatList.STR, stats.StatList.AGIL, stats.StatList.INT };
        for (int i = 0; i < gains.Length; i++)
        {
            if (gains[i] > 0 && !hero.CanTrainStat(i + 1, gains[i]))
            {
                message = "msg.training.limit";
                return false;
            }
        }
        ServerController.Instance.TrainingUp(heroID, trainingTypeID, (int)stats.TrainingLevel);
        return true;
    }
}
