/*
 * Extends the base animation with a fixed-rate frame stepper and with cross-fades timed either in
 * seconds or in counted frames. Unity's Update or FixedUpdate, chosen by _customUpdateMethod,
 * calls UpdateAnimation. That call either advances a running cross-fade or steps frames through an
 * accumulator paced by CustomFPS. A cross-fade first stops playback, then blends every timeline
 * from its keyframe at the current frame toward the target frame's keyframe, and when it finishes
 * it plays on from the target frame. The stop-playing and cross-fade-ended callbacks are one-shot:
 * each is cleared right after it fires.
 */
using UnityEngine;
using System;

/// <summary>
/// Extendes F2UAnimation adding some functionality (FPS handleing, GotoAndPlay (given a frame), and other functionality).
/// </summary>
public class F2UAdvancedAnimation : F2UAnimation  
{
	#region Constants
	/// <summary>
	/// Framerate that will be used if no FPS is specifically mentioned.
	/// </summary>
	public const int DEFAULT_FRAME_RATE = 30;
	#endregion
	#region Private Serialized Fields
	/// <summary>
	/// Selects which Unity hook, Update or FixedUpdate, drives this animation; any other value
	/// leaves both hooks idle.
	/// </summary>
	[SerializeField]
	private F2UAnimationManager.UpdateMethod _customUpdateMethod;
	#endregion
	
	#region Private Non-Serialized Fields
	/// <summary>
	/// Seconds per custom-rate frame, 1/CustomFPS; it is only assigned through the CustomFPS
	/// setter.
	/// </summary>
	private float _updateFPSDeltaTime;
	/// <summary>
	/// Time built up but not yet spent on frame steps; the remainder carries over between calls.
	/// </summary>
	private float _deltaTimeSinceLastUpdate;
	
	/// <summary>
	/// The fade's start time and duration, read only when progress is measured in seconds.
	/// </summary>
	private float _timeCrossFadeStarted;
	private float _crossFadeTime;
		
	/// <summary>
	/// Counts UpdateAnimation calls during the current fade; in frame mode, progress is this count
	/// divided by _targetFramesToCrossFade.
	/// </summary>
	private int _currentFramesCrossFading;
	private int _targetFramesToCrossFade;
	/// <summary>
	/// The frame being faded toward, and played from once the fade ends.
	/// </summary>
	private int _crossFadeFrame;
	
	/// <summary>
	/// While set, UpdateAnimation blends toward the target instead of stepping frames.
	/// </summary>
	private bool _isCrossFading;
	#endregion	
	#region Public Non-Serialized Fields
	public Action<F2UAdvancedAnimation> OnStopPlayingCallback;
	public Action<F2UAdvancedAnimation> OnLabelChangedCallback;
	#endregion
	#region Private Action Members
	private Action<F2UAdvancedAnimation> _onCrossFadeEndedCallback;
	#endregion
	
	#region Public Serialized Fields
	[SerializeField]
	private bool _useCustomFrameRate = true;
	[SerializeField]
	private int _customFPS = DEFAULT_FRAME_RATE;
	#endregion
	
	
	#region Private Non-Serialized Fields
	/// <summary>
	/// Chooses frame-count progress or elapsed-time progress; every CrossFade method sets it.
	/// </summary>
	private bool _crossFadeByFrames = true;
	/// <summary>
	/// The last label reported to OnLabelChangedCallback; because it starts empty, the first
	/// non-empty label seen is reported.
	/// </summary>
	private string _currentLabel = string.Empty;
	#endregion
	
	
	#region Public Properties
	public int CustomFPS 
	{ 
		get{return _customFPS;}
		// Keeps _updateFPSDeltaTime in step: 30 gives about 0.0333 seconds per frame, while 0
		// gives infinity, so the stepper never advances.
		set
		{
			_customFPS = value;
			_updateFPSDeltaTime = 1.0f/_customFPS;
		}
	}
	
	public bool UseCustomFrameRate
	{
		get{return _useCustomFrameRate;}
		set{_useCustomFrameRate = value;}
	}

	public F2UAnimationManager.UpdateMethod CustomUpdateMethod
	{
		get
		{
			return _customUpdateMethod;
		}
		set
		{
			_customUpdateMethod = value;
		}
	}
	#endregion
	#region Initialization
	/// <summary>
	/// Runs the setter on the serialized value so _updateFPSDeltaTime gets derived; left at 0, the
	/// accumulator loop in UpdateAnimationFrames would never exit.
	/// </summary>
	protected override void Initialize ()
	{
		base.Initialize ();
		
		CustomFPS = _customFPS;
	}
	#endregion
	
	#region Overriden Behaviours
	/// <summary>
	/// Stores the callback first, then hands off to the base overload with the same frame and force
	/// flag.
	/// </summary>
	public void GotoAndPlay(int frame, Action<F2UAdvancedAnimation> onStopPlaying = null, bool force = false)
	{
		OnStopPlayingCallback = onStopPlaying;
		GotoAndPlay(frame, force);
	}
	
	public void GotoAndPlay(string label, Action<F2UAdvancedAnimation> onStopPlaying = null, bool force = false)
	{
		OnStopPlayingCallback = onStopPlaying;
		GotoAndPlay(label, force);
	}
	#endregion
	
	#region MonoBehaviour Overriden Methods
	
	/// <summary>
	/// Both hooks act only when the custom frame rate is on; with it off, neither one calls
	/// UpdateAnimation.
	/// </summary>
	void Update()
	{
		if (_customUpdateMethod == F2UAnimationManager.UpdateMethod.Update)
		{
			if (_useCustomFrameRate)
			{
				UpdateAnimation();
			}
		}
	}
	
	void FixedUpdate()
	{
		if (_customUpdateMethod== F2UAnimationManager.UpdateMethod.FixedUpdate)
		{
			if (_useCustomFrameRate)
			{
				UpdateAnimation ();
			}
		}
	}
	#endregion
	#region Others
	/// <summary>
	/// A running cross-fade takes priority over frame stepping. In time mode, progress is elapsed
	/// time over duration: a fade started at 10 s lasting 0.5 s is at 0.5 when the time is 10.25 s.
	/// In frame mode that value is overwritten by calls counted over the target: with 4 frames,
	/// successive calls give 0, 0.25, 0.5, 0.75 and 1, so the fade ends on the fifth call. Progress
	/// advances once per call, not once per custom-rate tick.
	/// </summary>
	public override void UpdateAnimation()
	{		
		if (_isCrossFading) 
		{
			float currentCrossFadeTime = (Time.time - _timeCrossFadeStarted) / _crossFadeTime;
			if (_crossFadeByFrames)
			{
				currentCrossFadeTime = (float)_currentFramesCrossFading / (float)_targetFramesToCrossFade;
			}
			CrossFade(_crossFadeFrame, currentCrossFadeTime);
			_currentFramesCrossFading++;
		}
		else if (_useCustomFrameRate)
		{
				UpdateAnimationFrames();
		} 
		else 
		{
				UpdateFrames();
		}
	}
	
	/// <summary>
	/// Runs one frame step for each whole frame interval built up: at 30 FPS, a 0.08 s delta runs
	/// two steps and carries about 0.0133 s into the next call.
	/// </summary>
	private void UpdateAnimationFrames()
	{
		_deltaTimeSinceLastUpdate += Time.deltaTime;
		while(_deltaTimeSinceLastUpdate >= _updateFPSDeltaTime)
		{
			UpdateFrames();
			_deltaTimeSinceLastUpdate -= _updateFPSDeltaTime;
		}
	}
	
	/// <summary>
	/// Advances only while playing and either unpaused or not pausable. Labels are tracked only
	/// while a label callback is set, so _currentLabel is not kept current otherwise.
	/// </summary>
	private void UpdateFrames()
	{
		if (_isPlaying) 
		{
			if (!_isPaused || !_isPausable)
			{
				GotoNextFrame();
				if (OnLabelChangedCallback != null)
				{
					string label = GetCurrentLabel();
					if (_currentLabel != label)
					{
						OnLabelChangedCallback (this);
						_currentLabel = label;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stop runs first, so any earlier stop callback fires and is cleared before the new one is
	/// stored.
	/// </summary>
	public void CrossFadeInSeconds(int frame, float durationSeconds, Action<F2UAdvancedAnimation> onCrossFadeEnded = null, Action<F2UAdvancedAnimation> onStopPlaying = null)
	{
		Stop ();
		OnStopPlayingCallback = onStopPlaying;
		_onCrossFadeEndedCallback = onCrossFadeEnded;
		_timeCrossFadeStarted = Time.time;
		_crossFadeFrame = frame;
		_crossFadeTime = durationSeconds;
		_crossFadeByFrames = false;
		_isCrossFading = true;
	}
	
	/// <summary>
	/// Works like the frame overload, with the target frame looked up in Labels by name.
	/// </summary>
	public void CrossFadeInSeconds(string label, float durationSeconds, Action<F2UAdvancedAnimation> onCrossFadeEnded = null, Action<F2UAdvancedAnimation> onStopPlaying = null)
	{
		Stop ();
		OnStopPlayingCallback = onStopPlaying;
		_onCrossFadeEndedCallback = onCrossFadeEnded;
		_timeCrossFadeStarted = Time.time;
		_crossFadeFrame = Labels[label];
		_crossFadeTime = durationSeconds;
		_crossFadeByFrames = false;
		_isCrossFading = true;
	}
	
	/// <summary>
	/// Resets the call counter so that progress starts at 0.
	/// </summary>
	public void CrossFadeInFrames(int frame, int durationFrames, Action<F2UAdvancedAnimation> onCrossFadeEnded = null, Action<F2UAdvancedAnimation> onStopPlaying = null)
	{
		Stop();
		OnStopPlayingCallback = onStopPlaying;
		_onCrossFadeEndedCallback = onCrossFadeEnded;
		_currentFramesCrossFading = 0;
		_crossFadeFrame = frame;
		_targetFramesToCrossFade = durationFrames;
		_crossFadeByFrames = true;
		_isCrossFading = true;
	}
	
	public void CrossFadeInFrames(string label, int durationFrames, Action<F2UAdvancedAnimation> onCrossFadeEnded = null, Action<F2UAdvancedAnimation> onStopPlaying = null)
	{
		Stop();
		OnStopPlayingCallback = onStopPlaying;
		_onCrossFadeEndedCallback = onCrossFadeEnded;
		_currentFramesCrossFading = 0;
		_crossFadeFrame = Labels[label];
		_targetFramesToCrossFade = durationFrames;
		_crossFadeByFrames = true;
		_isCrossFading = true;
	}
	
	/// <summary>
	/// The frame argument is not read; every timeline fades from its keyframe at _currentFrame
	/// toward the keyframe at _crossFadeFrame.
	/// </summary>
	private void CrossFade(int frame, float time)
	{
		for (int i = 0; i < _timelines.Count; i++) 
		{
			UpdateCrossFadeTransforms (_timelines[i].AnimatedObject, _timelines [i].FindKeyFrame(_currentFrame).transformData,
			                           _timelines [i].FindKeyFrame(_crossFadeFrame).transformData, time);
		}
	}
	
	/// <summary>
	/// Builds fresh transform data and assigns it whole, so it goes through the object's
	/// Transformations setter. Rotation is blended as quaternions and only the resulting z Euler
	/// angle is kept. Unity's Lerp functions clamp percentage to 0..1, so any overshoot lands
	/// exactly on the target.
	/// </summary>
	private void UpdateCrossFadeTransforms(IF2UAnimatedObject animatedObject, F2UTransformData from, F2UTransformData to, float percentage)
	{
		F2UTransformData transforms = new F2UTransformData ();
		transforms.position = Vector2.Lerp (from.position, to.position, percentage);
		transforms.rotation = Quaternion.Lerp (from.quaternion, to.quaternion, percentage).eulerAngles.z;
		transforms.scale = Vector2.Lerp (from.scale, to.scale, percentage);
		transforms.color = Color.Lerp (from.color, to.color, percentage);
		animatedObject.Transformations = transforms;

		// Completion is checked per timeline. The callback is cleared after firing, so it runs at
		// most once per fade, and playback then restarts at the target frame with force set.
		if (percentage >= 1)
		{
			_isCrossFading = false;
			if (_onCrossFadeEndedCallback != null)
			{
				_onCrossFadeEndedCallback(this);
				_onCrossFadeEndedCallback = null;
			}
			GotoAndPlay(_crossFadeFrame, true);
		}
	}

	/// <summary>
	/// Fires the stop callback after the base stop, then clears it so that it is one-shot.
	/// </summary>
	public override void Stop()
	{
		base.Stop ();

		if (OnStopPlayingCallback != null)
		{
			OnStopPlayingCallback (this);
			OnStopPlayingCallback = null;
		}
	}
	#endregion	
}
