/*
 * Steps one child object through its keyframes for a parent animation. AddKeyFrame fills a
 * frame-keyed dictionary for exact hits and an ordered list for span searches. GotoFrame keeps the
 * current keyframe while the frame stays inside its span and otherwise asks FindKeyFrame; setting
 * a keyframe pushes its transform, texture index and visibility onto the object, and while the
 * object is visible each call then tweens and steps the atlas index. AnimatedObject must be set
 * before GotoFrame or the CurrentKeyFrame setter runs, as both dereference it.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class F2UAnimatedObjectTimeline
{
  private IF2UAnimatedObject _animatedObject;
  private F2UKeyFrame _currentKeyFrame;
  /// <summary>
  /// Tween target: the keyframe covering the first frame after the current keyframe's span, or null
  /// when none covers it.
  /// </summary>
  private F2UKeyFrame _nextKeyFrame;
  private int _currentFrame;
  private string _name;

  private Dictionary<int, F2UKeyFrame> _keyframes = new Dictionary<int, F2UKeyFrame>();
  /// <summary>
  /// FindKeyFrame stops at the first keyframe starting past the wanted frame, so keyframes must be
  /// added in ascending frame order.
  /// </summary>
  private List<F2UKeyFrame> _keyframesList = new List<F2UKeyFrame>();

  private F2UTransformData _interpolationData = new F2UTransformData();

  public IF2UAnimatedObject AnimatedObject
  {
    get { return _animatedObject; }
    set { _animatedObject = value; }
  }

  public F2UKeyFrame CurrentKeyFrame
  {
    get { return _currentKeyFrame; }
    set { SetCurrentKeyFrame(value); }
  }

  public Dictionary<int, F2UKeyFrame> Keyframes
  {
    get { return _keyframes; }
  }

  public string Name
  {
    get { return _name; }
    set { _name = value; }
  }

  public void AddKeyFrame(F2UKeyFrame keyframe)
  {
    // Add throws on a second keyframe with the same frame before the list is touched, so both
    // collections hold the same keyframes.
    _keyframes.Add(keyframe.frame, keyframe);
    _keyframesList.Add(keyframe);
  }

  private void SetCurrentKeyFrame(F2UKeyFrame keyFrame)
  {
    _currentKeyFrame = keyFrame;

    // With visibility updates disabled only the field changes; transform, texture, visibility and
    // _nextKeyFrame keep their old values.
    if (!_animatedObject.IsVisibilityUpdateDisabled)
    {
      bool isCurrentKeyFrameNull = (_currentKeyFrame == null);

      if (!isCurrentKeyFrameNull)
      {
        _animatedObject.Transformations = _currentKeyFrame.transformData;

        // Example: a keyframe at 10 with length 5 covers 10 to 14, so the next one is looked up at
        // 15.
        _nextKeyFrame = FindKeyFrame(_currentKeyFrame.frame + _currentKeyFrame.length);

        if (!_animatedObject.IsTextureIndexUpdateDisabled)
        {
          _animatedObject.TextureAtlasIndex = _currentKeyFrame.textureIndex;
        }
      }

      // A null keyframe, such as for a frame outside every span, hides the object.
      _animatedObject.IsVisible = !isCurrentKeyFrameNull;
    }
  }

  public void GotoFrame(int frame, bool force)
  {
    if (!_animatedObject.IsTimelineUpdateDisabled)
    {
      _currentFrame = frame;

      if (_currentKeyFrame == null)
      {
        CurrentKeyFrame = FindKeyFrame(frame);
      }
      else
      {
        // With a keyframe at 10 and length 5, frames 10 to 14 keep it while 9 or 15 trigger a
        // lookup; force looks up even inside the span.
        if (force || (_currentFrame < _currentKeyFrame.frame || _currentFrame > _currentKeyFrame.frame + _currentKeyFrame.length - 1))
        {
          CurrentKeyFrame = FindKeyFrame(frame);
        }

        if (_animatedObject.IsVisible)
        {
          ApplyTween();

          LoopKeyframe();
        }
      }
    }
  }

  private void LoopKeyframe()
  {
    if (!_animatedObject.IsTextureIndexUpdateDisabled)
    {
      if (_currentKeyFrame != null)
      {
        if (_animatedObject.TextureAtlas != null)
        {
          if (_animatedObject.TextureAtlas.Sprites.Count > 1)
          {
            // Example: textureIndex 2, keyframe at 10, current frame 13 gives 5; with 4 sprites
            // Loop yields 1 and PlayOnce clamps to 3.
            int frameIndex = _currentKeyFrame.textureIndex + (_currentFrame - _currentKeyFrame.frame);

            switch (_currentKeyFrame.loopType)
            {
              case F2UKeyFrame.LoopTypes.Loop:
                {
                  _animatedObject.TextureAtlasIndex = frameIndex % _animatedObject.TextureAtlas.Sprites.Count;
                }
                break;

              case F2UKeyFrame.LoopTypes.PlayOnce:
                {
                  _animatedObject.TextureAtlasIndex = Mathf.Min(frameIndex, _animatedObject.TextureAtlas.Sprites.Count - 1);
                }
                break;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Exact start frames come from the dictionary; otherwise the list is scanned for a span
  /// containing the frame. Example: keyframes at 0 (length 4) and 10 give null for frame 6, since 0
  /// plus 4 is not past 6 and 10 ends the scan.
  /// </summary>
  public F2UKeyFrame FindKeyFrame(int frame)
  {
    if (_keyframes.ContainsKey(frame))
    {
      return _keyframes[frame];
    }
    else
    {
      for (int i = 0; i < _keyframesList.Count; i++)
      {
        F2UKeyFrame tempKeyframe = _keyframesList[i];

        if (tempKeyframe.frame > frame)
        {
          break;
        }

        if (tempKeyframe.frame + tempKeyframe.length > frame)
        {
          return tempKeyframe;
        }
      }
    }

    return null;
  }

  private void GotoNextFrame()
  {
    _currentFrame++;

    GotoFrame(_currentFrame, false);
  }

  private void ApplyTween()
  {
    if (_currentKeyFrame != null && _currentKeyFrame.tween && _nextKeyFrame != null)
    {
      if (_currentFrame != _currentKeyFrame.frame)
      {
        int framesDifference = _currentFrame - _currentKeyFrame.frame;
        // Example: keyframe at 10, length 5, frame 12 gives t = 0.4; the span's last frame gives
        // 0.8, so t never reaches 1.
        float t = ((float)framesDifference) / _currentKeyFrame.length;

        // A – is KeyFrameData from the current frame
        // B – is KeyFrameData from the next frame
        // t – is value from 0 to 1, using to finalize transform at any required point between frames
        // RESULT – is a variable that we can pass to the destination object 
        _currentKeyFrame.transformData.Interpolate(_nextKeyFrame.transformData, t, _interpolationData);

        _animatedObject.Transformations = _interpolationData;
      }
    }
  }

  public void Dispose()
  {
    // Releases the object and drops the reference, so a second call does nothing.
    if (_animatedObject != null)
    {
      _animatedObject.Release();
      _animatedObject = null;
    }
  }
}
