using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



/// <summary>
/// Both overrides are empty, so this card shows nothing on its own.
/// </summary>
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
}
