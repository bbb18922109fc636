using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music and sounds by AudioName. The clip of a name is
/// Resources/Audio/Fantasy_NAME. The music and sound switches are saved in PlayerPrefs (1 on,
/// 0 off, on by default); music that is switched off is remembered and starts when it is switched
/// on again.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
    private const string AUDIO_PATH = "Audio/Fantasy_";
    private const string MUSIC_KEY = "MusicSwitch";
    private const string SOUND_KEY = "SoundSwitch";

    private readonly Dictionary<AudioName, AudioClip> clips = new Dictionary<AudioName, AudioClip>();
    private bool musicSwitch = true;
    private bool soundSwitch = true;
    private bool isMusicStopped;

    protected override void Awake()
    {
        base.Awake();
        musicSwitch = PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
        soundSwitch = PlayerPrefs.GetInt(SOUND_KEY, 1) == 1;
    }

    /// <summary>
    /// The music last asked for, whether or not it can be heard.
    /// </summary>
    public AudioName? CurrentMusic { get; private set; }

    /// <summary>
    /// The clip that is heard now as music, or null when none is.
    /// </summary>
    public AudioClip PlayingMusic { get; private set; }

    /// <summary>
    /// The last sound that was heard, or null.
    /// </summary>
    public AudioClip LastSound { get; private set; }

    public bool MusicSwitch
    {
        get { return musicSwitch; }
        set
        {
            musicSwitch = value;
            PlayerPrefs.SetInt(MUSIC_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            Refresh();
        }
    }

    public bool SoundSwitch
    {
        get { return soundSwitch; }
        set
        {
            soundSwitch = value;
            PlayerPrefs.SetInt(SOUND_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public void PlaySound(AudioName InName)
    {
        Play(AUDIO_TYPE.SFX, InName);
    }

    public void PlayMusic(AudioName InName)
    {
        Play(AUDIO_TYPE.MUSIC, InName);
    }

    /// <summary>
    /// Silences the music for a while (an advert); BackToMusic starts it again.
    /// </summary>
    public void StopMusic()
    {
        isMusicStopped = true;
        Refresh();
    }

    public void BackToMusic()
    {
        isMusicStopped = false;
        Refresh();
    }

    private void Play(AUDIO_TYPE InType, AudioName InName)
    {
        if (InType == AUDIO_TYPE.MUSIC)
        {
            CurrentMusic = InName;
            isMusicStopped = false;
            Refresh();
            Debug.Log("AudioManager: music " + InName + (PlayingMusic != null ? " playing" : " silent"));
        }
        else if (soundSwitch)
        {
            LastSound = GetClip(InName);
        }
    }

    private void Refresh()
    {
        AudioClip was = PlayingMusic;
        PlayingMusic = (musicSwitch && !isMusicStopped && CurrentMusic.HasValue) ? GetClip(CurrentMusic.Value) : null;
        if (was != PlayingMusic)
        {
            Debug.Log("AudioManager: music " + (PlayingMusic != null ? PlayingMusic.name : "silent"));
        }
    }

    private AudioClip GetClip(AudioName InName)
    {
        AudioClip clip;
        if (!clips.TryGetValue(InName, out clip) || null == clip)
        {
            clip = Resources.Load<AudioClip>(AUDIO_PATH + InName);
            clips[InName] = clip;
        }
        return clip;
    }
}
