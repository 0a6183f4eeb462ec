/*
 * Base for the button states: it holds the button and supplies the default transition conditions.
 * Pressed needs an activatable button plus a held shortcut key, the controller Enter button while
 * selected, or a hit-area press. Idle needs all three released. Disabled follows IsDisabled.
 * Rollover is false by default.
 */
using UnityEngine;

public class F2UUIButtonState : F2UFSMState
{
  protected F2UUIButton _button;

  public F2UUIButtonState( F2UUIButton button )
  {
    _button = button;
  }

  public virtual bool GoToRolloverState()
  {
    return false;
  }

  public virtual bool GoToPressedState()
  {
    return _button.IsActivatable && (IsShortcutPressed() || IsControllerSelectButtonPressed() || _button.IsHitAreaPressed(true));
  }

  protected bool IsControllerSelectButtonPressed()
  {
    return _button.IsSelected && F2UInputManager.Instance.ControllerInput.IsButtonPressed(F2UControllerInput.ButtonType.Enter);
  }

  protected bool IsShortcutPressed()
  {
    return Input.GetKey( _button.ShortCut );
  }

  public virtual bool GoToIdleState()
  {
    return !IsShortcutPressed() && !IsControllerSelectButtonPressed() && !_button.IsHitAreaPressed(false);
  }

  public virtual bool GoToDisabledState()
  {
    return _button.IsDisabled;
  }
}
