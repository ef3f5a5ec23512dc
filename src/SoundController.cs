using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Main-scene sound: one-shot effects looked up by prefab name, and the menu music, which is
/// silenced for battles and fades back in after a delay.
/// </summary>
public class SoundController : MonoBehaviour
{
    public static SoundController Instance;

    public Transform SoundRoot;
    public List<GameObject> SoundList = new List<GameObject>();
    public AudioSource MusicSource;
    public float FadeTime = 3f;
    public bool MusicPlaying = false;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    /// <summary>
    /// Effects are prefabs carrying an AudioSource; an unknown name plays nothing.
    /// </summary>
    public void PlaySound(string name)
    {
        GameObject sound = SoundList.Find(s => s != null && s.name == name);
        if (sound == null)
            return;
        GameObject obj = Instantiate(sound, Vector3.zero, Quaternion.identity);
        obj.GetComponent<AudioSource>().volume = MainController.SoundVolume;
        obj.transform.SetParent(SoundRoot);
    }

    public void PauseMusic()
    {
        CancelInvoke("PlayMusic");
        MusicPlaying = false;
        MusicSource.volume = 0f;
    }

    public void ResumeMusic(float delaySeconds)
    {
        CancelInvoke("PlayMusic");
        Invoke("PlayMusic", delaySeconds);
    }

    void PlayMusic()
    {
        MusicPlaying = true;
    }

    /// <summary>
    /// Starts the music from silence, so it rises to the music volume over FadeTime once it plays.
    /// </summary>
    public void FadeIn()
    {
        MusicSource.volume = 0f;
    }

    public void SetMusicVolume(float value)
    {
        MusicSource.volume = MusicPlaying ? value : 0f;
    }

    void Update()
    {
        float target = MainController.MusicVolume;
        if (MusicPlaying && MusicSource.volume < target)
            MusicSource.volume = Mathf.MoveTowards(MusicSource.volume, target, target * Time.deltaTime / FadeTime);
    }
}
