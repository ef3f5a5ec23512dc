using UnityEngine;

/// <summary>
/// Guided first session, steps 1..LastStep. Each step shows the child TutorialWindow whose Code is
/// the step. Finishing a step begins the next one, except the steps that lead into or out of a
/// battle (5, 6, 13): those stay current until the battle or the main scene begins the next step.
/// Steps nothing else finishes are text steps that the window's button ends through Next.
/// Progress is kept under the preference "TutorialProgress" (LastStep + 1 = done).
/// </summary>
public class TutorialController : MonoBehaviour
{
    public static TutorialController Instance;
    public static bool InProgress = false;
    public static int Step = 0;

    public int LastStep = 33;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        // A tutorial left unfinished resumes; a battle step resumes at the step that opens it.
        int saved = PlayerPrefs.GetInt("TutorialProgress", 0);
        InProgress = saved > 0 && saved <= LastStep;
        Step = !InProgress ? 0 : (saved == 5 || saved == 6) ? 4 : (saved == 13 ? 12 : saved);
    }

    void Start()
    {
        ServerController.OnLoginFinished += ShowCurrentStep;
    }

    void ShowCurrentStep()
    {
        if (InProgress)
            ShowWindow(Step);
    }

    public void StartTutorial()
    {
        InProgress = true;
        BeginStep(1);
    }

    public void BeginStep(int step)
    {
        Step = step;
        InProgress = true;
        PlayerPrefs.SetInt("TutorialProgress", step);
        ShowWindow(step);
    }

    /// <summary>
    /// Only the current step can be finished; any other number is ignored.
    /// </summary>
    public void FinishStep(int step)
    {
        if (!InProgress || step != Step)
            return;
        ShowWindow(0);
        if (step >= LastStep)
        {
            InProgress = false;
            PlayerPrefs.SetInt("TutorialProgress", LastStep + 1);
        }
        else if (step != 5 && step != 6 && step != 13)
        {
            BeginStep(step + 1);
        }
    }

    /// <summary>
    /// Button of the text steps.
    /// </summary>
    public void Next()
    {
        FinishStep(Step);
    }

    void ShowWindow(int code)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            TutorialWindow window = transform.GetChild(i).GetComponent<TutorialWindow>();
            if (window != null)
                window.gameObject.SetActive(window.Code == code);
        }
    }
}
