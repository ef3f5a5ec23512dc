using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root of the main-scene interface. Hiding it (for a battle) deactivates the children that were
/// active; showing it again reactivates just those, so closed windows stay closed.
/// </summary>
public class StaticContent : MonoBehaviour
{
    public static StaticContent Instance;
    public bool Shown = true;
    List<GameObject> hidden = new List<GameObject>();

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public void ShowInterface(bool show)
    {
        if (show)
        {
            foreach (GameObject obj in hidden)
                obj.SetActive(true);
            hidden.Clear();
        }
        else if (Shown)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject obj = transform.GetChild(i).gameObject;
                if (obj.activeSelf)
                {
                    hidden.Add(obj);
                    obj.SetActive(false);
                }
            }
        }
        Shown = show;
    }
}
