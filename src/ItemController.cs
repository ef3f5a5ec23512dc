/*
 * Keeps the first enabled ItemController as the shared instance, and later instances leave it
 * unchanged.
 */
using UnityEngine;

public class ItemController : MemberList
{
    public static ItemController Instance = null;

    void OnEnable()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

}
