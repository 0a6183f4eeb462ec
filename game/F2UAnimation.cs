/*
 * Plays a frame-based animation loaded from a binary asset. Initialize has the binary reader fill
 * labels, frame actions, sounds and one timeline per child layer, and registers with the animation
 * manager when one exists. Each UpdateAnimation call, while playing and not held by a pause, runs
 * the current frame's action if it has one; otherwise it plays that frame's sound, advances with
 * wrap-around at TotalFrames and pushes the frame to every timeline. The string overloads map
 * labels to frames, and Uninitialize unregisters and disposes every timeline.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class F2UAnimation : F2UAnimatedObject
{
  /// <summary>
  /// Z step added per child layer in SetChildrenZs.
  /// </summary>
  private const float CHILDREN_Z_OFFSET = 0.005f;

  [SerializeField]
  protected TextAsset _animationBinary;

  [SerializeField]
  private bool _preloadSounds;

  [SerializeField]
  protected string _soundGroupName = "SFXsGroup";

  [SerializeField]
  private F2USoundChannel.Priorities _soundPriority = F2USoundChannel.Priorities.Normal;

  [SerializeField]
  protected AnimationSpriteType _spriteType = AnimationSpriteType.F2USpriteRenderer;

  private Dictionary<string, int> _labels = new Dictionary<string, int>();
  /// <summary>
  /// Holds label names in the order AddLabel received them; GetCurrentLabel walks this order, which
  /// the dictionary does not keep.
  /// </summary>
  private List<string> _labelsNames = new List<string>();
  /// <summary>
  /// Keyed by frame, so a frame holds at most one action.
  /// </summary>
  private Dictionary<int, F2UKeyFrameAction> _actions = new Dictionary<int, F2UKeyFrameAction>();
  private Dictionary<int, string> _sounds = new Dictionary<int, string>();
  protected List<F2UAnimatedObjectTimeline> _timelines = new List<F2UAnimatedObjectTimeline>();

  protected int _currentFrame;
  private int _totalFrames;
  protected bool _isPlaying;
  protected bool _isPaused;
  /// <summary>
  /// When false, IsPaused is ignored and updates keep advancing.
  /// </summary>
  protected bool _isPausable = true;
  // Set when a frame's stop action ran, so Play() goes on past that frame instead of stopping again.
  private bool _isStopActionDone;

  private float _lastChildZ;

  /// <summary>
  /// Chooses whether OnEnable restarts at frame 0 or resumes at the current frame.
  /// </summary>
  private bool _resetWhenBecameVisible = true;

  private Color _color = DEFAULT_SPRITE_COLOR;

  public bool PreloadSounds
  {
    get { return _preloadSounds; }
  }

  public TextAsset AnimationBinary
  {
    get { return _animationBinary; }
    set
    {
      if (_animationBinary != value)
      {
        _animationBinary = value;

        // Before initialization the binary is only stored and Initialize reads it; assigning null
        // keeps the previously read data.
        if (_isInitialized && _animationBinary != null)
        {
          // The reader clears the labels; their ordered names go with them.
          _labelsNames.Clear();
          F2UAnimationBinaryReader.ReadAnimation(this, _animationBinary);
        }
      }
    }
  }

  public bool ResetWhenBecameVisible
  {
    get { return _resetWhenBecameVisible; }
    set { _resetWhenBecameVisible = value; }
  }

  public bool IsPausable
  {
    get { return _isPausable; }
    set { _isPausable = value; }
  }

  public bool IsPlaying
  {
    get { return _isPlaying; }
  }

  public int TotalFrames
  {
    get { return _totalFrames; }
    set { _totalFrames = value; }
  }

  public List<F2UAnimatedObjectTimeline> Timelines
  {
    get { return _timelines; }
    set { _timelines = value; }
  }

  public Dictionary<string, int> Labels
  {
    get { return _labels; }
  }

  public Dictionary<int, string> Sounds
  {
    get { return _sounds; }
    set { _sounds = value; }
  }

  public Dictionary<int, F2UKeyFrameAction> Actions
  {
    get { return _actions; }
    set { _actions = value; }
  }

  public int CurrentFrame
  {
    get { return _currentFrame; }
  }

  public override Color Color
  {
    get { return _color; }
    set
    {
      // An unchanged color skips the hierarchy walk.
      if (_color != value)
      {
        _color = value;

        if (_isUpdateHierarchyColorEnabled)
        {
          F2UUIUtils.UpdateHierarchyAttributeChangedRecursively(transform, F2UUIUtils.HierarchyAttribute.Color);

          UpdateBatchedSpritesHierarchyColor();
        }
      }
    }
  }

  public F2USoundChannel.Priorities SoundPriority
  {
    get { return _soundPriority; }
    set { _soundPriority = value; }
  }

  public AnimationSpriteType SpriteType
  {
    get { return _spriteType; }
    set { _spriteType = value; }
  }

  public bool IsPaused
  {
    get { return _isPaused; }
    set { _isPaused = value; }
  }

  protected override void Initialize()
  {
    base.Initialize();

    if (_animationBinary != null)
    {
      _labelsNames.Clear();
      F2UAnimationBinaryReader.ReadAnimation(this, _animationBinary);

      if (_spriteType == AnimationSpriteType.F2UBatchedSprite)
      {
        // Runs after the read, so the timelines it walks exist.
        SetChildrenZs();
      }
    }
    else
    {
      // Without a binary the timelines stay empty, so GotoFrame has nothing to drive, yet the
      // animation still registers below.
      F2ULogManager.F2ULog("Animation at path = '" + F2UUIUtils.GetHierarchyPath(transform) + "' doesn't have an assigned Animation Binary. Assign the binary file to remove this warning.", F2ULogManager.Type.Warning, gameObject);
    }

    if (F2UAnimationManager.Instance != null)
    {
      F2UAnimationManager.Instance.AddAnimation(this);
    }
  }

  /// <summary>
  /// Gives every child whose Z still equals the reader's placeholder the running offset; a nested
  /// animation adds its own accumulated depth. Example: sprite, child animation with depth 0.01,
  /// sprite get Z 0, 0.005 and 0.02, ending at 0.025.
  /// </summary>
  protected void SetChildrenZs()
  {
    _lastChildZ = 0;

    for (int i = 0; i < _timelines.Count; i++)
    {
      F2UAnimatedObjectTimeline timeline = _timelines[i];

      if (timeline.AnimatedObject.Z == F2UAnimationBinaryReader.DEFAULT_OBJECTS_Z)
      {
        timeline.AnimatedObject.Z = _lastChildZ;
      }

      F2UAnimation childAnimation = timeline.AnimatedObject as F2UAnimation;

      if (childAnimation != null)
      {
        // Zero is taken as not yet computed, so the child computes its depth first.
        if (childAnimation._lastChildZ == 0)
        {
          childAnimation.SetChildrenZs();
        }

        _lastChildZ += childAnimation._lastChildZ;
      }

      _lastChildZ += CHILDREN_Z_OFFSET;
    }
  }

  public virtual void UpdateAnimation()
  {
    if (_isPlaying)
    {
      if (!_isPaused || !_isPausable)
      {
        GotoNextFrame();
      }
    }
  }

  /// <summary>
  /// A frame with an action uses up the tick: no sound, no advance. Example: a Stop at frame 5
  /// stops there; after Play the stop flag skips it, frame 5's sound plays, the frame moves to 6,
  /// and GotoFrame clears the flag.
  /// </summary>
  public void GotoNextFrame()
  {
    bool isKeyFrameAction = CheckForActions();
    if (!isKeyFrameAction)
    {
      CheckForSounds();

      _currentFrame++;

      // Example: with TotalFrames 20, frame 19 becomes 20 and wraps to 0.
      if (_currentFrame > _totalFrames - 1)
      {
        _currentFrame = 0;
      }

      // No force, so timelines keep keyframes whose span still covers the frame.
      GotoFrame(_currentFrame, false);
    }
  }

  private void CheckForSounds()
  {
    if (_sounds.ContainsKey(_currentFrame))
    {
      // Plays on the tick that leaves the current frame, before the counter moves on.
      string soundName = "f2u/" + _sounds[_currentFrame];
      
      if (F2USoundManager.Instance)
      {
        F2USoundManager.Instance.PlaySound(soundName, _soundGroupName, _soundPriority, null);
      }
      else
      {
        F2ULogManager.F2ULog("Unable to play sound = '" + soundName + "' because there isn't sound manager instance.", F2ULogManager.Type.Warning, gameObject);
      }
    }
  }

  private bool CheckForActions()
  {
    if (_actions.ContainsKey(_currentFrame) && !_isStopActionDone)
    {
      F2UKeyFrameAction keyFrameAction = _actions[_currentFrame];

      switch (keyFrameAction.type)
      {
        case F2UKeyFrameAction.ActionTypes.Stop:
          {
            _isStopActionDone = true;
            Stop();
          }
          break;

        case F2UKeyFrameAction.ActionTypes.GotoAndPlay:
          {
            GotoAndPlay(keyFrameAction.goToFrame);
          }
          break;

        case F2UKeyFrameAction.ActionTypes.GotoAndStop:
          {
            GotoAndStop(keyFrameAction.goToFrame);
          }
          break;
      }

      // True for any entry on this frame, even one whose type matches no case.
      return true;
    }

    return false;
  }

  public void GotoFrame(int frame, bool force = false)
  {
    _currentFrame = frame;
    // Clearing the flag lets a Stop action at the target frame fire on the next tick.
    _isStopActionDone = false;

    for (int i = 0; i < _timelines.Count; i++)
    {
      _timelines[i].GotoFrame(frame, force);
    }
  }

  public void Play()
  {
    _isPlaying = true;
  }

  public virtual void Stop()
  {
    _isPlaying = false;
  }

  public void GotoAndPlay(int frame, bool force = false)
  {
    GotoFrame(frame, force);
    Play();
  }

  public void GotoAndPlay(string label, bool force = false)
  {
    int frame = GetFrameByLabel(label);

    GotoAndPlay(frame, force);
  }

  public void GotoAndStop(int frame, bool force = false)
  {
    GotoFrame(frame, force);
    Stop();
  }

  public void GotoAndStop(string label, bool force = false)
  {
    int frame = GetFrameByLabel(label);

    GotoAndStop(frame, force);
  }

  private int GetFrameByLabel(string label)
  {
    if (_labels.ContainsKey(label))
    {
      return _labels[label];
    }

    F2ULogManager.F2ULog("Label = '" + label + "' wasn't found in the animation = " + F2UUIUtils.GetHierarchyPath(transform) + ", referenced Labels must be in the respective animation layer for labels, please check that it exists.", F2ULogManager.Type.Error, gameObject);

    // No keyframe covers -1, so timelines then find nothing and hide their objects.
    return -1;
  }

  public IF2UAnimatedObject GetChildByName(string name, bool notifyErrorIfNotFound = false)
  {
    // Timeline names are checked before the transform hierarchy is searched.
    for (int i = 0; i < _timelines.Count; i++)
    {
      F2UAnimatedObjectTimeline timeline = _timelines[i];

      if (timeline.Name == name)
      {
        return timeline.AnimatedObject;
      }
    }

    return F2UUIUtils.Find<F2UAnimatedObject>(name, transform, notifyErrorIfNotFound);
  }

  public T GetChildByName<T>(string name, bool notifyErrorIfNotFound = false) where T : class
  {
    IF2UAnimatedObject child = GetChildByName(name, notifyErrorIfNotFound);
    // Null when the child is missing or is not a T.
    return child as T;
  }

  public string GetCurrentLabel()
  {
    string currentLabel = null;

    // Keeps the last listed label whose frame is at or before the current frame. Example: "a" at
    // 0, "b" at 10, "c" at 30, frame 15 gives "b"; before every label it stays null.
    for (int i = 0; i < _labelsNames.Count; i++)
    {
      string tempLabel = _labelsNames[i];
      int tempFrame = _labels[tempLabel];

      if (_currentFrame >= tempFrame)
      {
        currentLabel = tempLabel;
      }
    }

    return currentLabel;
  }

  private void OnEnable()
  {
    int frame = _resetWhenBecameVisible ? 0 : _currentFrame;
    // force makes every timeline reapply its keyframe even when the frame lies inside the current
    // span.
    GotoFrame(frame, true);
  }

  protected override void Uninitialize()
  {
    base.Uninitialize();

    if (F2UAnimationManager.Instance)
    {
      F2UAnimationManager.Instance.RemoveAnimation(this);
    }

    for (int i = 0; i < _timelines.Count; i++)
    {
      _timelines[i].Dispose();
    }

    // Emptied after disposal so later updates drive no released objects.
    _timelines.Clear();
  }

  protected override void OnHierarchyColorChanged()
  {
    UpdateBatchedSpritesHierarchyColor();
  }

  /// <summary>
  /// Only batched sprites take the parent-and-own blended color here; other timeline objects are
  /// skipped.
  /// </summary>
  private void UpdateBatchedSpritesHierarchyColor()
  {
    if (_spriteType == AnimationSpriteType.F2UBatchedSprite)
    {
      if (_isUpdateHierarchyColorEnabled)
      {
        Color mixedColor = F2UUIUtils.BlendF2UColors(GetParentHierarchyColor(), _color);

        for (int i = 0; i < _timelines.Count; i++)
        {
          F2UAnimatedObjectTimeline timeline = _timelines[i];

          F2UBatchedSprite batchedSprite = timeline.AnimatedObject as F2UBatchedSprite;
          if (batchedSprite != null)
          {
            batchedSprite.ParentHierarchyColor = mixedColor;
          }
        }
      }
    }
  }

  public void AddLabel(string name, int frame)
  {
    // A duplicate name makes Add throw before the list is appended, keeping both collections in
    // step.
    _labels.Add(name, frame);
    _labelsNames.Add(name);
  }

  public enum AnimationSpriteType
  {
    F2USpriteRenderer,
    F2USprite,
    F2UBatchedSprite
  }
}
