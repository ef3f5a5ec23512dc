/*
 * Quest menu that lists the quest factions as a horizontal member list, with a quest point counter
 * and a timer that shows while the points are below the maximum. Start and OnEnable rebuild the
 * list from QuestController's group count. FixedUpdate refreshes the timer about once per second
 * and redraws the counter when the player's points change. Choosing a faction that has quests
 * stores it in QuestController and replaces this window with the quest start screen.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class QuestWindow : MemberList {    

    public static QuestWindow Instance;
    

    public Text TimeButton;
    public Color SelectedColor;
	public ColorBar ProgressBar;
    public Text PointsLabel;
    float MaxTime;
    /// <summary>
    /// Real time of the last timer refresh. It limits the FixedUpdate work to about once per
    /// second.
    /// </summary>
    float LastUpdateTime;



    
    /// <summary>
    /// Points shown by the last UpdateWindow. A difference from the player's points triggers a
    /// redraw.
    /// </summary>
    int PointsCurrentValue;

    public Vector3 Left = new Vector3(0,83,0);
    public float CardOffset = 44;
    public float RightOffset = 10;

    int VisibleMembers = 4;
    int QuestGroupCount = 7;
    int MaxQuestPoints = 10;

    
    void Awake()
    {
        if (Instance == null)
           { Instance = this; }        
    }

	
	void Start () 
    {
        QuestGroupCount = QuestController.Instance.GetGroupCount();
        OnSelect += OnMemberSelect;
        SetParametersHorizontal(Left,CardOffset,VisibleMembers);
        SetRightOffset(RightOffset);
        UpdateList();
        UpdateWindow();

        if(TutorialController.InProgress)
        {
            DisableScroll();
        }
    }

    void FixedUpdate()
    {
        // LastUpdateTime advances only while the points are below the maximum, so at the maximum
        // this check passes on every fixed step.
        if(Time.realtimeSinceStartup - LastUpdateTime > 1f)
        {
            if(Player.Instance.QuestPoints < Player.MaxQuestPoints)
            {
                LastUpdateTime = Time.realtimeSinceStartup;
                
                int val = QuestController.Instance.GetQuestTimer();

                TimeSpan limit = Interface.GetTimeSpan(val);
                // Shows only minutes and seconds, two digits each; hours are not shown.
                string text = string.Format("{0:00}:{1:00}",limit.Minutes, limit.Seconds); 
                TimeButton.text = text;
            }
            else
            {
                TimeButton.text = "Max";
            }

            if(PointsCurrentValue != Player.Instance.QuestPoints)
            {
                UpdateWindow();
            }
        }
    }	
    
    public void OnScroll(Vector2 dir)
    {
        OnScroll(dir, QuestGroupCount);
    }

    void UpdateList()
    {
        int listSize = QuestGroupCount;      
        
        Load(listSize);
    }

    /// <summary>
    /// MaxQuestPoints is read after UpdateWindow has run, so that redraw uses the earlier value,
    /// which is 10 on the first enable.
    /// </summary>
    void OnEnable()
    {  
        QuestGroupCount = QuestController.Instance.GetGroupCount();
        UpdateList();
        UpdateWindow();
        ResetAll(); 
        MaxQuestPoints = BalanceController.Instance.GetMaxQuestPoints();
        ServerController.Instance.UpdateQuests();      
    }

    public void DisableScroll()
    {
        SlideArea.enabled = false;
    }
    public void EnableScroll()
    {
        SlideArea.enabled = true;
    }

    public void UpdateWindow()
    {        
        PointsLabel.text = (Player.Instance.QuestPoints).ToString()+"/"+MaxQuestPoints;                	
		// Fill ratio of the bar: 4 of 10 points gives 0.4. The points are converted to int first.
		float value = ((float)((int)Player.Instance.QuestPoints)/ ((float)MaxQuestPoints));  
		PointsCurrentValue = (int)Player.Instance.QuestPoints;
        this.ProgressBar.SetProgress(value);
        
    }

    /// <summary>
    /// The selected member must be a FractionCard, and its faction must have at least one quest
    /// before it is stored and the start screen opens.
    /// </summary>
    public void OnMemberSelect(ListMember card)
    {
        FractionCard fCard = (FractionCard)card;
        if(fCard != null)
        {
            if(QuestController.Instance.getQuestCount(fCard.Fraction) > 0)
            {
                QuestController.Instance.SetFraction(fCard.Fraction);                
                if(QuestController.Instance.getQuestCount(fCard.Fraction) > 0)
                {
                    Interface.Instance.closeQuestWindow();
                    Interface.Instance.OpenStartQuest();
                }
            }
        }
    }

    public void CloseWindow()
    {
        Interface.Instance.closeQuestWindow();
    }
    
       
}
