/*
 * Holds the player's settings in one persistent instance. Setting a volume property stores the
 * value and raises that property's change event. SetQuality and SetDifficulty store the index and
 * pass it on to the quality or difficulty singleton when one exists.
 */
using UnityEngine;

public class GameOptions : MonoBehaviour
{
    public static GameOptions instance;

    public delegate void ActionHandler();
    public event ActionHandler VolumeChange;
    public event ActionHandler MusicVolumeChange;
    public event ActionHandler SFXVolumeChange;

    public int currentQualitySetting;
    public int currentDifficultySetting;
    // one per GameSession.difficultyStartingFloors entry; names the leaderboards
    public string[] difficultySettings = { "normal", "hard", "expert" };

    private float _volume = 1f;
    private float _musicVolume = 1f;
    private float _sfxVolume = 1f;

    public float volume
    {
        get { return _volume; }
        // The event fires on every set, even when the value is unchanged. With no subscribers, the
        // raise methods do nothing.
        set { _volume = value; RaiseVolumeChange(); }
    }

    public float musicVolume
    {
        get { return _musicVolume; }
        set { _musicVolume = value; RaiseMusicVolumeChange(); }
    }

    public float sfxVolume
    {
        get { return _sfxVolume; }
        set { _sfxVolume = value; RaiseSFXVolumeChange(); }
    }

    private void RaiseVolumeChange()
    {
        if (VolumeChange != null) VolumeChange();
    }

    private void RaiseMusicVolumeChange()
    {
        if (MusicVolumeChange != null) MusicVolumeChange();
    }

    private void RaiseSFXVolumeChange()
    {
        if (SFXVolumeChange != null) SFXVolumeChange();
    }

    void Awake()
    {
        // persists from the first Initialization scene; a reloaded Initialization keeps the first one
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SetQuality(int quality)
    {
        currentQualitySetting = quality;
        // The null check lets the setting be chosen before QualityManager exists. The index is
        // stored either way.
        if (QualityManager.instance != null)
        {
            QualityManager.instance.SetQualitySetting(quality);
        }
    }

    public void SetDifficulty(int difficulty)
    {
        currentDifficultySetting = difficulty;
        // Without a DifficultyUI, only the stored index changes.
        if (DifficultyUI.instance != null)
        {
            DifficultyUI.instance.ChangeDifficultyIcon(difficulty);
        }
    }
}
