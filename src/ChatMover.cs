using UnityEngine;

/// <summary>
/// The chat on the main screen: a button opens the chat window and closes it again. FastHide
/// closes it at once, before a battle.
/// </summary>
public class ChatMover : MonoBehaviour
{
    public static ChatMover Instance;

    public GameObject ChatWindow;
    public bool Opened = false;

    void Awake()
    {
        Instance = this;
    }

    public void Open()
    {
        Opened = true;
        ChatWindow.SetActive(true);
    }

    public void Close()
    {
        Opened = false;
        ChatWindow.SetActive(false);
    }

    public void Toggle()
    {
        if (Opened)
            Close();
        else
            Open();
    }

    public void FastHide()
    {
        Close();
    }
}
