/*
 * Loads the saved music, sound and blood settings into the settings panel, then saves each change
 * and broadcasts it on a static event. Start pushes the loaded values through the same handlers,
 * so listeners get the starting settings without waiting for user input.
 */
using System;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
    private Slider _musicSlider;
    private Slider _soundSlider;
    private Toggle _bloodToggle;

    public static event Action<float> OnMusicSettingChanged;
    public static event Action<float> OnSoundSettingChanged;
    public static event Action<bool> OnBloodEnabledChanged;
    
    private void Awake()
    {
        var settingsPanel = transform.Find("SettingsContentPanel");
        _musicSlider = settingsPanel.Find("MusicSliderSetting").GetComponentInChildren<Slider>();
        _soundSlider = settingsPanel.Find("SoundSliderSetting").GetComponentInChildren<Slider>();
        _bloodToggle = settingsPanel.Find("BloodToggleSetting").GetComponentInChildren<Toggle>();
    }

    private void Start()
    {
        var musicVol = PersistentDataManager.GetSetting("MusicVolume");
        _musicSlider.value = musicVol;
        MusicSliderChanged(musicVol);
        _soundSlider.value = PersistentDataManager.GetSetting("SoundVolume");
        SoundSliderChanged(_soundSlider.value);
        // The flag is stored as a float, 1 or 0, and read back as on when it is above 0.5.
        _bloodToggle.isOn = PersistentDataManager.GetSetting("BloodEnabled") > 0.5f;
        BloodToggleChanged(_bloodToggle.isOn);
    }

    /// <summary>
    /// Saves before raising the event, so a listener that reads the stored setting already sees the
    /// new value.
    /// </summary>
    public void MusicSliderChanged(float value)
    {
        PersistentDataManager.SetSetting("MusicVolume", value);
        OnMusicSettingChanged?.Invoke(value);
    }

    public void SoundSliderChanged(float value)
    {
        PersistentDataManager.SetSetting("SoundVolume", value);
        OnSoundSettingChanged?.Invoke(value);
    }

    public void BloodToggleChanged(bool value)
    {
        PersistentDataManager.SetSetting("BloodEnabled", value ? 1f : 0f);
        OnBloodEnabledChanged?.Invoke(value);
    }
}
