using System;
using System.Collections.Generic;
using ValdeFen.GameBoost;
using UnityEngine;


/// <summary>
/// Represents a collection of channels with sounds or music, Sound effects should use different Sound Groups than music so
/// users can control each independently.
/// </summary>
/// 

#region F2USoundGroup

[Serializable]
public class F2USoundGroup
{
    #region Nested types

    /// <summary>
    /// Defines the criteria that shoul be used to determine the behavior when trying to play a sound on a channel of the group.
    /// </summary>
    public enum Criterias
    {
        /// <summary>
        /// Decides ties only. A new sound always takes a busy channel of strictly lower priority.
        /// </summary>
        ReplaceOldChannelWithSamePriority,
        KeepOldChannelWithSamePriority

    }

    #endregion
    #region Public Variables

    /// <summary>
    /// This defines the number of Channels that will be created in the creation of this F2USoundGroup
    /// IMPORTANT : This number can't be changed once the F2USoundGroup is created as they will automatically Instantiated.
    /// </summary>
    [SerializeField]
    private int _numberOfChannels;

    /// <summary>
    /// /// This defines the specific criteria to be used to determin the behavior of the F2USoundGroup in the case the
    /// channel have a sound already being played
    /// </summary>
    [SerializeField]
    private Criterias _criteria;


    [SerializeField]
    private string _name;
    /// <summary>
    /// Not serialized. Channels wrap scene AudioSources and are rebuilt by Initialize.
    /// </summary>
    [NonSerialized]
    private List<F2USoundChannel> _channels = new List<F2USoundChannel>();

    [SerializeField]
    private bool _isPaused;

    [SerializeField]
    private bool _isMuted;

    #endregion
    #region Constructor

    public F2USoundGroup(String name, int numberOfChannels = 1, Criterias criteria = Criterias.KeepOldChannelWithSamePriority)
    {
        this._name = name;
        this._numberOfChannels = numberOfChannels;
        this._criteria = criteria;
    }

    /// <summary>
    /// Used for serialization. Name, channel count and criteria then come from serialized data.
    /// </summary>
    public F2USoundGroup()
    {
        
    }

    #endregion
    #region Getters and Setters

    public Criterias Criteria
    {
        set
        {
            this._criteria = value;
        }
        get
        {
            return _criteria;
        }
    }

    public int NumberOfChannels
    {
        get
        {
            return _numberOfChannels;
        }
    }

    public string Name
    {
        get
        {
            return this._name;
        }
        set
        {
            _name = value;
        }
    }

    public List<F2USoundChannel> Channels
    {
        get
        {
            return this._channels;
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
                this._isPaused = value;

                // Pauses or resumes every channel, idle ones included, unlike
                // PauseAllPlayingChannels.
                for (int i = 0; i < this._channels.Count; i++)
                {
                    this._channels[i].IsPaused = value;
                }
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
            if (this._isMuted != value)
            {
                this._isMuted = value;

                for (int i = 0; i < this._channels.Count; i++)
                {
                    this._channels[i].IsMuted = value;
                }
            }
        }
    }

    #endregion

    #region Unmofified Methods

    /// <summary>
    /// Inializes the channels to be used
    /// </summary>
    public void Initialize()
    {
        // Builds channels only once, so repeated calls do not add more. The channel count is read
        // only here.
        if (this._channels.Count == 0)
        {
            for (var i = 0; i < _numberOfChannels; i++)
            {
                this._channels.Add(new F2USoundChannel(this));
            }
        }
    }


    /// <summary>
    /// Plays the sound.
    /// </summary>
    /// <param name="sound">Sound.</param>
    /// <param name="priority">Priority.</param>
    public F2USoundChannel PlaySound(string sound, F2USoundChannel.Priorities priority, Action<F2USoundChannel> onSoundCompleteCallback)
    {
        List<string> tmpSoundList = new List<string>();
        tmpSoundList.Add(sound);
        return this.PlaySoundList(tmpSoundList, priority, onSoundCompleteCallback);
    }

    public F2USoundChannel PlaySoundList(List<string> soundList, F2USoundChannel.Priorities priority, Action<F2USoundChannel> onSoundCompleteCallback)
    {
        return this.PlaySoundList(soundList.ToArray(), priority, onSoundCompleteCallback);
    }
    public F2USoundChannel PlaySoundList(String[] soundList, F2USoundChannel.Priorities priority, Action<F2USoundChannel> onSoundCompleteCallback)
    {
        // The first entry is only used in the log message. An empty array throws here.
        F2USoundChannel targetChannel = this.FindAvailableSoundChannel(priority, soundList[0]);
        if (targetChannel != null)
        {

            targetChannel.PlaySoundList(soundList, onSoundCompleteCallback);
            return targetChannel;
        }
        return null;
    }
    public F2USoundChannel PlaySoundList(List<AudioClip> soundList, F2USoundChannel.Priorities priority, Action<F2USoundChannel> onSoundCompleteCallback)
    {
        // An empty list throws here, and so does a null first clip.
        F2USoundChannel targetChannel = this.FindAvailableSoundChannel(priority, soundList[0].name);
        if (targetChannel != null)
        {
            targetChannel.PlaySoundList(soundList, onSoundCompleteCallback);
            return targetChannel;
        }
        return null;
    }

    public F2USoundChannel PlaySound(AudioClip sound, F2USoundChannel.Priorities priority, Action<F2USoundChannel> onSoundCompleteCallback)
    {
        List<AudioClip> tmpSoundList = new List<AudioClip>();
        tmpSoundList.Add(sound);
        return this.PlaySoundList(tmpSoundList, priority, onSoundCompleteCallback);
    }

    /// <summary>
    /// Search inside the group channels to find an available one with lower or equal priority.
    /// </summary>
    /// <returns>The a available sound channel.</returns>
    /// <param name="priority">Priority.</param>
    private F2USoundChannel FindAvailableSoundChannel(F2USoundChannel.Priorities priority, string sound)
    {
        F2USoundChannel soundChannel = GetNextSoundChannel(priority);
        if (soundChannel != null)
        {
            // The chosen channel is stopped, firing its completion callback, before the new list
            // is given to it.
            if (priority == F2USoundChannel.Priorities.StopAll)
            {
                StopAllChannels();
            }
            else
            {
                soundChannel.Stop();
            }
            // Set after Stop, which resets priority to Low.
            soundChannel.Priority = priority;
            return soundChannel;
        }

        F2ULogManager.F2ULog("No Channel Avaidable to play Sound = " + sound, F2ULogManager.Type.Notice, F2USoundManager.Instance.gameObject);
        return null;
    }

    /// <summary>
    /// Main loop of sound groups, have to be call every frame to Play the sounds queued in the
    /// channels of this Sound Group
    /// </summary>
    public void Step()
    {
        // Advances each channel. It must run every frame for lists to move on and callbacks to
        // fire.
        for (var i = 0; i < _channels.Count; i++)
        {
            _channels[i].Step();
        }
    }

    /// <summary>
    /// Stops all channels inside the sound group.
    /// </summary>
    public void StopAllChannels()
    {
        for (var i = 0; i < _channels.Count; i++)
        {
            _channels[i].Stop();
        }
    }

    /// <summary>
    /// Gets the next sound channel for the sound group.
    /// </summary>
    /// <returns>The next sound channel.</returns>
    /// <param name="priority">Priority.</param>
    private F2USoundChannel GetNextSoundChannel(F2USoundChannel.Priorities priority)
    {

        // StopAll always takes the first channel, since FindAvailableSoundChannel stops every
        // channel. A group with no channels throws here.
        if (priority == F2USoundChannel.Priorities.StopAll)
        {
            return _channels[0]; // We return the first channel anyway since all channels will be Stopped.
        }

        //We check first for channels that are not being used.
        for (var i = 0; i < _channels.Count; i++)
        {
            F2USoundChannel channel = _channels[i];
            if (!channel.IsPlaying)
            {
                return channel;
            }
        }
        // With every channel busy, the first one the new priority may replace is taken. For
        // example, if all channels are Normal and the new sound is Normal, Keep returns null and
        // Replace returns channel 0.
        for (var i = 0; i < _channels.Count; i++)
        {
            F2USoundChannel channel = _channels[i];
            if ((this._criteria == F2USoundGroup.Criterias.KeepOldChannelWithSamePriority && priority > channel.Priority) ||
                (this._criteria == F2USoundGroup.Criterias.ReplaceOldChannelWithSamePriority && priority >= channel.Priority)
                )
            {
                return channel;
            }
        }

        // Null means the sound is dropped. FindAvailableSoundChannel logs it.
        return null;
    }

    /// <summary>
    /// Adjusts the volume for all channels.
    /// </summary>
    /// <param name="volumeValue">Volume value.</param>
    public void AdjustVolumeForAllChannels(float volumeValue)
    {
        for (var i = 0; i < _channels.Count; i++)
        {
            // The value is set as is on each channel, replacing any earlier level.
            _channels[i].Volume = volumeValue;
        }
    }

    /// <summary>
    /// Pauses all playing Channels
    /// </summary>
    public void PauseAllPlayingChannels()
    {
        for (int i = 0; i < _channels.Count; i++)
        {
            var tmpChannel = _channels[i];
            // Idle channels stay unpaused, and the group's IsPaused flag is left unchanged.
            if (tmpChannel.IsPlaying)
            {
                tmpChannel.IsPaused = true;
            }
        }
    }

    public void ResumeAllChannels()
    {
        this._isPaused = false;
        for (var i = 0; i < _channels.Count; i++)
        {
            // Unpauses every channel. A channel that was paused gets Play again.
            _channels[i].IsPaused = false;
        }
    }



    #endregion

}


#endregion
