/*
 * Turns a touch drag, or a controller direction button, into swipe events. While the component is
 * inactive, OnComponentUpdate waits for a press on the hit area, records the start position and
 * activates. While it is active, the current touch position is compared with that start: a drag
 * past the larger distance fires OnSwipe during the drag, and a release past the smaller distance
 * fires it and ends the gesture. Touch is examined only while the component is not selected. While
 * selected, the component listens to controller buttons: Enter toggles selection navigation, and
 * direction buttons swipe only while navigation is off.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
/**
This kind of behaviour will dispatch events based on swipe direction
**/
public class F2UUISwipeGesture : F2UUIComponent, IF2UControllerButtonListener
{
	/// <summary>
	/// Horizontal and Vertical accept either direction on one axis. All tests only the axis with
	/// the larger movement.
	/// </summary>
	public enum SwipeDirections
	{
		None,
		Left,
		Right,
		Up,
		Down,
		Horizontal,
		Vertical,
		All
	}

    [SerializeField]
    protected bool _enableMultitouch;

    public Action<F2UUISwipeGesture> OnSwipe;
    private SwipeDirections _lastDetectedSwipe;

    [SerializeField]
	private float _minSwipeDistance = 2;
    [SerializeField]
    private float _detectOnDragDistance = 10;
    [SerializeField]
    private SwipeDirections _detectSwipeDirection = SwipeDirections.All;
	private Vector3 _swipeStartPosition = Vector3.zero;

	public SwipeDirections LastDetectedSwipe { get { return _lastDetectedSwipe; } }
    public override bool EnableMultitouch { get { return _enableMultitouch; } }
    
	protected override void Initialize()
	{
		base.Initialize();
	}

    public override void OnSelected()
    {
        base.OnSelected();
        // Controller buttons reach this component only while it is selected.
        F2UInputManager.Instance.ControllerInputListeners.Add(this);
    }

    public override void OnDeselected()
    {
        base.OnDeselected();
        F2UInputManager.Instance.ControllerInputListeners.Remove(this);
    }

    public virtual void OnControllerButtonStateChanged(F2UControllerButton sender)
    {
        // Direction buttons become swipes only while navigation is off, and the selection manager
        // moves only while it is on, so a single press never does both.
        UpdateEnterAndBackInput(sender);
        CheckSwipeFromController(sender);
    }

    private void UpdateEnterAndBackInput(F2UControllerButton sender)
    {
        if (sender.ButtonState == F2UControllerButton.State.Up)
        {
            switch (sender.ButtonType)
            {
                case F2UControllerInput.ButtonType.Enter:
                    // Both checks read the flag before it is flipped. If navigation is on, Enter
                    // activates the component; if it is off, Enter deactivates it. Then the flag
                    // is inverted.
                    if (F2UUISelectionManager.Instance.IsControllerInputEnabled)
                    {
                        Activate();
                    }

                    if (!F2UUISelectionManager.Instance.IsControllerInputEnabled)
                    {
                        Deactivate();
                    }

                    F2UUISelectionManager.Instance.IsControllerInputEnabled = !F2UUISelectionManager.Instance.IsControllerInputEnabled;
                    break;

                case F2UControllerInput.ButtonType.Back:
                    // Back restores navigation whatever the current mode.
                    F2UUISelectionManager.Instance.IsControllerInputEnabled = true;
                    Deactivate();
                    break;
            }
        }
    }
    
	public override void OnComponentUpdate()
	{
		base.OnComponentUpdate();

		if(this.IsActivatable && _hitArea != null && IsSelected == false)
		{
			if(!this.IsActive)
			{
				CheckInput();
			}
			else
			{
				CheckSwipes();
			}
		}
	}

	/* 
	*  Starts analysing input 
	*/
	private void CheckInput()
	{
		bool tInputDown = IsHitAreaPressed(true);

		// check if input is down
		if(tInputDown)
		{
			// Resetting here lets a new gesture fire in any direction, including the direction the
			// last gesture fired.
			_lastDetectedSwipe = SwipeDirections.None;

			_swipeStartPosition = GetScreenTouchPosition();

			Activate();
		}
	}

	private void CheckSwipes()
	{
		Vector2 tLastSwipePosition = GetScreenTouchPosition();

		// check if input is up
		bool tInputUp = !IsTouchPressed();

		// Example with the defaults: a 12-unit drag to the left fires Left while held. On release,
		// Left is blocked by _lastDetectedSwipe, so the gesture only deactivates.
		if (tInputUp)
		{
			if (CheckSwipe(tLastSwipePosition, _minSwipeDistance))
			{
				NotifyOnSwipeEvent(true);
			}
			else
			{
				Deactivate();
			}
		} 
		else if (CheckSwipe(tLastSwipePosition, _detectOnDragDistance))
		{
			NotifyOnSwipeEvent(false);
		}
	}

    private void CheckSwipeFromController(F2UControllerButton sender)
    {
        if (!F2UUISelectionManager.Instance.IsControllerInputEnabled && sender.ButtonState == F2UControllerButton.State.Up)
        {
            // Controller swipes skip the distance checks and the repeat block, and do not change
            // the active state.
            SwipeDirections tSwipeDirection = SwipeDirections.None;

            switch(sender.ButtonType)
            {
                case F2UControllerInput.ButtonType.Left:
                    tSwipeDirection = SwipeDirections.Left;
                    break;
                case F2UControllerInput.ButtonType.Right:
                    tSwipeDirection = SwipeDirections.Right;
                    break;
                case F2UControllerInput.ButtonType.Down:
                    tSwipeDirection = SwipeDirections.Down;
                    break;
                case F2UControllerInput.ButtonType.Up:
                    tSwipeDirection = SwipeDirections.Up;
                    break;
            }

            if (tSwipeDirection != SwipeDirections.None)
            {
                _lastDetectedSwipe = tSwipeDirection;
                NotifyOnSwipeEvent(false);
            }
        }
    }

	protected virtual void NotifyOnSwipeEvent(bool deactivate)
	{
		if (deactivate)
		{
			Deactivate();
		}

		if (OnSwipe != null)
		{
			OnSwipe(this);
		}
	}

	protected bool CheckSwipe(Vector3 pLastSwipePosition, float swipeDistance)
	{
		// swipe x axis
		float xDistance = _swipeStartPosition.x - pLastSwipePosition.x;
		// swipe y axis
		float yDistance = _swipeStartPosition.y - pLastSwipePosition.y;

		// absolutes
		float xDistanceAbs = Mathf.Abs(xDistance);
		float yDistanceAbs = Mathf.Abs(yDistance);

		// returns true if correct swipe
		switch (_detectSwipeDirection)
		{
			case SwipeDirections.Left:
				return CheckLeftSwipe(xDistanceAbs, xDistance, swipeDistance);
			case SwipeDirections.Right:
				return CheckRightSwipe(xDistanceAbs, xDistance, swipeDistance);
			case SwipeDirections.Up:
				return CheckUpSwipe(yDistanceAbs, yDistance, swipeDistance);
			case SwipeDirections.Down:
				return CheckDownSwipe(yDistanceAbs, yDistance, swipeDistance);

			case SwipeDirections.Horizontal:
				return CheckLeftSwipe(xDistanceAbs, xDistance, swipeDistance) || CheckRightSwipe(xDistanceAbs, xDistance, swipeDistance);
			case SwipeDirections.Vertical:
				return CheckUpSwipe(yDistanceAbs, yDistance, swipeDistance) || CheckDownSwipe(yDistanceAbs, yDistance, swipeDistance);

			case SwipeDirections.All:
				// Example: a move of 3 left and 5 up has the larger y, so only Up or Down is
				// tested. Equal distances also take the vertical branch.
				if (xDistanceAbs > yDistanceAbs)
				{
					return CheckLeftSwipe(xDistanceAbs, xDistance, swipeDistance) || CheckRightSwipe(xDistanceAbs, xDistance, swipeDistance);
				}
				else
				{
					return CheckUpSwipe(yDistanceAbs, yDistance, swipeDistance) || CheckDownSwipe(yDistanceAbs, yDistance, swipeDistance);
				}
		}

		// None ends here with false, so a component set to None never swipes by touch.
		return false;
	}

	private bool CheckLeftSwipe(float xDistanceAbs, float xDistance, float swipeDistance)
	{
		// The comparison is strict: a move exactly equal to the threshold does not count.
		if (xDistanceAbs > swipeDistance && xDistance > 0 && _lastDetectedSwipe != SwipeDirections.Left)
		{
			_lastDetectedSwipe = SwipeDirections.Left;
			return true;
		}

		return false;
	}

	private bool CheckRightSwipe(float xDistanceAbs, float xDistance, float swipeDistance)
	{
		if (xDistanceAbs > swipeDistance && xDistance < 0 && _lastDetectedSwipe != SwipeDirections.Right)
		{
			_lastDetectedSwipe = SwipeDirections.Right;
			return true;
		}

		return false;
	}

	private bool CheckUpSwipe(float yDistanceAbs, float yDistance, float swipeDistance)
	{
		if (yDistanceAbs > swipeDistance && yDistance < 0 && _lastDetectedSwipe != SwipeDirections.Up)
		{
			_lastDetectedSwipe = SwipeDirections.Up;
			return true;
		}

		return false;
	}

	private bool CheckDownSwipe(float yDistanceAbs, float yDistance, float swipeDistance)
	{
		if (yDistanceAbs > swipeDistance && yDistance > 0 && _lastDetectedSwipe != SwipeDirections.Down)
		{
			_lastDetectedSwipe = SwipeDirections.Down;
			return true;
		}

		return false;
	}
}
