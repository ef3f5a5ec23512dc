/*
 * Settings window for the language, client version, device id and localized titles, sound and
 * music volume, and a notification flag. Volumes go to MainController and PlayerPrefs, and music
 * also goes to SoundController. The window refreshes on each enable and when ServerController
 * raises OnLanguageChange. A language picked in the panel stays in SelectedLang until Apply sets
 * it through MainController and clears the country chat.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingWindow : MonoBehaviour {
  private float prevSoundValue = 0.3f;
  private float prevMusicValue = 0.3f;

  public Text LanguageLabel;
  public Text VersionLabel;
  public Text UserIDLabel;

  public Slider SoundSlider;
  public Slider MusicSlider;

  public int SelectedLang;

  public static int LanguageCode = 1;
    
  public static SettingWindow Instance;

  public Text LanguageTxt;
  public Text VersionTxt;
  public Text UserTxt;
  public Text TitleTxt;

  public Toggle notific;

  public GameObject LanguagePanel;
  public GameObject GlowRect;

  void Awake() {
    if (null == SettingWindow.Instance) {
      SettingWindow.Instance = this;
    } else {
      // Destroy(this) removes only this component, not its GameObject; the first instance stays in
      // Instance.
      Destroy(this);
    }
  }

  void Start() {
    ServerController.OnLanguageChange += UpdateWindow;
    // Notifications are on only when the stored string is exactly "on"; any other or missing value
    // turns them off.
    if (PlayerPrefs.GetString("OnNotific") == "on")
    {
        notific.isOn = true;
    }
    else {
      notific.isOn = false;
    }
  }

  void OnEnable() {
    UpdateWindow();
  }

  public void UpdateWindow() {
    // With no language set, the language label, LanguageCode and SelectedLang keep their previous
    // values.
    if (MainController.CurrentLanguage != MainController.LanguageType.NONE) {
      var lang = TextController.Instance.GetLanguageName(MainController.CurrentLanguage);
      LanguageCode = MainController.CurrentLanguage;
      LanguageLabel.text = lang;
      SelectedLang = MainController.CurrentLanguage;
    }
    SoundSlider.value = MainController.SoundVolume;
    MusicSlider.value = MainController.MusicVolume;

    UserIDLabel.text = "" + ServerController.Instance.gameServiceID;
    VersionLabel.text = "" + MainController.ClientVersion;

    TitleTxt.text = TextController.Instance.getText("Label_Settings");
    VersionTxt.text = TextController.Instance.getText("Version");
    LanguageTxt.text = TextController.Instance.getText("Label_Lang");
    UserTxt.text = "Device ID:";
  }

  /// <summary>
  /// Toggles mute. Unmuting before any mute in this session restores the default level of 0.3.
  /// </summary>
  public void SwitchVolume() {
    if (MainController.SoundVolume > 0.0f) {
      // The level is saved before muting so the next call restores it; e.g. 0.8 goes to 0 and back
      // to 0.8.
      prevSoundValue = MainController.SoundVolume;
      SetVolume(0.0f);
      SoundSlider.value = 0.0f;
    } else {
      SetVolume(prevSoundValue);
      SoundSlider.value = prevSoundValue;
    }
  }

  public void SetVolume(float value) {
    MainController.SoundVolume = value;
    // Unlike SetMusic, no SoundController call is made here; only MainController and PlayerPrefs
    // get the value.
    PlayerPrefs.SetFloat("SoundVolume", value);
  }

  /// <summary>
  /// Same toggle as SwitchVolume, for music; restores 0.3 if nothing was muted before.
  /// </summary>
  public void SwitchMusic() {
    if (MainController.MusicVolume > 0.0f) {
      prevMusicValue = MainController.MusicVolume;
      SetMusic(0.0f);
      MusicSlider.value = 0.0f;
    } else {
      // Restores the level saved by the last mute, or 0.3 if music was never muted here.
      SetMusic(prevMusicValue);
      MusicSlider.value = prevMusicValue;
    }
  }

  public void SetMusic(float value) {
    MainController.MusicVolume = value;
    SoundController.Instance.SetMusicVolume(value);
    PlayerPrefs.SetFloat("MusicVolume", value);
  }

  public void PressLanguage() {
      LanguagePanel.SetActive(true);
  }

  public void SelectLanguage(int code) {
      SelectedLang = code;
  }

  public void Apply() {
    LanguagePanel.SetActive(false); 
    // A SelectedLang of 0 skips the change, so Apply then only closes the panel.
    if (SelectedLang != 0) {
      var title = Storage.Instance.GetLanguage(SelectedLang);
      SetLanguage(SelectedLang, title);
        ChatController.Instance.clearCountryChat();
    }

  }

  public void setNotifications() {
    if (notific.isOn) {
      PlayerPrefs.SetString("OnNotific", "on");
    } else {
      PlayerPrefs.SetString("OnNotific", "off");
    }
  }

  public void CloseLangPanel() {
      LanguagePanel.SetActive(false);
  }

  public void SetLanguage(int code, string title) {
    Debug.Log(code + ";" + title);
    LanguageLabel.text = title;
    // LanguageCode is static, so other code can read the latest code without a reference to this
    // window.
    LanguageCode = code;
    MainController.Instance.SetLanguage(code);
  }

  public void OpenConnectionWindow() {
    
  }

  public void CloseWindow() {
    // Closing goes through Interface rather than deactivating the object here.
    Interface.Instance.CloseSettingWindow();
  }
}
