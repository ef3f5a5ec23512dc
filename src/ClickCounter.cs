/*
 * Each press logs the click and opens the console through MainController.
 */
using UnityEngine;

public class ClickCounter : MonoBehaviour {

    int ClickCount=0;

    public void OnPress() {
        ClickCount++;
        Debug.Log("Click Console");
        if (ClickCount >= 1) {
            Debug.Log("Click Console");
            MainController.Instance.ForceShowConsole();
        }
    }
}
