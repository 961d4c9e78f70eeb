/*
 * Plays music and sound effects through four AudioSource components that an AudioManager adds to
 * its own GameObject and keeps in static fields, so other classes play sounds with static calls
 * and hold no reference. Awake copies the clips assigned in the Inspector into static fields, and
 * the settings events keep the source volumes in step with the player's settings. Music volume is
 * the music setting times a per-track multiplier. Effect volume is the sound setting times
 * whatever scale each one-shot call passes. The static calls assume an Awake has already run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioManager))]
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set to the latest instance whose Awake ran; it is used only to host the pitch-down
    /// coroutine.
    /// </summary>
    private static AudioManager _instance;

    public List<AudioClip> MusicAudioClips;
    public AudioClip PistolAudioClip;
    public AudioClip Blood1;
    public AudioClip Blood2;
    public AudioClip CurrencyDrop;
    public AudioClip explosion;

    private static AudioSource _musicAudioSource;
    private static AudioSource _generalAudioSource;
    private static AudioSource _moneyAudioSource;
    private static AudioSource _weaponAudioSource;
    
    private static List<AudioClip> _musicAudioClips;
    private static AudioClip _pistolAudioClip;
    private static AudioClip _blood1;
    private static AudioClip _blood2;
    private static AudioClip _currencyDrop;
    private static AudioClip _explosion;

    /// <summary>
    /// -1 means no track is current; DoPitchedStopPlay watches this value to learn that a new track
    /// has started.
    /// </summary>
    private static int _currentMusicIndex = -1;

    /// <summary>
    /// Holds the last music setting received, so PlayMusic can combine it with a new track's
    /// multiplier.
    /// </summary>
    private static float _musicSetting = 1f;
    private static float _musicVolumeMultiplier = 1f;

    private void Awake()
    {
        // Each source and clip is filled only while its static field is empty, so the first
        // instance's sources and clips persist and later instances only replace _instance.
        _instance = this;
        
        if (_generalAudioSource == null)
        {
            _generalAudioSource = gameObject.AddComponent<AudioSource>();
        }

        if (_musicAudioSource == null)
        {
            _musicAudioSource = gameObject.AddComponent<AudioSource>();
            // Tracks do not loop, so a track ends when its clip does.
            _musicAudioSource.loop = false;
        }

        if (_moneyAudioSource == null)
        {
            _moneyAudioSource = gameObject.AddComponent<AudioSource>();
        }

        if (_weaponAudioSource == null)
        {
            _weaponAudioSource = gameObject.AddComponent<AudioSource>();
        }

        // ??= checks plain C# null, so a later instance's list never replaces one already stored.
        _musicAudioClips ??= MusicAudioClips;

        if (_pistolAudioClip == null)
        {
            _pistolAudioClip = PistolAudioClip;
        }

        if (_blood1 == null)
        {
            _blood1 = Blood1;
        }

        if (_blood2 == null)
        {
            _blood2 = Blood2;
        }

        if (_currencyDrop == null)
        {
            _currencyDrop = CurrencyDrop;
        }

        if (_explosion == null)
        {
            _explosion = explosion;
        }
    }

    private void OnEnable()
    {
        // The handlers are instance methods, but they write the shared static sources.
        SettingsController.OnMusicSettingChanged += MusicSettingChanged;
        SettingsController.OnSoundSettingChanged += SoundSettingChanged;
    }

    private void OnDisable()
    {
        SettingsController.OnMusicSettingChanged -= MusicSettingChanged;
        SettingsController.OnSoundSettingChanged -= SoundSettingChanged;
    }

    private void MusicSettingChanged(float value)
    {
        _musicSetting = value;
        // Keeps the current track's multiplier: setting 0.8 with multiplier 0.5 gives a volume of
        // 0.4.
        _musicAudioSource.volume = value * _musicVolumeMultiplier;
    }

    private void SoundSettingChanged(float value)
    {
        // Sets the base volume of the three effect sources and leaves the music source to the
        // music setting.
        _generalAudioSource.volume = value;
        _moneyAudioSource.volume = value;
        _weaponAudioSource.volume = value;
    }

    public static void PlayMusic(int index)
    {
        // An index at or past the end of the list is ignored, and the current track keeps playing.
        if (_musicAudioClips.Count <= index)
        {
            return;
        }

        // Track 0 plays at the full music setting and every other track at half of it.
        if (index == 0)
        {
            _musicVolumeMultiplier = 1f;
            _musicAudioSource.volume = _musicSetting * _musicVolumeMultiplier;
        }
        else
        {
            _musicVolumeMultiplier = 0.5f;
            _musicAudioSource.volume = _musicSetting * _musicVolumeMultiplier;
        }

        // StopPlay resets the index to -1, so the new index is stored after it; the pitch goes
        // back to 1 in case an earlier pitched stop lowered it.
        StopPlay();
        _currentMusicIndex = index;
        _musicAudioSource.pitch = 1f;
        _musicAudioSource.clip = _musicAudioClips[index];
        _musicAudioSource.Play();
    }

    public static void StopPlay()
    {
        // When nothing is playing, the call returns early and the index is left as it was.
        if (!_musicAudioSource.isPlaying)
        {
            return;
        }

        _currentMusicIndex = -1;
        _musicAudioSource.Stop();
    }

    public static void PitchedStopPlay()
    {
        if (!_musicAudioSource.isPlaying)
        {
            return;
        }

        _instance.StartCoroutine(DoPitchedStopPlay());
    }

    private static IEnumerator DoPitchedStopPlay()
    {
        // Pitch falls linearly from 1 to 0 over two seconds: 0.75 after 0.5 s and 0.5 after 1 s.
        // The source is never stopped. The loop ends at two seconds with the pitch clamped at 0,
        // or sooner once PlayMusic stores a new index and sets the pitch back to 1.
        var acc = 0f;

        _currentMusicIndex = -1;

        while (acc < 2f && _currentMusicIndex == -1)
        {
            acc += Time.deltaTime;

            var pitch = 1f - acc / 2f;

            _musicAudioSource.pitch = pitch > 0 ? pitch : 0;

            yield return null;
        }
    }

    public static void PauseMusic()
    {
        _musicAudioSource.Pause();
    }

    public static void UnpauseMusic()
    {
        _musicAudioSource.UnPause();
    }

    public static void PlayPistol(float pitch)
    {
        _weaponAudioSource.pitch = pitch;
        // The pitch stays set on the shared weapon source for later plays; the shot is scaled by a
        // random 0.3 to 0.4 on top of the sound setting.
        _weaponAudioSource.PlayOneShot(_pistolAudioClip, Random.Range(0.3f, 0.4f));
    }

    public static void PlayBlood1(float volume)
    {
        // The source volume is already the sound setting, and PlayOneShot scales by it.
        _generalAudioSource.PlayOneShot(_blood1, volume);
    }

    public static void PlayBlood2(float volume)
    {
        _generalAudioSource.PlayOneShot(_blood2, volume);
    }

    public static void PlayCurrencyDrop(float pitch)
    {
        _moneyAudioSource.pitch = pitch;
        // No scale is passed, so the drop plays at the sound setting alone, at whatever pitch the
        // caller chose.
        _moneyAudioSource.PlayOneShot(_currencyDrop);
    }

    public static void PlayExplosion(float volume)
    {
        _generalAudioSource.PlayOneShot(_explosion, volume);
    }
}
