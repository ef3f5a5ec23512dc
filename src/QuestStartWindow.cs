/*
 * Start screen for one quest of the faction chosen in QuestController. It shows the quest's
 * rewards, point cost, faction reputation and a difficulty, and lets the player page through
 * quests, start one or go back. UpdateWindow resolves the faction and the quest from
 * QuestController's currentFraction and currentQuestID, loads the quest's NPC heroes into
 * OnlineBuffer to read a difficulty, and fills the labels. Next and Prev change currentQuestID and
 * run UpdateWindow again. Engage relies on the Difficulty and CurrentQuest left by the last
 * UpdateWindow.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;




public class QuestStartWindow : MonoBehaviour {
	
    /// <summary>
    /// The first instance to wake sets this; later instances leave it unchanged.
    /// </summary>
    public static QuestStartWindow Instance;
    public SpriteBar DifficultyBar;    

    public Text QuestName;
    public Text QuestDesc;
    public Text GoldLabel;
    public Text CryLabel;
    public Text ProgressLabel;
    public Text PointsLabel;
    public Text ReputationLabel;
    public Text ReputationPoints;
    public Text FractionLabel;
    public Text WindowTitle;
    public Text ExpLabel;

    /// <summary>
    /// Value read from OnlineBuffer in UpdateWindow. Engage will not start a quest while it is
    /// below 1.
    /// </summary>
    float Difficulty;
    
    public Quest CurrentQuest;
    QuestGroup CurrentFraction;

    public Image Icon;


    void Awake()
    {
        if (Instance == null)
           { Instance = this; }
    }

    public void OnEnable()
    {
        UpdateWindow();
    }
    
    /// <summary>
    /// Resolves the group and the quest from the balance data and stores the quest's DynamicID as
    /// QuestController's selected quest.
    /// </summary>
    void SetParameters(int quest_group, int quest_id)
    {
        CurrentFraction = BalanceController.Instance.GetQuestGroup(quest_group);
        CurrentQuest = CurrentFraction.getQuest(quest_id);       
        
        QuestController.Instance.SelectedQuest = (int)CurrentQuest.DynamicID;
        
    }

    /// <summary>
    /// Asks QuestController for the quest after the current one in the same faction. If there is
    /// none, nothing changes.
    /// </summary>
    public void Next()
    {
        Quest next  = QuestController.Instance.getNext((int)CurrentQuest.ID,(int)CurrentFraction.ID );
        if(next != null )
        {   
            QuestController.Instance.currentQuestID = next.ID;               
            UpdateWindow();
        }
        
    }

    /// <summary>
    /// Works the same way as Next, but for the previous quest.
    /// </summary>
    public void Prev()
    {
        Quest prev = QuestController.Instance.getPrev((int)CurrentQuest.ID,(int)CurrentFraction.ID);
        if(prev != null)
        {            
            QuestController.Instance.currentQuestID = prev.ID;            
            UpdateWindow();
        }
        
    }

    /// <summary>
    /// Starts the quest only when Difficulty is at least 1 and the player has enough quest points.
    /// The window closes before the server request with the quest's DynamicID is sent. With too few
    /// points, for example 3 points against a cost of 5, the quest shop opens instead. A difficulty
    /// below 1 shows an enemy-loading error.
    /// </summary>
    public void Engage()
    {
        if(Difficulty >= 1f)
        {
            Reward reward = new Reward();
            reward.Gold = CurrentQuest.GoldReward;
            reward.Crystals = CurrentQuest.CrystalReward;
            reward.Reputation = CurrentQuest.ReputationReward;

            if(Player.Instance.QuestPoints >= CurrentQuest.QuestPoints)
            {
                Interface.Instance.CloseStartQuest();
                ServerController.Instance.StartQuest((int)CurrentQuest.DynamicID);
                Dictionary<string,string> parameter = new Dictionary<string, string>();
                parameter.Add("QuestID",string.Empty+CurrentQuest.ID);
            }
            else
            {
                int diff = (int)(CurrentQuest.QuestPoints - Player.Instance.QuestPoints);
                Interface.Instance.OpenQuestShop();
            }
        }
        else
        {
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, "Error enemy loading");
        }
    }


    /// <summary>
    /// Back and Close do the same thing: they close this screen and reopen the quest list.
    /// </summary>
    public void Back()
    {        
        Interface.Instance.CloseStartQuest();        
        Interface.Instance.openQuestWindow();     
    }

    public void Close()
    {        
        Interface.Instance.CloseStartQuest();        
        Interface.Instance.openQuestWindow();     
    }

    /// <summary>
    /// Does nothing when the current faction has no quests, and the previous contents stay.
    /// </summary>
    public void UpdateWindow()
    {         
        if(QuestController.Instance.getQuestCount((int)QuestController.Instance.currentFraction) > 0 )
        { 
            SetParameters((int)QuestController.Instance.currentFraction,(int)QuestController.Instance.currentQuestID );
            
            // The difficulty is read only after this quest's NPC heroes are loaded into
            // OnlineBuffer.
            OnlineBuffer.Instance.LoadNPCHeroes(CurrentQuest.NPCList,false);
            float diff = OnlineBuffer.Instance.GetDifficultyValue();
            Difficulty = diff;            
            // The bar takes whole numbers, so 2.7 fills 2 images, and SpriteBar caps the value at
            // its maximum.
            DifficultyBar.SetProgress((int)diff );            

             string title = TextController.Instance.getText( Enums.LabelType.Label_QuestFaction.ToString() )+": "+TextController.Instance.getText(CurrentFraction.Name);
            
            WindowTitle.text = title.ToUpper();
            FractionLabel.text = TextController.Instance.getText(CurrentFraction.Name).ToUpper();    
            QuestName.text = TextController.Instance.getText(CurrentQuest.Name).ToUpper();  
            QuestDesc.text = TextController.Instance.getText(CurrentQuest.Description);            
            GoldLabel.text = CurrentQuest.GoldReward.ToString();
            CryLabel.text = CurrentQuest.CrystalReward.ToString();
            ExpLabel.text = CurrentQuest.ExpReward.ToString();
            ProgressLabel.text = CurrentQuest.ReputationReward.ToString();
            // The point cost is shown with a leading minus, for example -2.
            PointsLabel.text = "-"+CurrentQuest.QuestPoints.ToString();

            Enums.Reputation current = QuestController.Instance.getReputation((int)CurrentFraction.Reputation, (int)CurrentFraction.ID);
            ReputationLabel.text = TextController.Instance.getReputationText((int)current); 
            // Shows the faction's current and maximum reputation, for example 40/100.
            ReputationPoints.text = string.Empty+CurrentFraction.Reputation+"/"+CurrentFraction.MaxReputation;

            //* Faction icon *//

            Sprite icon = Storage.Instance.GetQuestGroupIcon((int)CurrentFraction.ID);
            if(icon != null)
            {   
                Icon.sprite = icon;
                Icon.SetNativeSize();   
            }


        }
    }    
}
