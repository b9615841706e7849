using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wraps one AudioSource. Its playing volume is the inspector volume times the master option, times
/// the music or SFX option for those types.
/// </summary>
public class Sound : MonoBehaviour
{
    /// <summary>
    /// The Type of SFX that this audiosource will play.
    /// </summary>
    public enum SoundType
    {
        Voiceover,  // Used for voiceover lines
        SoundFX,    // Used for all SFX
        Music       // Used for all music
    };

    /// <summary>
    /// the sound type of the audiosource.
    /// </summary>
    public SoundType type;

    /// <summary>
    /// reference to the audiosource.
    /// </summary>
    public AudioSource audioSource;

    /// <summary>
    /// the type of audio the audiosource will play.
    /// </summary>
    public AudioClip[] audioClips;

    /// <summary>
    /// Shapes fades: maps fade progress from 0 to 1 onto the blend between the start and target
    /// volumes.
    /// </summary>
    public AnimationCurve fadeCurve;

    /// <summary>
    /// Clip indices not yet drawn this round. Each clip plays once before any clip repeats.
    /// </summary>
    List<int> availableIndices;

    // What volume was shown in editor
    private float _volume;
    // Bool for unsubscribing when destroyed
    private bool subscribedToGameOptions;

    #region Class Methods

    //Subscribe to gameoptions
    private void SubscribeToGameOptions()
    {
        // Initialize can run twice, once from Awake and again on AirConsole onReady, so this guard
        // prevents double subscription.
        if (subscribedToGameOptions) { return; }

        GameOptions.instance.VolumeChange += OnVolumeChange;
        GameOptions.instance.MusicVolumeChange += OnMusicVolumeChange;
        GameOptions.instance.SFXVolumeChange += OnSFXVolumeChange;

        subscribedToGameOptions = true;
    }

    //Unsubscribe to gameoptions
    private void UnsubscribeToGameOptions()
    {
        if (!subscribedToGameOptions) { return; }

        GameOptions.instance.VolumeChange -= OnVolumeChange;
        GameOptions.instance.MusicVolumeChange -= OnMusicVolumeChange;
        GameOptions.instance.SFXVolumeChange -= OnSFXVolumeChange;

        // Removing a handler that was never added does nothing, so this is harmless when
        // AirConsole is not in use.
        NDream.AirConsole.AirConsole.instance.onReady -= Initialize;

        subscribedToGameOptions = false;
    }

    /// <summary>
    /// Update the volume when volume changes.
    /// </summary>
    private void OnVolumeChange()
    {
        // For example, an inspector volume of 0.8 with master 0.5 and SFX 0.5 gives 0.2. Voiceover
        // uses the master volume only.
        audioSource.volume = _volume * GameOptions.instance.volume;
        
        // Set volume based on sound type
        if (type == SoundType.SoundFX)
        {
            audioSource.volume *= GameOptions.instance.sfxVolume;
        } else if (type == SoundType.Music)
        {
            audioSource.volume *= GameOptions.instance.musicVolume;
        }
    }

    /// <summary>
    /// Update volume of music if music is changed.
    /// </summary>
    private void OnMusicVolumeChange()
    {
        if (type == SoundType.Music)
        {
            Debug.Log("Music object volume updated to " + (GameOptions.instance.volume * GameOptions.instance.musicVolume));
            // Same result as OnVolumeChange, limited to music.
            audioSource.volume = _volume * GameOptions.instance.volume * GameOptions.instance.musicVolume;
        }
    }

    /// <summary>
    /// Update volume of sfx if sfx is changed.
    /// </summary>
    private void OnSFXVolumeChange()
    {
        if (type == SoundType.SoundFX)
        {
            audioSource.volume = _volume * GameOptions.instance.volume * GameOptions.instance.sfxVolume;
        }
    }

    private void OnDestroy()
    {
        UnsubscribeToGameOptions();
    }

    #endregion

    void Awake ()
    {
        // Captures the inspector volume as the base before any scaling, because audioSource.volume
        // is overwritten from here on.
        _volume = audioSource.volume;
        availableIndices = new List<int>();
        FillAvailableIndices();

        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole))
        {
            // On AirConsole, volumes are applied again once the platform is ready. The call below
            // still applies them now.
            NDream.AirConsole.AirConsole.instance.onReady += Initialize;
        }
        Initialize("");
    }

    void FillAvailableIndices()
    {
        for (int i = 0; i < audioClips.Length; i++)
        {
            availableIndices.Add(i);
        }
    }

    void Initialize(string code)
    {
        SubscribeToGameOptions();

        // Applies the current options at once, so playback starts at the right level.
        OnVolumeChange();
        OnMusicVolumeChange();
        OnSFXVolumeChange();
    }

    #region Audio Playback

    /// <summary>
    /// Plays the clip on this audiosource after a delay.
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="delay"></param>
    public void Play(AudioClip clip, float delay = -1)
    {
        if (clip == null) { return; }

        // A negative delay, including the default of -1, plays immediately.
        if (delay < 0)
            delay = 0;
        // Coroutines cannot start on an inactive object, so the call is dropped in that case.
        if (this.gameObject.activeInHierarchy)
            StartCoroutine(PlayClip(clip, delay, false));
    }

    public void PlayLoop(AudioClip clip)
    {
        audioSource.clip = clip;
        audioSource.loop = true;
        audioSource.Play();
    }

    public void StopLoop()
    {
        // A zero-length fade finishes within this call, so loop is cleared after the source has
        // stopped.
        Stop();
        audioSource.loop = false;
    }

    /// <summary>
	/// Clips have to have been imported to have audio set.
	/// </summary>
	public void PlayRandom(bool isVoiceover = false)
    {
        // With no clips, the random index lookup would fail on an empty list.
        if (audioClips.Length == 0)
        {
            return; }

        if (isVoiceover)
        {
            StartCoroutine(PlayVoiceover());
        }
        else
        {

            audioSource.clip = audioClips[GetRandomClipIndex()];
            audioSource.loop = false;
            audioSource.Play();
        }
        
    }

    /// <summary>
    /// Fades volume to a specific volume over a certain amount of time.
    /// </summary>
    /// <param name="fadeLength"></param>
    public void FadeVolumeTo(float fadeLength, float volume)
    {
        // The volume is the base before option scaling, not the final AudioSource volume.
        StartCoroutine(FadeVolume(fadeLength, volume));
    }

    public void Pause()
    {
        audioSource.Pause();
    }

    public void UnPause()
    {
        audioSource.UnPause();
    }

    /// <summary>
    /// Stops the audio clip this audiosource plays.
    /// </summary>
    public void Stop(float fadeLength = 0)
    {
        // Fades the base volume to zero, stops the source, then restores the base volume so the
        // next play is at normal level.
        StartCoroutine(FadeVolume(fadeLength, 0, true));
    }

    #endregion


    #region Yields

    IEnumerator PlayClip(AudioClip clip, float delay, bool loop)
    {
        yield return new WaitForSeconds(delay);
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.Play();
    }

    int GetRandomClipIndex()
    {
        // Refills once every clip has played. The last clip of one round can still be first in the
        // next.
        if (availableIndices.Count <= 0)
        {
            FillAvailableIndices();
        }
        int randomInList = Random.Range(0, availableIndices.Count);
        int result = availableIndices[randomInList];

        availableIndices.RemoveAt(randomInList);

        return result;
    }

    public IEnumerator FadeVolume(float fadeLength, float targetVolume, bool stop = false)
    {
        float timer = 0;
        // Starts from the current base volume, not the scaled AudioSource volume.
        float originalVolume = _volume;
        while (timer < fadeLength)
        {
            _volume = Map.map(fadeCurve.Evaluate(Map.map(timer, 0, fadeLength, 0, 1)), 0, 1, originalVolume, targetVolume);
            OnVolumeChange();
            // If fadeLength is 0 or less, the loop never runs and the target is applied at once.
            timer += Time.deltaTime;
            yield return null;
        }
        // Set exactly here, because the last loop step stops short of the target.
        _volume = targetVolume;
        OnVolumeChange();
        if (stop)
        {
            audioSource.Stop();
            _volume = originalVolume;
            OnVolumeChange();
        }
    }

    IEnumerator PlayVoiceover()
    {
        // The jukebox drops to 0.15 instantly, then returns to 0.9 over 2 seconds after the line
        // ends.
        GameSession.instance.jukebox.sound.FadeVolumeTo(0, .15f);

        yield return new WaitForSeconds(2f);


        audioSource.clip = audioClips[GetRandomClipIndex()];
        audioSource.loop = false;
        audioSource.Play();

        // A paused source also reports not playing, which ends this wait.
        while (audioSource.isPlaying)
        {
            yield return null;
        }

        GameSession.instance.jukebox.sound.FadeVolumeTo(2, .9f);

    }
    #endregion

}
