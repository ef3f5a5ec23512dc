/*
 * A singleton gate transition panel whose canvas is kept across scene loads. startAnimation shows
 * the panel and fires the "open" or "close" trigger, pausing time when opening in battle, and
 * resetAlpha hides it again and restores normal time. startBattle alternates between entering the
 * battle scene and closing the battle.
 */
using UnityEngine;
using UnityEngine.UI;

public class GatePanel : MonoBehaviour {
    public static GatePanel Instance;
    public Canvas canvas;
    public CanvasGroup canvasGroup;
    public GraphicRaycaster blockPanel;

    [SerializeField]
    private Animator animator;

    private bool isBattleScene = false;

    void Awake()
    {
        Instance = this;

        DontDestroyOnLoad(canvas.gameObject);
    }

    public void startAnimation(bool isOpen)
    {
        canvasGroup.alpha = 1;
        if (isOpen && isBattleScene)
            Time.timeScale = 0f;
        animator.SetTrigger(isOpen ? "open" : "close");
    }

    public void setCamera(Camera cam)
    {
        canvas.worldCamera = cam;
        startAnimation(true);
    }

    public void startBattle()
    {
        if (!isBattleScene)
            MainController.Instance.ToBattleScene();
        else
            BattleInterface.Instance.CloseBattle();
        // Flipped after the call, so the next call does the opposite.
        isBattleScene = !isBattleScene;
    }

    public void resetAlpha()
    {
        canvasGroup.alpha = 0f;
        Time.timeScale = 1f;
    }

    public void blockTaps(int isBlock)
    {
        // The raycaster is enabled only for 0; any other value disables it.
        blockPanel.enabled = isBlock == 0;
    }

}
