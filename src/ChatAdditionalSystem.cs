/*
 * Singleton set in Awake that holds the one shared ChatAdditionalPanel; each ChatCard fetches it
 * in Start and moves it under itself when needed.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Examples;

public class ChatAdditionalSystem : MonoBehaviour
{
    public static ChatAdditionalSystem Instance;
    public ChatAdditionalPanel panel;

    void Awake()
    {
        Instance = this;
    }
}
