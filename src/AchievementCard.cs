/*
 * Shows one achievement from the player's saved list as a card with a localized name, a
 * description, a progress bar and a count label. SetData reads the entry at the given index, picks
 * the target count by the achievement's name and fills all four widgets. UpdateInfo and SetType do
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class AchievementCard : ListMember {
    
    public Text NameLabel;
    public Text DescLabel;
    public ColorBar ProgressBar;
    public Text ProgressLabel;
    int progress;
    int maxProgress;

    Achievement CurrentAchiev;
    
    public override void UpdateInfo()
    {
        
       
    }

    public override void SetType(int i)
    {
        
    }

    public void SetData(int index)
    {
        AchievementSaveData data = Player.Instance.AchievementList[index];
        progress = data.count;
        // The target count is 1000 for DESTROYER, 10 for SAGE, 3 for INVINCIBLE and 1 for any
        // other name.
        maxProgress = data.achName == "DESTROYER" ? 1000 : data.achName == "SAGE" ? 10 : data.achName == "INVINCIBLE" ? 3 : 1;
        NameLabel.text = TextController.Instance.getText("Achievement." + data.achName);
        DescLabel.text = TextController.Instance.getText("Achievement." + data.achName + ".Description");
        ProgressBar.SetProgress((float)progress / maxProgress);
        // The label is capped at the target, so a count of 1200 on DESTROYER reads 1000/1000,
        // while the bar above is given the uncapped ratio of 1.2.
        ProgressLabel.text = System.Math.Min(progress, maxProgress) + "/" + maxProgress;
    }
}
