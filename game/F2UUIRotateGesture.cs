using UnityEngine;
using System;

/// <summary>
/// This component rotates using a pivot point that was set. When RotatePivot is true, the rotate is attached on the pivot object and will rotate the pivot as well as this transform.
/// </summary>
[ExecuteInEditMode()]
public class F2UUIRotateGesture : F2UUIComponent, IF2UControllerButtonListener
{
    /// <summary>
    /// Represents if this component supports multitouch.
    /// </summary>
    [SerializeField]
    protected bool _enableMultitouch = false;

    private bool _isRotating;
    public Action<F2UUIRotateGesture> OnRotateCompleted;
    public Action<F2UUIRotateGesture> OnRotateStarted;
    public Action<F2UUIRotateGesture> OnRotateUpdated;

    [SerializeField]
    private bool _rotatePivot = true;
    private float _initialAngle;
    private float _initialPivotRotation;

    /// <summary>
    /// Rotation step applied per controller input.
    /// </summary>
    [SerializeField]
    private float _controllerRotatingSpeed = 2.0f;
    private Vector3 _initialRotatePosition = Vector3.zero;
    private Vector3 _initialPivotPosition = Vector3.zero;

    public bool IsRotating
    {
        get { return _isRotating; }
        set { _isRotating = value; }
    }

    /// <summary>
    /// The position where the object initially was located.
    /// </summary>
    public Vector3 InitialRotatePosition
    {
        get { return _initialRotatePosition; }
        set { _initialRotatePosition = value; }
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
        // The hit area is held in place so that, while this transform rotates, the pivot angle is
        // still measured from a fixed spot.
        _hitArea.IsRotationUpdateDisabled = true;
        _hitArea.IsPositionUpdateDisabled = true;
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
        RotateUsingControllerInput(sender);
    }

    private void UpdateEnterAndBackInput(F2UControllerButton sender)
    {
        if (sender.ButtonState == F2UControllerButton.State.Up)
        {
            switch (sender.ButtonType)
            {
                case F2UControllerInput.ButtonType.Enter:
                    // Both checks read the flag before the toggle, so Enter alternates between
                    // starting and ending controller rotation.
                    if (F2UUISelectionManager.Instance.IsControllerInputEnabled)
                    {
                        StartControllerRotate();
                    }

                    if (!F2UUISelectionManager.Instance.IsControllerInputEnabled)
                    {
                        EndControllerRotate();
                    }

                    F2UUISelectionManager.Instance.IsControllerInputEnabled =
                        !F2UUISelectionManager.Instance.IsControllerInputEnabled;
                    break;
                case F2UControllerInput.ButtonType.Back:
                    F2UUISelectionManager.Instance.IsControllerInputEnabled = true;
                    EndControllerRotate();
                    break;
            }
        }
    }

    /// <summary>
    /// Called each frame when this component is updated by F2UUIManager
    /// When the pivot object is hovered, the object can be rotated using screen touch input. otherwise, when IsSelectable, a controller input can rotate the object.
    /// </summary>
    public override void OnComponentUpdate()
    {
        base.OnComponentUpdate();

        if (IsActivatable)
        {
            UpdateRotate();
        }
    }

    /// <summary>
    /// The rotation using screen input goes through the following logic:
    /// 1- Check if this component is_rotating is not true, and the hit area is pressed, so StartRotate
    /// 2- Then check is there's no screen touch pressed and this component is_rotating is true, so EndRotate
    /// 3- Afterwards check if this object is still rotating, call RotateUsingScreenInput
    /// 
    /// </summary>
    protected virtual void UpdateRotate()
    {
        // Start and end are checked in the same frame, so a press released at once starts and then
        // ends the rotation in a single update.
        if (_isRotating == false && IsHitAreaPressed(true))
        {
            StartRotate();
        }

        if (_isRotating && IsTouchPressed() == false)
        {
            EndRotate();
        }

        if (_isRotating)
        {
            RotateUsingScreenInput();
        }
    }

    /// <summary>
    /// The rotation depends on finding the angle using _initialAngle - currentAngle, this is then used to update the rotate with the rotateAngle around z axis for 2d graphics only.
    /// </summary>
    private void RotateUsingScreenInput()
    {
        float currentAngle = GetPivotAngle();
        // _initialAngle already has the starting z rotation subtracted, so the object keeps its
        // start rotation and turns by the change in touch angle.
        float rotateAngle = _initialAngle - currentAngle;
        Vector3 angle = transform.localRotation.eulerAngles;
        // The sign is flipped to match the direction GetAngleFromPivot measures in.
        angle.z = -rotateAngle;
        transform.localRotation = Quaternion.Euler(angle);

        if (OnRotateUpdated != null)
        {
            OnRotateUpdated(this);
        }
    }

    /// <summary>
    /// Left rotates in the positive direction, Right in the negative direction.
    /// </summary>
    /// <param name="sender"></param>
    private void RotateUsingControllerInput(F2UControllerButton sender)
    {
        // This runs only while controller navigation is off, which Enter sets after starting a
        // controller rotation. Each Hold event adds one step of degrees.
        if (!F2UUISelectionManager.Instance.IsControllerInputEnabled && sender.ButtonState == F2UControllerButton.State.Hold)
        {
            Vector3 angle = transform.localRotation.eulerAngles;
            switch (sender.ButtonType)
            {
                case F2UControllerInput.ButtonType.Left:
                    angle.z += _controllerRotatingSpeed;
                    break;
                case F2UControllerInput.ButtonType.Right:
                    angle.z -= _controllerRotatingSpeed;
                    break;
            }

            transform.localRotation = Quaternion.Euler(angle);

            if (OnRotateUpdated != null)
            {
                OnRotateUpdated(this);
            }
        }
    }

    /// <summary>
    /// Start rotation from controller input
    /// </summary>
    private void StartControllerRotate()
    {
        Activate();
        if (OnRotateStarted != null)
        {
            OnRotateStarted(this);
        }
    }

    /// <summary>
    /// Ends rotation from controller input
    /// </summary>
    private void EndControllerRotate()
    {
        Deactivate();
        if (OnRotateCompleted != null)
        {
            OnRotateCompleted(this);
        }
    }

    /// <summary>
    /// Starts the rotation from screen input using the mouse or a touch input. It finds the initial angle using the pivot and my initial angle to use it later, and stores the hit area's position and rotation.
    /// </summary>
    protected virtual void StartRotate()
    {
        _isRotating = true;
        _initialRotatePosition = transform.position;
        // The touch angle is stored relative to the current z rotation, so the rotation does not
        // jump when the press begins.
        _initialAngle = GetPivotAngle() - transform.localRotation.eulerAngles.z;
        _initialPivotRotation = _hitArea.WorldRotation;
        _initialPivotPosition = _hitArea.WorldPosition;
        Activate();
        if (OnRotateStarted != null)
        {
            OnRotateStarted(this);
        }
    }

    /// <summary>
    /// Returns the angle from the pivot to the current touch position.
    /// </summary>
    /// <returns></returns>
    private float GetPivotAngle()
    {
        Vector2 position = GetTouchWorldPosition();

        return F2UMathUtils.GetAngleFromPivot(transform.position, position);
    }

    /// <summary>
    /// End the rotation from screen input using the mouse or a touch input. 
    /// </summary>
    protected virtual void EndRotate()
    {
        _isRotating = false;
        // When the pivot is not meant to rotate, the hit area goes back to the position and
        // rotation saved at the start.
        if (!_rotatePivot)
        {
            _hitArea.WorldPosition = _initialPivotPosition;
            _hitArea.WorldRotation = _initialPivotRotation;
        }

        Deactivate();

        if (OnRotateCompleted != null)
        {
            OnRotateCompleted(this);
        }
    }
}
