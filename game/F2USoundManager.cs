/*
 * Runs as a scene singleton that routes play requests to named sound groups made of channels. It
 * holds a global volume and a mute state saved in PlayerPrefs, plus a static clip cache shared by
 * every channel. Awake registers the first instance, loads the saved volume, creates or finds the
 * SFX and default groups, builds each group's channels, hands the serialized background clip to
 * the music manager and reapplies the saved mute state. Update steps each group every frame so
 * that channels move through their queued clips. When the live instance is destroyed, it clears
 * the singleton and unloads the cached clips.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using ValdeFen.GameBoost;

/// <summary>
/// Receives commands from the Sound Controller Systems that will handle the creation, resources cleaning and volume global settings.
/// </summary>

#region F2USoundManager

public class F2USoundManager : MonoBehaviour
{
    #region Constants

    public const string DEFAULT_SOUND_GROUP_NAME = "DefaultSoundGroup";
    public const string SFX_SOUND_GROUP_NAME = "SFXsGroup";

    /// <summary>
    /// Used by PlaySoundScript. For example, "a,b,,c" yields a, b and c, because empty entries are
    /// dropped. Spaces are not trimmed.
    /// </summary>
    public const char SOUND_SCRIPT_SEPARATOR = ',';

    public const string SFX_FOLDER = "/sfx";
    /// <summary>
    /// Only the presence of this key matters; IsMuted never reads its stored value.
    /// </summary>
    private const string SOUND_MUTED_KEY = "IsSoundMuted";
    private const string GLOBAL_VOLUME_KEY = "GlobalVolume";
    public const float DEFAULT_VOLUME = 0.5f;
    private const int DEFAULT_SFX_GROUP_CHANNELS = 5;
    private const int DEFAULT_CHANNELS_IN_DEFAULT_GROUP = 1;

    #endregion

    [SerializeField]
    private
    AudioClip _backgroundMusicAudioClip;

    private bool _isPaused;
    /// <summary>
    /// Static fields outlive any one instance. _hasBeenVolumesLoaded makes only the first Awake
    /// read the saved volume from PlayerPrefs.
    /// </summary>
    private static float _generalVolume;
    private static bool _hasBeenVolumesLoaded;
    private F2USoundGroup _SFXGroup;
    private F2USoundGroup _defaultGroup;

    public List<F2USoundGroup> SoundGroups
    {
        get
        {
            return this._soundGroups;
        }
    }

    [SerializeField]
    private List<F2USoundGroup> _soundGroups = new List<F2USoundGroup>();

    /// <summary>
    /// Keyed by the location before localization. A later lookup of the same location returns the
    /// clip resolved the first time.
    /// </summary>
    private static Dictionary<string, AudioClip> _audioClipsCache = new Dictionary<string, AudioClip>();
    private static F2USoundManager _instance = null;
    private static bool _isMuted = false;

    #region Factory Methods

    /// <summary>
    /// Set only in Awake, so this is null before the first Awake and after OnDestroy. Sound
    /// channels add their AudioSources to this instance's game object.
    /// </summary>
    public static F2USoundManager Instance
    {
        get
        {
            return _instance;
        }
    }


    #endregion

    #region Getters and Setters

    public float GeneralVolume
    {
        get
        {
            return _generalVolume;
        }
        set
        {
            SetGeneralVolume(value);
        }
    }

    /// <summary>
    /// Delegates to the music manager, which creates itself on first access and saves its volume
    /// under its own key.
    /// </summary>
    public float MusicVolume
    {
        get
        {
            return F2UMusicManager.Instance.Volume;
        }
        set
        {
            F2UMusicManager.Instance.Volume = value;
        }
    }

    /// <summary>
    /// Pause everything on the sound manager
    /// </summary>
    public bool IsPaused
    {
        get
        {
            return this._isPaused;
        }

        set
        {
            if (this._isPaused != value)
            {
                this._isPaused = value;

                for (var i = 0; i < _soundGroups.Count; i++)
                {
                    _soundGroups[i].IsPaused = value;
                }
            }
        }
    }

    /// <summary>
    /// Check if Sound is Muted
    /// </summary>
    /// <value><c>true</c> if Is Muted specific Sound is Muted; otherwise, Is Muted<c>false</c>.</value>
    public bool IsMuted
    {
        get
        {
            // Reads the saved key rather than the _isMuted field, so it reports the saved setting.
            return PlayerPrefs.HasKey(SOUND_MUTED_KEY);
        }
        set
        {
            // Compares against the static field, so setting the current value does nothing.
            if (_isMuted != value)
            {
                SetMuted(value);
            }
        }
    }

    /// <summary>
    /// Audio Clip to be played as background music
    /// </summary>
    public AudioClip BackgroundMusicAudioClip
    {
        get
        {
            return F2UMusicManager.Instance.BackgroundMusicAudioClip;
        }
        set
        {
            F2UMusicManager.Instance.BackgroundMusicAudioClip = value;
        }
    }


    #endregion

    #region Unity Functions

    
    private void Awake()
    {
        // A second manager only logs an error. It never builds channels or becomes Instance.
        if (_instance == null)
        {
            _instance = this;

            if (!_hasBeenVolumesLoaded)
            {
                _generalVolume = PlayerPrefs.GetFloat(GLOBAL_VOLUME_KEY, DEFAULT_VOLUME);
                _hasBeenVolumesLoaded = true;
            }

            // The order matters. Groups must exist before their channels are built, and channels
            // must exist before SetMuted, because group mute only reaches channels already in the
            // list.
            InitializeDefaultGroups();
            InitializeAllGroups();
            F2UMusicManager.Instance.BackgroundMusicAudioClip = _backgroundMusicAudioClip;
            // Calls SetMuted directly, bypassing the setter's equality check, so the newly built
            // channels receive the saved mute state even when the static flag already matches it.
            SetMuted(IsMuted);
        }
        else
        {
            F2ULogManager.F2ULog("Already exists a Sound Manager instance, only one Sound Manager instance should exists per scene, please avoid having more than one Sound Manager per scene.", F2ULogManager.Type.Error, gameObject);
        }
    }

    #endregion

    #region Unmodified Methods

    /// <summary>
    /// Check if there is no sound group define and include the default sound group
    /// </summary>
    public void InitializeDefaultGroups()
    {
        // When groups come from serialization, the SFX and default groups are looked up by name.
        // PlaySFX therefore needs a group named SFXsGroup to be present in the list.
        if (_soundGroups.Count == 0)
        {
            // The SFX group gets 5 channels and the default group 1. Both use the group's default
            // KeepOldChannelWithSamePriority criterion.
            _SFXGroup = new F2USoundGroup(SFX_SOUND_GROUP_NAME, DEFAULT_SFX_GROUP_CHANNELS);
            _defaultGroup = new F2USoundGroup(DEFAULT_SOUND_GROUP_NAME, DEFAULT_CHANNELS_IN_DEFAULT_GROUP);

            _soundGroups.Add(_SFXGroup);
            _soundGroups.Add(_defaultGroup);
        }
        else
        {
            _SFXGroup = GetSoundGroupByName(SFX_SOUND_GROUP_NAME);
            _defaultGroup = GetSoundGroupByName(DEFAULT_SOUND_GROUP_NAME);
        }
    }
     
    private void Update()
    {
        for (var i = 0; i < _soundGroups.Count; i++)
        {
            _soundGroups[i].Step();
        }
    }

    /// <summary>
    /// Initialize all sound groups
    /// </summary>
    private void InitializeAllGroups()
    {
        for (var i = 0; i < _soundGroups.Count; i++)
        {
            _soundGroups[i].Initialize();
        }
    }

    /// <summary>
    /// Plays the SFX sound.
    /// </summary>
    public F2USoundChannel PlaySFX(string sound, F2USoundChannel.Priorities priority = F2USoundChannel.Priorities.Normal, Action<F2USoundChannel> onSoundCompleteCallback = null)
    {
        // Returns null when the group finds no channel it may take over.
        return _SFXGroup.PlaySound(sound, priority, onSoundCompleteCallback);
    }

    public F2USoundChannel PlaySound(string sound, string groupName = DEFAULT_SOUND_GROUP_NAME, F2USoundChannel.Priorities priority = F2USoundChannel.Priorities.Normal, Action<F2USoundChannel> onCompleteCallback = null)
    {
        // An unknown name is logged and gives a null group, so the name must match an existing
        // group.
        F2USoundGroup soundGroup = GetSoundGroupByName(groupName);
        return soundGroup.PlaySound(sound, priority, onCompleteCallback);

    }
    public F2USoundChannel PlaySound(AudioClip clip, string groupName = DEFAULT_SOUND_GROUP_NAME, F2USoundChannel.Priorities priority = F2USoundChannel.Priorities.Normal, Action<F2USoundChannel> onCompleteCallback = null)
    {
        List<AudioClip> soundList = new List<AudioClip>();
        soundList.Add(clip);
        return this.PlaySoundList(soundList, groupName, priority, onCompleteCallback);
    }

    public F2USoundChannel PlaySoundList(List<AudioClip> soundList, string groupName = DEFAULT_SOUND_GROUP_NAME, F2USoundChannel.Priorities priority = F2USoundChannel.Priorities.Normal, Action<F2USoundChannel> callback = null)
    {
        F2USoundGroup soundGroup = GetSoundGroupByName(groupName);
        return soundGroup.PlaySoundList(soundList, priority, callback);
    }

    public F2USoundChannel PlaySoundScript(string soundScript, string pSoundGroup = DEFAULT_SOUND_GROUP_NAME, F2USoundChannel.Priorities priority = F2USoundChannel.Priorities.Normal, Action<F2USoundChannel> callback = null)
    {
        // The result must hold at least one entry, because the group reads the first file name to
        // pick a channel.
        string[] filesToPlay = soundScript.Split(new char[] { SOUND_SCRIPT_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        F2USoundGroup soundGroup = this.GetSoundGroupByName(pSoundGroup);
        return soundGroup.PlaySoundList(filesToPlay, priority, callback);
    }
    public F2USoundChannel PlaySoundList(List<string> soundList, string groupName = DEFAULT_SOUND_GROUP_NAME, F2USoundChannel.Priorities priority = F2USoundChannel.Priorities.Normal, Action<F2USoundChannel> onCompleteCallback = null)
    {
        F2USoundGroup soundGroup = GetSoundGroupByName(groupName);
        return soundGroup.PlaySoundList(soundList, priority, onCompleteCallback);
    }

    #endregion

    #region Modified Methods

    private void SetMuted(bool muted)
    {
        // The static flag is updated first so later IsMuted setter checks compare against the new
        // state.
        _isMuted = muted;
        F2UMusicManager.Instance.IsMuted = muted;
        for (var i = 0; i < _soundGroups.Count; i++)
        {
            _soundGroups[i].IsMuted = muted;
        }

        // Muting writes the key and unmuting deletes it, matching the presence test in the IsMuted
        // getter.
        if (muted)
        {
            PlayerPrefs.SetString(SOUND_MUTED_KEY, "true");
        }
        else
        {
            PlayerPrefs.DeleteKey(SOUND_MUTED_KEY);
        }
    }

    /// <summary>
    /// Sets the general volume for all groups and persist it.
    /// </summary>
    /// <param name="volume">Volume.</param>
    private void SetGeneralVolume(float volume)
    {
        // Any general volume change unmutes first. It goes through the property so the saved mute
        // key is removed as well.
        if (_isMuted)
        {
            IsMuted = false;
        }
        _generalVolume = volume;

        for (var i = 0; i < _soundGroups.Count; i++)
        {
            // Every channel of every group gets the same value. The music volume is kept
            // separately by the music manager.
            _soundGroups[i].AdjustVolumeForAllChannels(volume);
        }

        PlayerPrefs.SetFloat(GLOBAL_VOLUME_KEY, volume);
    }

    /// <summary>
    /// Gets the name of the sound group by sound group.
    /// </summary>
    /// <returns>The sound group by name.</returns>
    /// <param name="soundGroupName">Sound group name.</param>
    public F2USoundGroup GetSoundGroupByName(string soundGroupName)
    {
        // Uses an exact string match. If two groups share a name, the first one in the list wins.
        F2USoundGroup soundGroup = _soundGroups.Find(s => s.Name == soundGroupName);
        if (soundGroup == null)
        {
            F2ULogManager.F2ULog("Sound group with name = " + soundGroupName + " was not found", F2ULogManager.Type.Error, gameObject);
        }
        return soundGroup;
    }

    /// <summary>
    /// Stops all groups.
    /// </summary>
    public void StopAllGroups()
    {
        for (int i = 0; i < _soundGroups.Count; i++)
        {
            _soundGroups[i].StopAllChannels();
        }
    }

    /// <summary>
    /// Pauses all playing Channels
    /// </summary>
    public void PauseAllPlayingChannels()
    {
        for (int i = 0; i < _soundGroups.Count; i++)
        {
            _soundGroups[i].PauseAllPlayingChannels();
        }
    }

    public void ResumeAllChannels()
    {
        this._isPaused = false;
        for (var i = 0; i < _soundGroups.Count; i++)
        {
            _soundGroups[i].ResumeAllChannels();
        }
    }
    #endregion

    #region Static Methods

    private void OnDestroy()
    {
        // A destroyed duplicate leaves the instance and the shared clips to the live manager.
        if (_instance != this)
        {
            return;
        }
        // Clearing the instance lets a later manager register in its own Awake.
        _instance = null;
        ReleaseAudioClipsCache();
    }

    /// <summary>	
    /// Releases all the stored AudioClip object Cache in the _audioClipsCache dictionary<br>
    /// by unloading them from memory using Resources.UnloadAsset.<br>
    /// It is important to call this method to avoid memory leaks.	
    /// </summary>	
    /// 

    public static void ReleaseAudioClipsCache()
    {
        // The values are copied first, then each clip is unloaded, and the dictionary is emptied
        // so the next load goes back to the asset.
        List<AudioClip> audioClips = new List<AudioClip>(_audioClipsCache.Values);

        for (int i = 0; i < audioClips.Count; i++)
        {
            Resources.UnloadAsset(audioClips[i]);
        }

        _audioClipsCache.Clear();
    }

    public static AudioClip LoadAudioClip(string location)
    {
        // A cache hit skips localization and asset loading entirely.
        if (_audioClipsCache.ContainsKey(location))
        {
            return _audioClipsCache[location];
        }

        string localizedLocation = F2ULocalizationManager.Instance.LocalizeSound(location);
        AudioClip audioClip = F2UAssetsUtils.LoadAssetAtPath<AudioClip>(localizedLocation, true);

        // Only clips that load successfully are cached, so a missing location is looked up again
        // and warned about on every call.
        if (audioClip)
        {
            _audioClipsCache.Add(location, audioClip);
            return audioClip;
        }
        else
        {
            F2ULogManager.F2ULog("Audio clip = " + location + " was not found", F2ULogManager.Type.Warning, null);
        }

        return null;
    }

    #endregion
}

#endregion
