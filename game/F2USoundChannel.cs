using System.Collections.Generic;
using System;
using UnityEngine;
using ValdeFen.GameBoost;


/// <summary>
/// Represent an AudioSource that can be reused to create complex audio patterns, it is a simulation of AudioSource.
/// </summary>
/// 

#region F2USoundChannel

[Serializable]
public class F2USoundChannel
{
    #region Nested types

    /// <summary>
    /// Defines the behavior of the sound Channel for the F2USoundGroup
    /// If StopAll priority is defined, all channels within a channel will be stopped and the channel will only be able to play the sound with the highest priority. 
    /// </summary>
    public enum Priorities
    {
        /// <summary>
        /// Order matters: groups compare priorities with &gt; and &gt;=, so Low &lt; Normal &lt;
        /// Highest &lt; StopAll.
        /// </summary>
        Low,
        Normal,
        Highest,
        StopAll

    }


    #endregion
    #region Private Variables

    private List<AudioClip> _audioClips = new List<AudioClip>();
    private F2USoundGroup _parentSoundGroup;

    #endregion
    #region Constructor

    /// <summary>
    /// The AudioSource is added to the sound manager's GameObject, so F2USoundManager.Instance must
    /// already be set.
    /// </summary>
    public F2USoundChannel(F2USoundGroup parentGroup)
    {
        _channel = F2USoundManager.Instance.gameObject.AddComponent<AudioSource>();
        _soundIndex = 0;
        this._parentSoundGroup = parentGroup;
    }

    #endregion

    #region Modified Properties

    /// <summary>
    /// A channel counts as playing while it holds a clip, including when paused or between clips of
    /// a list.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            return this._channel.clip != null;
        }
    }

    public bool IsPaused
    {
        get
        {
            return _isPaused;
        }
        set
        {
            if (_isPaused != value)
            {
                _isPaused = value;
                if (value)
                {
                    this._channel.Pause();
                }
                else
                {
                    this._channel.Play();
                }
            }
        }
    }

    public bool IsMuted
    {
        get
        {
            return this._channel.mute;
        }
        set
        {
            if (this._channel.mute != value)
            {
                this._channel.mute = value;
            }
        }
    }

    public bool Loop
    {
        get
        {
            return this._channel.loop;
        }
        set
        {
            if (this._channel.loop != value)
            {
                this._channel.loop = value;
            }
        }
    }

    public float Volume
    {
        get
        {
            return this._channel.volume;
        }
        set
        {
            if (this._channel.volume != value)
            {
                this._channel.volume = value;
            }
        }
    }

    public Priorities Priority
    {
        get { return this._priority; }
        set { this._priority = value; }
    }

    public F2USoundGroup ParentSoundGroup
    {
        get { return this._parentSoundGroup; }
    }

    #endregion
    #region Unmodified methods

    /// <summary>
    /// Main loop of music hooked to a Game Loop in the Sound Manager, will be called once every frame
    /// Determines the behavior of the F2USoundChannel.
    /// </summary>
    public void Step()
    {
        if (!this._isPaused)
        {
            // A clip that ended without a pause advances the list. A looping clip never ends, so
            // it holds the channel until stopped.
            if (this._channel.clip != null && !_channel.isPlaying)
            {
                int nextSoundIndex = (_soundIndex + 1);

                if (_audioClips.Count > nextSoundIndex)
                {
                    PlaySoundAtIndex(nextSoundIndex);
                }
                else
                {
                    Stop();
                }
            }
        }

        // With no clips left, as after Stop or an empty list, a pending callback fires on the next
        // Step.
        if (OnSoundPlaybackComplete != null && _audioClips.Count == 0)
        {
            NotifyOnSoundPlaybackComplete();
        }
    }

    private void NotifyOnSoundPlaybackComplete()
    {
        if (OnSoundPlaybackComplete != null)
        {
            // Cleared before invoking, so it fires once, and a callback that starts new playback
            // can set a fresh one.
            var tmpCallback = this.OnSoundPlaybackComplete;
            OnSoundPlaybackComplete = null;
            tmpCallback(this);
        }
    }


    /// <summary>
    /// Loads the sounds of the list and plays them in order
    /// </summary>
    /// <param name="soundList">List of sounds to be played</param>
    /// <param name="onSoundCompleteCallback">Called when the playback of the list is complete.</param>
    public void PlaySoundList(String[] soundList, Action<F2USoundChannel> onSoundCompleteCallback)
    {
        List<AudioClip> audioClips = new List<AudioClip>();

        for (int i = 0; i < soundList.Length; i++)
        {
            AudioClip audioClip = F2USoundManager.LoadAudioClip(soundList[i]);
            if (audioClip) //Add only if we load a valid audio clip
            {
                audioClips.Add(audioClip);
            }
        }
        this.PlaySoundList(audioClips, onSoundCompleteCallback);

    }

    /// <summary>
    /// Reproduce a list of  audio clips
    /// </summary>
    /// <param name="soundList">The list of audio clips to be played.</param>
    /// <param name="onSoundCompleteCallback">Called when the playback of the list is complete.</param>
    public void PlaySoundList(List<AudioClip> soundList, Action<F2USoundChannel> onSoundCompleteCallback)
    {
        this._soundIndex = 0;
        this.OnSoundPlaybackComplete = onSoundCompleteCallback;
        // The caller's list is kept, not copied, so a later Stop clears that same list.
        this._audioClips = soundList;
        if (this._audioClips.Count > 0) //Check if we have a valid clip.
        {
            this.PlaySoundAtIndex(_soundIndex);
        }
    }

    private void PlaySoundAtIndex(int soundIndex)
    {
        if (this._audioClips.Count > soundIndex)
        {
            this._soundIndex = soundIndex;
            this._channel.clip = this._audioClips[soundIndex];
            // Starting a clip drops the channel's pause, even if its group is still marked paused.
            this._isPaused = false;
            this._channel.Play();
        }
    }

    /// <summary>
    /// Stops all audios inside the channel
    /// </summary>
    public void Stop()
    {
        // An idle channel is left untouched and fires no callback.
        if (this.IsPlaying)
        {
            this._audioClips.Clear();
            this._channel.Stop();
            this._channel.clip = null;
            this._channel.loop = false;
            this._priority = Priorities.Low;
            this.NotifyOnSoundPlaybackComplete();
        }
    }
    public void PlaySound(List<string> soundLocations, Action<F2USoundChannel> onSoundCompleteCallback)
    {
        this.PlaySoundList(soundLocations.ToArray(), onSoundCompleteCallback);

    }

    #endregion
    #region Private Variables

    private AudioSource _channel;
    private int _soundIndex;

    private AudioClip _currentAudioClip;

    private Priorities _priority;

    public Action<F2USoundChannel> OnSoundPlaybackComplete;

    private bool _isPaused;

    #endregion
}

#endregion
