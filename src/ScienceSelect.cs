/*
 * Each Press handler first hides the menu through Leave and then opens its target screen, so the
 * menu and the screen never show together. Close instead goes through CloseScienceSelect.
 */
using UnityEngine;

/// <summary>
/// Science menu: each open ScienceTypeCard leads from here to its science screen.
/// </summary>
public class ScienceSelect : MonoBehaviour
{
    public static ScienceSelect Instance;

    void Awake()
    {
        Instance = this;
    }

    void Leave()
    {
        Interface.Instance.DisableWindow(Interface.Instance.ScienceSelectWindow);
    }

    public void PressScienceSpells()
    {
        Leave();
        Interface.Instance.OpenBattleSciece();
    }
    public void PressScienceGeneral()
    {
        Leave();
        Interface.Instance.OpenScienceGeneral();
    }
    public void PressScienceSkill()
    {
        Leave();
        Interface.Instance.OpenScienceSkills();
    }
    public void PressScienceStats()
    {
        Leave();
        Interface.Instance.OpenStatScience();
    }

    public void Close()
    {
        Interface.Instance.CloseScienceSelect();
    }
}
