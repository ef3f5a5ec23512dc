using UnityEngine;

/// <summary>
/// The chat on the main screen: a button opens the chat window and closes it again. FastHide
/// closes it at once, before a battle.
/// </summary>
public class ChatMover : MonoBehaviour
{
    public static ChatMover Instance;

    public GameObject ChatWindow;

    void Awake()
    {
        Instance = this;
    }

    public void Toggle()
    {
        ChatWindow.SetActive(!ChatWindow.activeSelf);
    }

    public void FastHide()
    {
        ChatWindow.SetActive(false);
    }
}
