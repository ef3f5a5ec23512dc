/*
 * Animated card showing a raid wave and one fighter's name, clan, health and damage. RootOff hides
 * that side's team root and restores normal time once both team roots are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class DraftCard : MonoBehaviour
{
    public Text Wave;
    public Image Indicator;
    public Text UserName;
    public Text UserClan;
    public Text UserHealth;
    public Text UserDamage;
    private Animator MyAnimator;

    public void Awake()
    {
        MyAnimator = GetComponent<Animator>();
        // Unscaled time lets the card animate while Time.timeScale is 0.
        MyAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    public void SetInfo( int AllWave,int CurrentWave,string UserName,string UserClan,float UserHealth,float UserDamage)
    {
        Wave.text = CurrentWave + "/" + AllWave;
        this.UserName.text = UserName;
        this.UserClan.text = UserClan;
        this.UserHealth.text = TextController.Instance.getText("Label_HealthPoints")+": "+ UserHealth.ToString();
        this.UserDamage.text = TextController.Instance.getText("Label_Report1") + ": " + UserDamage.ToString();
        float current = CurrentWave * 1;
        float all = AllWave;

        // Wave 3 of 4 gives 0.75; with AllWave 0 the float division gives infinity or NaN rather
        // than throwing.
        Indicator.fillAmount = current / all;

        // The clan "NPC" plays PlayAnim, and any other clan plays PlayMyAnim.
        MyAnimator.SetTrigger(UserClan == "NPC" ? "PlayAnim" : "PlayMyAnim");

    }

    public void RootOff()
    {
        // Reads the label written by SetInfo, so SetInfo must run first.
        if (UserClan.text == "NPC")
        {
            BattleInterface.Instance.RaidController.RootEnemyTeam.SetActive(false);
            if (!BattleInterface.Instance.RaidController.RootMyTeam.activeSelf)
            {
                // Time resumes only when the other team root is already hidden.
                Time.timeScale = 1;
            }

        }
        else
        {
            BattleInterface.Instance.RaidController.RootMyTeam.SetActive(false);
            if (!BattleInterface.Instance.RaidController.RootEnemyTeam.activeSelf)
            {
                Time.timeScale = 1;
            }


        }
    }
    private void DoPause()
    {
    }
}
