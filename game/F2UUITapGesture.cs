using System;
using UnityEngine;

[ExecuteInEditMode]
/**
This kind of behaviour will dispatch a tap event after tap gesture is finished
**/
public class F2UUITapGesture : F2UUIComponent, IF2UControllerButtonListener
{
    [SerializeField]
    private bool _throwEventOnPress;
    [SerializeField]
    protected bool _enableMultitouch;

    public Action<F2UUITapGesture> OnTap;
    protected bool _isControllerButtonPressed;
    protected bool _isControllerButtonReleased;

    public bool ThrowEventOnPress { get { return _throwEventOnPress; } set { _throwEventOnPress = value; } }
    public override bool EnableMultitouch { get { return _enableMultitouch; } }
    

    protected override void Initialize()
    {
        base.Initialize();
    }

    public override void OnSelected()
    {
        base.OnSelected();
        F2UInputManager.Instance.ControllerInputListeners.Add(this);
    }

    public override void OnDeselected()
    {
        base.OnDeselected();
        F2UInputManager.Instance.ControllerInputListeners.Remove(this);
    }

    public virtual void OnControllerButtonStateChanged(F2UControllerButton sender)
    {
        // Both flags are rewritten on every button event, so any other button clears a pending
        // Enter press or release.
        _isControllerButtonPressed = (sender.ButtonType == F2UControllerInput.ButtonType.Enter && sender.ButtonState == F2UControllerButton.State.Hold);
        _isControllerButtonReleased = (sender.ButtonType == F2UControllerInput.ButtonType.Enter && sender.ButtonState == F2UControllerButton.State.Up);

        // Selection movement is blocked while Enter is held, so the cursor cannot leave this tap
        // mid-press.
        F2UUISelectionManager.Instance.IsControllerInputEnabled = !_isControllerButtonPressed;
    }
    
    public override void OnComponentUpdate()
    {
        base.OnComponentUpdate();

        if (this.IsActivatable && _hitArea != null)
        {
            bool isPressStarted = false;

            // activate if input is pressed over hit area
            if (!IsActive)
            {
                // Activation on press rather than on release means a touch that starts outside the
                // hit area never taps.
                if (IsHitAreaPressed(true) || _isControllerButtonPressed)
                {
                    Activate();
                    isPressStarted = IsActive;
                }
            }

            // events are only dispatched if button was pressed over hit area
            if (IsActive)
            {   
                // check if input is pressed over hitzone and dispatch event
                if (_isControllerButtonReleased || IsTouchReleasedOverHitArea())
                {
                    // A tap thrown on press was told when the press started.
                    if (!_throwEventOnPress)
                    {
                        NotifyEvent();
                    }
                    Deactivate();
                }

                // deactivate component if input is not pressed, at this point component is not pressed, but it could be held
                if (!IsTouchPressed() && !_isControllerButtonPressed) {
                    Deactivate();
                }
            }

            // dispatch event when input is pressed, once as the press starts
            if (_throwEventOnPress && isPressStarted && IsActive)
            {   
                NotifyEvent();
            }

        }

    }

    protected virtual void NotifyEvent()
    {
        if (OnTap != null)
        {
            OnTap(this);
        }
    }
}
