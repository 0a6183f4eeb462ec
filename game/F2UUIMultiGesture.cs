using UnityEngine;
using System;

[ExecuteInEditMode()]
public class F2UUIMultiGesture : F2UUIComponent, IF2UControllerButtonListener
{
    /// <summary>
    /// Represents if this component supports multitouch.
    /// </summary>
    [SerializeField]
    protected bool _enableMultitouch = false;

    [SerializeField]
    private F2UUIMultiGesture.DragTypes _dragType;
    public Action<F2UUIMultiGesture> OnDragComplete;
    public Action<F2UUIMultiGesture> OnTap;
    public Action<F2UUIMultiGesture> OnDragStarted;
    public Action<F2UUIMultiGesture> OnDragUpdated;

    /// <summary>
    /// To indicate that the drag now comes from controller, not via Screen Touches.
    /// </summary>
    private bool _isDraggingUsingController = false;
    private float _xDraggingPercentage;
    private float _yDraggingPercentage;

    [SerializeField]
    protected bool _checkForTouchOverHitArea = true;

    [SerializeField]
    private F2UUIMultiGesture.DragConstraints _dragConstraint = F2UUIMultiGesture.DragConstraints.Both;

    /// <summary>
    /// Drag controller input to speed up automatic drag.
    /// </summary>
    [SerializeField]
    private float _controllerDraggingSpeed = 0.025f;
    private bool _dragged = false;
    private Vector3 _initialPosition = Vector3.zero;
    private Vector3 _initialDraggingPosition = Vector3.zero;
    private Vector3 _initialDraggingMousePosition = Vector3.zero;
    public bool dragEnabled = true;
    private float _minYSwipeOffset = 0.2f;

    /// <summary>
    /// The position where the object initially was located.
    /// </summary>
    public Vector3 InitialPosition
    {
        get { return _initialPosition; }
        set { _initialPosition = value; }
    }

    /// <summary>
    /// The position of the object when a drag started.
    /// </summary>
    public Vector3 InitialDraggingPosition
    {
        get { return _initialDraggingPosition; }
        set { _initialDraggingPosition = value; }
    }

    /// <summary>
    /// The drag mechanism to be used. Either drag from center of the slider or from the last mouse position.
    /// </summary>
    public F2UUIMultiGesture.DragTypes DragType
    {
        get { return _dragType; }
        set { _dragType = value; }
    }

    /// <summary>
    /// Defines which axis is affected by the drag operation.
    /// </summary>
    public F2UUIMultiGesture.DragConstraints DragConstraint
    {
        get { return _dragConstraint; }
        set { _dragConstraint = value; }
    }

    [SerializeField]
    private F2UBaseSprite _boundingBoxArea;

    /// <summary>
    /// Returns the percentage of X movement that was done by dragging
    /// </summary>
    public float XDraggingPercentage
    {
        get { return _xDraggingPercentage; }
    }

    /// <summary>
    /// Returns the percentage of Y movement that was done by dragging
    /// </summary>
    public float YDraggingPercentage
    {
        get { return _yDraggingPercentage; }
    }

    /// <summary>
    /// Represents if this component supports multitouch.
    /// </summary>
    public override bool EnableMultitouch
    {
        get { return _enableMultitouch; }
    }

    /// <summary>
    /// Change bounding box
    /// </summary>
    public F2UBaseSprite BoundingBox
    {
        set { _boundingBoxArea = value; }
    }

    protected override void Initialize()
    {
        base.Initialize();
        _initialPosition = transform.position;
    }

    void Start()
    {
        AdjustPosition();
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
        DragUsingControllerInput(sender);
    }

    private void UpdateEnterAndBackInput(F2UControllerButton sender)
    {
        if (sender.ButtonState == F2UControllerButton.State.Up)
        {
            switch (sender.ButtonType)
            {
                case F2UControllerInput.ButtonType.Enter:
                    // Both checks read the flag before it is toggled below, so only one of them
                    // runs. While the flag is true, Enter starts a controller drag and then turns
                    // controller navigation off.
                    if (F2UUISelectionManager.Instance.IsControllerInputEnabled)
                    {
                        StartControllerDragging();
                    }

                    if (!F2UUISelectionManager.Instance.IsControllerInputEnabled)
                    {
                        EndControllerDragging();
                    }

                    F2UUISelectionManager.Instance.IsControllerInputEnabled =
                        !F2UUISelectionManager.Instance.IsControllerInputEnabled;
                    break;
                case F2UControllerInput.ButtonType.Back:
                    // Back always turns controller navigation back on and ends any controller
                    // drag.
                    F2UUISelectionManager.Instance.IsControllerInputEnabled = true;
                    EndControllerDragging();
                    break;
            }
        }
    }

    public override void OnComponentUpdate()
    {
        base.OnComponentUpdate();
        // Screen input is ignored while a controller drag is running.
        if (IsActivatable && !_isDraggingUsingController)
        {
            if (IsActive)
            {
                UpdateDraggingUsingScreenInput();
                // Releasing over the hit area ends a tap or drag; releasing elsewhere goes through
                // the swipe check instead.
                if (IsTouchReleasedOverHitArea())
                {
                    EndDragging();
                }
                else if (IsTouchPressed() == false)
                {
                    EndDraggingOutSideHitArea();
                }
            }
            else if (IsHitAreaPressedAtTouchBegan(true) || (!_checkForTouchOverHitArea && IsTouchPressed()))
            {
                StartDragging();
            }
        }
    }

    /// <summary>
    /// Update the dragging operation using the mouse or touch input.
    /// </summary>
    protected virtual void UpdateDraggingUsingScreenInput()
    {
        Vector2 mousePosition = GetTouchWorldPosition();
        if (dragEnabled)
        {
            mousePosition = GetConstraintPosition(mousePosition);
        }

        switch (_dragType)
        {
            case F2UUIMultiGesture.DragTypes.DragFromCenter:

                // Only horizontal movement from the press point counts as a drag; a vertical-only
                // move neither moves the object nor suppresses OnTap.
                if (mousePosition.x != _initialDraggingMousePosition.x && dragEnabled)
                {
                    _dragged = true;
                    // The object centre jumps to the touch point, keeping its own z.
                    transform.position = new Vector3(mousePosition.x, mousePosition.y, transform.position.z);
                }

                AdjustPosition();
                break;
            case F2UUIMultiGesture.DragTypes.DragFromInitialMousePosition:
                // Only the x offset is applied; the z stays the start z.
                Vector3 delta = new Vector3(mousePosition.x - _initialDraggingMousePosition.x, 0,
                    0);
                transform.localPosition = _initialDraggingPosition + delta;
                // A move off the press x makes it a drag, as in DragFromCenter.
                _dragged = _dragged || mousePosition.x != _initialDraggingMousePosition.x;
                AdjustPosition();
                break;
        }

        // Drag updates are sent only when the touch x differs from the press x.
        if (mousePosition.x != _initialDraggingMousePosition.x)
        {
            NotifyDragUpdated();
        }
    }

    /// <summary>
    /// Adjust the position of the multigesture to be inside bounding box's parameters
    /// </summary>
    private void AdjustPosition()
    {
        // Without a bounding box the position is not clamped and the percentages keep their last
        // values.
        if (_boundingBoxArea != null)
        {
            Bounds bounds = _boundingBoxArea.GetWorldBounds();
            Bounds hitAreaBounds = _hitArea.GetWorldBounds();

            float extentX = hitAreaBounds.extents.x;
            float extentY = hitAreaBounds.extents.y;

            float minX = hitAreaBounds.min.x;
            float minY = hitAreaBounds.min.y;

            float maxX = hitAreaBounds.max.x;
            float maxY = hitAreaBounds.max.y;

            float maxXBoundingBox = bounds.max.x;
            float maxYBoundingBox = bounds.max.y;

            float minXBoundingBox = bounds.min.x;
            float minYBoundingBox = bounds.min.y;

            float minPositionX = bounds.min.x + extentX;
            float minPositionY = bounds.min.y + extentY;

            float maxPositionX = bounds.max.x - extentX;
            float maxPositionY = bounds.max.y - extentY;

            float newPositionX = transform.position.x;
            float newPositionY = transform.position.y;

            if (maxX > maxXBoundingBox)
            {
                // The min checks run after the max checks, so an object wider than the box ends up
                // against the min edge.
                newPositionX = maxXBoundingBox - extentX;
            }

            if (minX < minXBoundingBox)
            {
                newPositionX = minXBoundingBox + extentX;
            }

            if (maxY > maxYBoundingBox)
            {
                newPositionY = maxYBoundingBox - extentY;
            }

            if (minY < minYBoundingBox)
            {
                newPositionY = minYBoundingBox + extentY;
            }

            // Fraction of travel along the free range. Example: box x from 0 to 10 and half-width
            // 1 give range 1..9, so x=5 gives 0.5. If the object fills the box the divisor is
            // zero.
            float xDraggingPercentage = (newPositionX - minPositionX)/(maxPositionX - minPositionX);
            xDraggingPercentage = Mathf.Min(xDraggingPercentage, 1);
            xDraggingPercentage = Mathf.Max(0, xDraggingPercentage);

            float yDraggingPercentage = (newPositionY - minPositionY)/(maxPositionY - minPositionY);
            yDraggingPercentage = Mathf.Min(yDraggingPercentage, 1);
            yDraggingPercentage = Mathf.Max(0, yDraggingPercentage);

            this._yDraggingPercentage = yDraggingPercentage;
            this._xDraggingPercentage = xDraggingPercentage;

            transform.position = new Vector3(newPositionX, newPositionY, transform.position.z);
        }
    }

    /// <summary>
    /// Return a position that is used to constraint the drag movement.
    /// </summary>
    /// <param name="mousePosition"></param>
    /// <returns></returns>
    private Vector2 GetConstraintPosition(Vector2 mousePosition)
    {
        switch (_dragConstraint)
        {
            case F2UUIMultiGesture.DragConstraints.Horizontal:
                //Constrain to horizontal dragging, only X axis is affected.
                mousePosition.y = transform.position.y;
                break;
            case F2UUIMultiGesture.DragConstraints.Vertical:
                //Constrain to vertical dragging, only Y axis is affected.
                mousePosition.x = transform.position.x;
                break;
            case F2UUIMultiGesture.DragConstraints.Both:
                //Constrain to dragging in both axis, both axis are not affected.
                break;
        }
        return mousePosition;
    }

    private void DragUsingControllerInput(F2UControllerButton sender)
    {
        if (_isDraggingUsingController)
        {
            switch (sender.ButtonType)
            {
                case F2UControllerInput.ButtonType.Left:
                    // Each controller event moves one fixed step in local space (Translate's
                    // default). Any button state counts, including press, hold and release.
                    if (_dragConstraint != DragConstraints.Vertical)
                    {
                        transform.Translate(Vector3.left*_controllerDraggingSpeed);
                    }
                    break;
                case F2UControllerInput.ButtonType.Right:
                    if (_dragConstraint != DragConstraints.Vertical)
                    {
                        transform.Translate(Vector3.right*_controllerDraggingSpeed);
                    }
                    break;
                case F2UControllerInput.ButtonType.Down:
                    if (_dragConstraint != DragConstraints.Horizontal)
                    {
                        transform.Translate(Vector3.down*_controllerDraggingSpeed);
                    }
                    break;
                case F2UControllerInput.ButtonType.Up:
                    if (_dragConstraint != DragConstraints.Horizontal)
                    {
                        transform.Translate(Vector3.up*_controllerDraggingSpeed);
                    }
                    break;
            }

            AdjustPosition();
            NotifyDragUpdated();
        }
    }

    protected virtual void NotifyDragUpdated()
    {
        if (OnDragUpdated != null)
        {
            OnDragUpdated(this);
        }
    }

    /// <summary>
    /// Start the drag operation using the mouse or touch input. 
    /// </summary>
    protected virtual void StartDragging()
    {
        _dragged = false;
        _isDraggingUsingController = false;
        _initialDraggingPosition = transform.position;
        Vector2 position = GetTouchWorldPosition();
        _initialDraggingMousePosition = new Vector3(position.x, position.y, transform.localPosition.z);
        Activate();

        if (OnDragStarted != null)
        {
            OnDragStarted(this);
        }
    }

    /// <summary>
    /// End the drag operation using the mouse or touch input.
    /// </summary>
    protected virtual void EndDragging()
    {
        Deactivate();
        // A release without horizontal movement counts as a tap. If OnTap is null, OnDragComplete
        // fires instead.
        if (OnTap != null && !_dragged)
        {
            OnTap(this);
        }
        else if (OnDragComplete != null)
        {
            OnDragComplete(this);
        }
    }

    /// <summary>
    /// End the drag operation using the mouse or touch input along with a swipe event.
    /// </summary>
    protected void EndDraggingOutSideHitArea()
    {
        Deactivate();
        Vector2 position = GetTouchWorldPosition();
        // World y grows upward, so OnTap fires only when the release is at least 0.2 units above
        // the press. OnDragComplete fires in every case.
        if(_initialDraggingMousePosition.y + _minYSwipeOffset <= position.y)
        {
            if (OnTap != null)
            {
                OnTap(this);
            }
        }
  
        if (OnDragComplete != null)
        {
            OnDragComplete(this);
        }
    }

    private void StartControllerDragging()
    {
        // This flag makes OnComponentUpdate skip screen input until the controller drag ends.
        _isDraggingUsingController = true;
        Activate();

        if (OnDragStarted != null)
        {
            OnDragStarted(this);
        }
    }

    /// <summary>
    /// End the drag operation using the controller input.
    /// </summary>
    private void EndControllerDragging()
    {
        _isDraggingUsingController = false;
        Deactivate();

        if (OnDragComplete != null)
        {
            OnDragComplete(this);
        }
    }

    /// <summary>
    /// Move the object back to the position where it initially was located.
    /// </summary>
    public virtual void ResetPosition()
    {
        transform.position = _initialPosition;
    }

    /// <summary>
    /// Check for upswipe at end of drag point is greater than the one at the begining of the point
    /// </summary>
    /// <param name="yDistanceAbs"></param>
    /// <param name="yDistance"></param>
    /// <param name="swipeDistance"></param>
    /// <returns></returns>
    private bool CheckUpSwipe(float yDistanceAbs, float yDistance, float swipeDistance)
    {
        // yDistance < 0 means the end point lies above the start when the distance is measured as
        // start minus end.
        if (yDistanceAbs > swipeDistance && yDistance < 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An enum to specify the taps mechanism used when performing a drag operation.
    /// </summary>
    public enum DragTypes
    {
        DragFromCenter,
        DragFromInitialMousePosition
    }

    /// <summary>
    /// An enum to specify the constraints used when performing a drag operation.
    /// </summary>
    public enum DragConstraints
    {
        None,
        Both,
        Horizontal,
        Vertical
    }
}
