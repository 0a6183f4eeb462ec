/*
 * Plays one looping background track on an AudioSource that the lazily created singleton adds to
 * its own game object, and keeps a saved target volume next to mute and pause flags. Every volume
 * change goes through SetVolume, which unmutes, stores the value in PlayerPrefs and cancels any
 * fade in progress. FadeIn and FadeOut only record a speed, a state and a callback. FixedUpdate
 * then moves the source volume one step per physics tick toward the target or toward zero, invokes
 * the matching callback once and returns to Idle.
 */
using System;
using UnityEngine;
using ValdeFen.GameBoost;

#region F2UMusicManager
/// <summary>
/// This Class Represent what all Music Manager are and transport generic information like Volume and FadeOut methods.
/// Different Platforms might require different Music Manager so this class is intended to be extended per Platform
/// </summary>
public class F2UMusicManager : MonoBehaviour
{
    #region Statics Variables

    private const string MUSIC_VOLUME_KEY = "MusicVolume";

    #endregion
    #region Private Attributes

    private bool _isPaused;
    private AudioSource _backgroundMusicSource;
    private static F2UMusicManager _instance;

    #endregion
    #region Unmodified Values

    private bool _isMuted;
    private MusicState _state;
    private float _fadeSpeed;
    private float _volume;

    #endregion
    #region Properties

    public static F2UMusicManager Instance
    {
        get
        {
            // Unity's Object bool check is false for a destroyed component too, so a destroyed
            // instance is recreated on the next access.
            if (_instance)
            {
                return _instance;
            }

            // If F2UManagers has no instance, nothing is created and callers receive null.
            if (F2UManagers.Instance)
            {
                _instance = F2UManagers.Instance.CreateNewManagerInstance<F2UMusicManager>();
                // Initialize must run before any member touches _backgroundMusicSource, which
                // stays null until then.
                _instance.Initialize();
            }

            return _instance;
        }
    }

    public float Volume
    {
        get
        {
            return this._volume;
        }
        set
        {
            SetVolume(value);
        }
    }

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
                if (value)
                {
                    this._backgroundMusicSource.Pause();
                }
                else
                {
                    this._backgroundMusicSource.Play();
                }
                this._isPaused = value;
            }
        }
    }

    public bool IsMuted
    {
        get
        {
            return this._isMuted;
        }
        set
        {
            SetMuted(value);
        }
    }

    public AudioClip BackgroundMusicAudioClip
    {
        get
        {
            return this._backgroundMusicSource.clip;
        }
        set
        {
            // Assigning the clip that is already set does nothing, so the track does not restart.
            // A different clip starts at once, and _isPaused is left unchanged.
            if (this._backgroundMusicSource.clip != value)
            {
                this._backgroundMusicSource.clip = value;
                this._backgroundMusicSource.Play();
            }
        }
    }

    #endregion
    #region Unmodified Methods
    private void Initialize()
    {
        this._backgroundMusicSource = this.gameObject.AddComponent<AudioSource>();
        this._backgroundMusicSource.loop = true;
        // On the first run there is no saved value, so 0.5 is used. Going through SetVolume also
        // writes the value back and sets the state to Idle.
        this.SetVolume(PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, 0.5f));
    }

    private void SetMuted(bool muted)
    {
        if (this._isMuted != muted)
        {
            this._isMuted = muted;
            this._backgroundMusicSource.mute = muted;
        }
    }

    private void SetVolume(float volume)
    {
        // Any volume change unmutes. It goes through the property so the AudioSource mute flag is
        // cleared too.
        if (this._isMuted)
        {
            this.IsMuted = false;
        }
        this._volume = volume;
        this._backgroundMusicSource.volume = volume;
        // Setting Idle stops a running fade, so FixedUpdate leaves the newly set volume alone.
        this._state = MusicState.Idle;
        PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, volume);
    }

    public void FadeOut(float speed, Action<F2UMusicManager> onFadeComplete = null)
    {
        // Speed is in volume units per FixedUpdate tick. For example, 0.05 from 1.0 reaches 0
        // after about 20 ticks. A speed of 0 leaves the state in FadeOut with the volume
        // unchanged.
        this._fadeSpeed = speed;
        this._state = MusicState.FadeOut;
        this.OnMusicFadeOutComplete = onFadeComplete;
    }

    public void FadeIn(float speed, Action<F2UMusicManager> onFadeComplete = null)
    {
        this._fadeSpeed = speed;
        this._state = MusicState.FadeIn;
        // The fade starts from silence and climbs to the stored _volume, not to whatever the
        // source was playing at.
        this._backgroundMusicSource.volume = 0f;
        this.OnMusicFadeInComplete = onFadeComplete;
    }

    public void FadeIn(float speed, AudioClip music, Action<F2UMusicManager> onFadeComplete = null)
    {
        // The fade is set up first so the volume is already 0 when assigning the clip starts
        // playback.
        this.FadeIn(speed, onFadeComplete);
        this.BackgroundMusicAudioClip = music;
    }

    #endregion
    #region Modified Methods

    /// <summary>
    /// FixedUpdate runs at the fixed physics rate, so how long a fade takes depends on the fixed
    /// timestep, not on the frame rate.
    /// </summary>
    private void FixedUpdate()
    {
        
        switch (this._state)
        {
            case MusicState.FadeIn:
                // Min clamps the step at the target, which makes the equality test below exact.
                // With _volume 0.5 and speed 0.2 the volume goes 0.2, 0.4, 0.5, and the fade
                // completes on the third tick.
                float targetVolumeFadeIn = Mathf.Min(this._backgroundMusicSource.volume + this._fadeSpeed, this._volume);
                this._backgroundMusicSource.volume = targetVolumeFadeIn;
                if (targetVolumeFadeIn == this._volume)
                {
                    if (this.OnMusicFadeInComplete != null)
                    {
                        this.OnMusicFadeInComplete(this);
                        this.OnMusicFadeInComplete = null;
                    }
                    this._state = MusicState.Idle;
                }
                break;
            case MusicState.FadeOut:
                // Max clamps at zero so the equality test below is reached even when the speed
                // does not divide the starting volume evenly.
                float targetVolumeFadeOut = Mathf.Max(this._backgroundMusicSource.volume - this._fadeSpeed, 0f);
                this._backgroundMusicSource.volume = targetVolumeFadeOut;
                if (targetVolumeFadeOut == 0f)
                {
                    if (this.OnMusicFadeOutComplete != null)
                    {
                        this.OnMusicFadeOutComplete(this);
                        this.OnMusicFadeOutComplete = null;
                    }
                    this._state = MusicState.Idle;
                }
                break;
        }
       
    }

    #endregion
    #region Nested types

    /// <summary>
    /// Idle is the only state in which FixedUpdate leaves the source volume untouched.
    /// </summary>
    public enum MusicState
    {
        Idle,
        FadeIn,
        FadeOut
    }

    public Action<F2UMusicManager> OnMusicFadeInComplete;

    public Action<F2UMusicManager> OnMusicFadeOutComplete;

    #endregion
}

#endregion
