/*
 * Scales the `scalable` transform with the mouse wheel, a two-touch pinch or held controller
 * buttons, and keeps the x and y scale within `_minScale` and `_maxScale` while leaving z alone.
 * Each frame that the component is activatable, `UpdateScale` sends the frame to the wheel path or
 * the touch path. A pinch runs in three steps: a first press on the hit area activates the
 * component, a second touch calls `StartScale`, and `EndScale` runs once either touch is released.
 * The controller path is driven by Enter and Back, which also flip the selection manager's
 * `IsControllerInputEnabled` flag. `_isScaling`, `_initialScale` and `_secondTouchId` carry state
 * between these steps.
 */
using UnityEngine;
using System;

/// <summary>
/// This component scales the scalable transform using two touches, the mouse wheel, or controller buttons.
/// </summary>
[ExecuteInEditMode()]
public class F2UUIScaleGesture : F2UUIComponent, IF2UControllerButtonListener
{
    /// <summary>
    /// Represents if this component supports multitouch.
    /// </summary>
    [SerializeField]
    protected bool _enableMultitouch = false;

    /// <summary>
    /// True between StartScale and EndScale; controller scaling never sets it.
    /// </summary>
    private bool _isScaling;

    /// <summary>
    /// The minimum scale that can be reached using the Scale component.
    /// </summary>
    [SerializeField]
    private float _minScale = 0.3f;

    /// <summary>
    /// The maximum scale that can reached using the Scale component.
    /// </summary>
    [SerializeField]
    private float _maxScale = 3.0f;
    /// <summary>
    /// Scale of `scalable` captured when a scale starts, which is the base for both the wheel and
    /// pinch results.
    /// </summary>
    private Vector3 _initialScale;

    /// <summary>
    /// This event listener called when a scale operation ended.
    /// </summary>
    public Action<F2UUIScaleGesture> OnScaleCompleted;

    /// <summary>
    /// This event listener called when a scale operation started.
    /// </summary>
    public Action<F2UUIScaleGesture> OnScaleStarted;

    /// <summary>
    /// This event listener called when a scale operation was updated.
    /// </summary>
    public Action<F2UUIScaleGesture> OnScaleUpdated;

    /// <summary>
    /// Holds the transform that is to be scaled up when the scale function is to be used.
    /// </summary>
    public Transform scalable;

    /// <summary>
    /// Distance in world units between the two touches when StartScale ran; the pinch ratio divides
    /// by it.
    /// </summary>
    private float _initialTouchesDistance;

    /// <summary>
    /// The scale speed when using the controller.
    /// </summary>
    [SerializeField] private float _controllerScaleSpeed = 0.05f;

    /// <summary>
    /// Touch id the UI manager handed out as the second finger in multitouch mode, or -1 when none
    /// is held.
    /// </summary>
    private int _secondTouchId = -1;

    public bool IsScaling
    {
        get { return _isScaling; }
        set { _isScaling = value; }
    }

    /// <summary>
    /// Represents if this component supports multitouch.
    /// </summary>
    public override bool EnableMultitouch
    {
        get { return _enableMultitouch; }
    }

    protected override void Initialize()
    {
        base.Initialize();

        // Falls back to a direct child named "scalable"; the scaling methods read
        // `scalable.localScale`, so one of the two must exist.
        if (scalable == null)
        {
            scalable = transform.Find("scalable");
            if (scalable == null)
            {
                F2ULogManager.F2ULog("scalable object is not assigned, please assign the scalable transfom", F2ULogManager.Type.Error, this.gameObject);
            }
        }
    }

    public override void OnComponentUpdate()
    {
        base.OnComponentUpdate();

        if (IsActivatable)
        {
            UpdateScale();
        }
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
        UpdateEnterAndBackInput(sender);
        ScaleUsingControllerInput(sender);
    }

    private void UpdateEnterAndBackInput(F2UControllerButton sender)
    {
        if (sender.ButtonState == F2UControllerButton.State.Up)
        {
            switch (sender.ButtonType)
            {
                case F2UControllerInput.ButtonType.Enter:
                    // With input enabled this starts a controller scale, and the toggle below then
                    // disables input, so Hold presses reach ScaleUsingControllerInput; a second
                    // Enter finds input disabled, ends the scale and turns input back on.
                    if (F2UUISelectionManager.Instance.IsControllerInputEnabled)
                    {
                        StartControllerScale();
                    }

                    if (!F2UUISelectionManager.Instance.IsControllerInputEnabled)
                    {
                        EndControllerScale();
                    }

                    F2UUISelectionManager.Instance.IsControllerInputEnabled =
                        !F2UUISelectionManager.Instance.IsControllerInputEnabled;
                    break;
                // Back always ends the controller scale and turns controller input back on,
                // whatever the current mode.
                case F2UControllerInput.ButtonType.Back:
                    F2UUISelectionManager.Instance.IsControllerInputEnabled = true;
                    EndControllerScale();
                    break;
            }
        }
    }

    protected virtual void UpdateScale()
    {
        // The mouse wheel scales on the frames it turns; touch scaling runs on the others and ends
        // a wheel scale once the wheel stops.
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            UpdateScaleUsingMouseWheel();
        }
        else
        {
            UpdateScaleUsingTouches();
        }
    }

    private void UpdateScaleUsingMouseWheel()
    {
        float deltaMovement = Input.GetAxis("Mouse ScrollWheel");
        // A wheel scale only starts while the hit area is pressed, so turning the wheel over the
        // object alone does nothing.
        if (_isScaling == false && deltaMovement != 0 && IsHitAreaPressed(true))
        {
            StartScale();
        }

        if (_isScaling && deltaMovement == 0)
        {
            EndScale();
        }

        if (_isScaling)
        {
            ScaleUsingScreenInput(deltaMovement);
        }

        if (_isScaling && OnScaleUpdated != null)
        {
            OnScaleUpdated(this);
        }
    }

    private void UpdateScaleUsingTouches()
    {
        // Step one of a pinch: the first finger on the hit area only activates, so `_touchId` is
        // claimed before a second finger is looked for.
        if (IsActive == false && _isScaling == false && IsHitAreaPressed(true))
        {
            Activate();
        }

        if (IsActive && _isScaling == false && IsHitAreaPressedBySecondTouch(true) == true)
        {
            StartScale();
        }

        // Ends either an activation whose single touch was lifted before a second arrived, or a
        // running scale once either finger lifts.
        if (((IsActive && _isScaling == false && IsTouchPressed() == false)
              || (_isScaling && (IsSecondTouchPressed() == false || IsTouchPressed() == false)))
            )
        {
            EndScale();
        }

        // Without multitouch the first two screen touches are used by index; with it, the ids
        // claimed through the UI manager are used.
        int firstTouch = 0;
        int secondTouch = 1;

        if (EnableMultitouch)
        {
            firstTouch = _touchId;
            secondTouch = _secondTouchId;
        }

        // The scale is only recomputed while both touches remain over the hit area; otherwise it
        // keeps its last value.
        if (_isScaling && IsTouchOverHitArea(false, firstTouch) && IsTouchOverHitArea(false, secondTouch))
        {
            UpdateScalePercentage();
        }
    }

    private void UpdateScalePercentage()
    {
        Vector3 mousePosition1 = GetTouchWorldPosition();
        Vector3 mousePosition2 = GetTouchWorldPosition2();

        float distance = Vector3.Distance(mousePosition1, mousePosition2);
        // The scale is the start scale times the distance ratio, e.g. start distance 2, current
        // distance 3 gives 1.5, so a (1,1,1) start becomes (1.5,1.5,1) before clamping.
        float percentage = distance/_initialTouchesDistance;
        Vector3 scale = new Vector3(_initialScale.x*percentage, _initialScale.y*percentage, _initialScale.z);
        scale.x = Mathf.Clamp(scale.x, _minScale, _maxScale);
        scale.y = Mathf.Clamp(scale.y, _minScale, _maxScale);

        scalable.localScale = scale;

        if (OnScaleUpdated != null)
        {
            OnScaleUpdated(this);
        }
    }

    protected void AssignSecondTouch()
    {
        if (gameObject.activeInHierarchy == true && EnableMultitouch)
        {
            // Registers the found second touch with the UI manager only while this object is
            // active in the hierarchy.
            F2UUIManager.Instance.AssignTouchId(_secondTouchId, this);
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Releases the second touch id in multitouch mode and resets it to -1, so the next pinch
        // must claim a new one.
        if (EnableMultitouch)
        {
            F2UUIManager.Instance.ReleaseTouchId(_secondTouchId);
            _secondTouchId = -1;
        }
    }

    private bool IsHitAreaPressedBySecondTouch(bool checkForTopComponent)
    {
        if (EnableMultitouch)
        {
            // Asks the manager for a pressed touch that is not yet assigned and stores it as
            // `_secondTouchId` for the later position and pressed checks.
            int touchId = F2UUIManager.Instance.FindAvailablePressedTouchId(this, checkForTopComponent);
            if (touchId != -1)
            {
                _secondTouchId = touchId;
                return true;
            }

            return false;
        }

        // Without multitouch, any press of screen touch index 1 counts as a second touch.
        return F2UUIUtils.IsScreenTouchPressed(1);
    }
    private bool IsSecondTouchPressed()
    {
        if (EnableMultitouch)
        {
            return F2UUIUtils.IsScreenTouchPressed(_secondTouchId);
        }

        return F2UUIUtils.IsScreenTouchPressed(1);
    }

    private Vector3 GetTouchWorldPosition2()
    {
        if (EnableMultitouch)
        {
            return (Vector3) F2UUIUtils.GetWorldTouchPosition(_secondTouchId);
        }

        return (Vector3) F2UUIUtils.GetWorldTouchPosition(1);
    }

    private void ScaleUsingScreenInput(float deltaMovement)
    {
        // The step adds ±0.1 to the wheel delta and applies it to `_initialScale` rather than the
        // current scale, e.g. a start scale of 1 and delta 0.1 give 1.2, and delta -0.1 gives 0.8.
        float wheelStep = deltaMovement > 0 ? .1f : -.1f;
        float scaleValue = deltaMovement + wheelStep;

        Vector3 scale = new Vector3(_initialScale.x + scaleValue, _initialScale.y + scaleValue, _initialScale.z);
        scale.x = Mathf.Clamp(scale.x, _minScale, _maxScale);
        scale.y = Mathf.Clamp(scale.y, _minScale, _maxScale);

        scalable.localScale = scale;
    }

    private void ScaleUsingControllerInput(F2UControllerButton sender)
    {
        // Only acts in controller scale mode, when Enter has turned input off, and only on Hold
        // states, so each held frame steps the scale once.
        if (!F2UUISelectionManager.Instance.IsControllerInputEnabled &&
            sender.ButtonState == F2UControllerButton.State.Hold)
        {
            Vector3 scale = scalable.localScale;
            switch (sender.ButtonType)
            {
                case F2UControllerInput.ButtonType.Left:
                case F2UControllerInput.ButtonType.Down:
                    // Left and Down shrink by `_controllerScaleSpeed`; e.g. 0.32 minus 0.05 gives
                    // 0.27, which the clamp raises to 0.3.
                    scale = new Vector3(scale.x - _controllerScaleSpeed, scale.y - _controllerScaleSpeed, scale.z);
                    break;
                case F2UControllerInput.ButtonType.Right:
                case F2UControllerInput.ButtonType.Up:
                    scale = new Vector3(scale.x + _controllerScaleSpeed, scale.y + _controllerScaleSpeed, scale.z);
                    break;
            }

            scale.x = Mathf.Clamp(scale.x, _minScale, _maxScale);
            scale.y = Mathf.Clamp(scale.y, _minScale, _maxScale);
            if (scalable.localScale != scale)
            {
                scalable.localScale = scale;
            }

            // The update event fires even when the clamp left the scale unchanged.
            if (OnScaleUpdated != null)
            {
                OnScaleUpdated(this);
            }
        }
    }

    private void StartControllerScale()
    {
        _initialScale = scalable.localScale;
        Activate();
        if (OnScaleStarted != null)
        {
            OnScaleStarted(this);
        }
    }

    private void EndControllerScale()
    {
        Deactivate();
        if (OnScaleCompleted != null)
        {
            OnScaleCompleted(this);
        }
    }

    protected virtual void StartScale()
    {
        _isScaling = true;
        if (EnableMultitouch)
        {
            AssignSecondTouch();
        }

        // The first touch is read through the base helper and the second through
        // GetTouchWorldPosition2, so in multitouch mode AssignSecondTouch must run first.
        _initialTouchesDistance = Vector3.Distance(GetTouchWorldPosition(), GetTouchWorldPosition2());
        _initialScale = scalable.localScale;

        if (OnScaleStarted != null)
        {
            OnScaleStarted(this);
        }
    }

    protected virtual void EndScale()
    {
        // A touch let go before a second one landed ends no scale, so nothing is completed.
        bool wasScaling = _isScaling;
        _isScaling = false;
        Deactivate();
        if (wasScaling && OnScaleCompleted != null)
        {
            OnScaleCompleted(this);
        }
    }
}
