/*
 * Button for one training, given by TrainingID. On enable it shows the training's localized name,
 * and Train passes the ID to Interface. Its sprite comes from TrainingWindow's shared normal,
 * selected and disabled sprites. Select sends RefreshButtons with its own hash code up the
 * hierarchy, so the window can leave this button highlighted and reset the others.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingButton : MonoBehaviour {

    public int TrainingID = 1;

    Button button;
    public Text NameLabel;
    bool Avaliable = false;

	// Use this for initialization
	void Start () {
        // Select, Deselect and SetDisabled fetch the component again if they run before Start.
        button = gameObject.GetComponent<Button>();
	}

    void OnEnable()
    {
        TrainingStats stat = BalanceController.Instance.GetTrainingStats(TrainingID);
        if (stat != null)
        {
            NameLabel.text = TextController.Instance.getText(stat.Name);
        }
    }	

    public void Train()
    {
        // ID 0 stands for no training, and nothing is sent.
        if (TrainingID != 0)
        {
            Interface.Instance.TrainHero(TrainingID);
        }
    }

    public void SetAvaliable(bool value)
    {
        // A locked button turning available gets its normal sprite back in place of the disabled
        // one.
        if (!Avaliable && value)
        {
            Deselect();
        }
        Avaliable = value;
    }

    public void Select()
    {
        if (button == null)
        {
            button = gameObject.GetComponent<Button>();
        }
        if (button != null)
        {
            button.image.sprite = TrainingWindow.Instance.SelectedButton;
            this.SendMessageUpwards("RefreshButtons", this.GetHashCode());
        }

        if (TutorialController.InProgress && 
            TutorialController.Step == 17)
        {
            TutorialController.Instance.FinishStep(17);
        }
    }

    public void Deselect()
    {
        if (button == null)
        {
            button = gameObject.GetComponent<Button>();
        }
        button.image.sprite = TrainingWindow.Instance.NormalButton;
    }

    public void SetDisabled()
    {
        if (button == null)
        {
            button = gameObject.GetComponent<Button>();
        }
        if (button != null)
        {
            button.image.sprite = TrainingWindow.Instance.DisabledButton;
        }
    }
}
