using System;
using UnityEngine;

public sealed class F2UUICheckBox : F2UUITapGesture
{
	private bool _isChecked;

	// labels
  private const string CHECKED_LABEL_NAME = "checked";
	private const string UNCHECKED_LABEL_NAME = "unchecked";
	private const string DISABLED_LABEL_NAME = "disabled";

	/// <summary>
	/// Remembers the last controller state so one press toggles only once.
	/// </summary>
	private bool _wasControllerSelectPressed;

  /// <summary>
  /// Observer called when the state of the check box has changed.
  /// </summary>
  public Action<F2UUICheckBox> OnCheckBoxStateChanged;

  /// <summary>
  /// IsChecked only changes the box when the value differs, so setting the same value neither plays
  /// an animation nor notifies.
  /// </summary>
  [SerializeField]
  public bool IsChecked
  {
    get
    {
      return _isChecked;
    }

    set
    {
      if ( _isChecked != value )
			{
				SetCheckboxState(value);
			}
    }
  }

  public override bool EnableMultitouch
  {
    get { return false; }
  }

	protected override void Initialize()
	{
		base.Initialize();
	}

	public override void OnControllerButtonStateChanged(F2UControllerButton sender)
	{
		if(IsSelected && _animation != null)
		{
			// Anything but Enter going down or held counts as a release, so the next Enter toggles
			// again.
			bool pressed = sender.ButtonType == F2UControllerInput.ButtonType.Enter && (sender.ButtonState == F2UControllerButton.State.Down || sender.ButtonState == F2UControllerButton.State.Hold);

			// check if the button has just been pressed
			if(pressed && !_wasControllerSelectPressed)
			{
				// invert check box state
				IsChecked = !_isChecked;
			}

			_wasControllerSelectPressed = pressed;
		}
	}

  protected override void NotifyEvent()
  {
    base.NotifyEvent();

    // A tap toggles the box after the base notification has run.
    IsChecked = !_isChecked;
  }

  private void SetCheckboxState( bool isChecked )
  {
		// The animation plays even when the value is unchanged, so this also redraws the current
		// state.
		_animation.GotoAndPlay(isChecked ? CHECKED_LABEL_NAME : UNCHECKED_LABEL_NAME, false);

		if (_isChecked != isChecked)
		{
			_isChecked = isChecked;
			// notify Event
			if ( OnCheckBoxStateChanged != null )
			{
				OnCheckBoxStateChanged(this );
			}
		}
  }

	/// <summary>
	/// Raises the state deselected event.
	/// </summary>
	public override void OnDeselected()
	{
		if (_onSelectedLabel != null)
		{
			// Replays the current label so the box drops any selected look.
			SetCheckboxState(_isChecked);
		}
		// if we don't have onSelected label we just restore the scale.
		else
		{
			transform.localScale = _deselectedScale;
		}
	}

	/// <summary>
	/// Check the specified check and notify.
	/// </summary>
	/// <param name="check">Check.</param>
	/// <param name="notify"> If set to <c>true</c> notify.</param>
	public void Check(bool check, bool notify = true)
	{
		if(notify)
		{
			IsChecked = check;
		}
		else
		{
			// Without notification only the stored value changes; the animation is not updated to
			// match.
			_isChecked = check;
		}
	}
}
