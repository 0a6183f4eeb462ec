/*
 * Keeps a thumb sprite inside the hit area in step with a 0..1 percentage, driven by touch drags,
 * by controller arrows while controller navigation is off, and by linked scrollables. Touch and
 * arrow input both end in SetScrollPosition, which clamps the thumb, derives the percentage from
 * its world position and, when asked to notify, pushes the value to the scrollables and raises
 * OnSliderScroll. UpdateScrollableScrollingPercentage runs the other way without notifying, so
 * pulling a scrollable's value never writes back to it. Every path needs the thumb sprite that
 * Initialize looks up.
 */
using UnityEngine;
using System;

/// <summary>
/// Slider thumb that maps its position inside the hit area to 0..1 and mirrors it to linked
/// scrollables.
/// </summary>
[ExecuteInEditMode]
public class F2UUISlider : F2UUIComponent, IF2UControllerButtonListener, IF2UStylizedObject, IF2UUIScroller
{
    /// <summary>
    /// Selects the axis the thumb moves on; the other coordinate is kept from the thumb's current
    /// position.
    /// </summary>
    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Name of the thumb child looked up in the animation; the three labels below are played on
    /// disable, release or idle, and activation.
    /// </summary>
    private const string SCROLL_SPRITE_NAME = "scroll_sprite";
    private const string DISABLED_LABEL_NAME = "disabled";
    private const string IDLE_LABEL_NAME = "idle";
    private const string SCROLLING_LABEL_NAME = "scrolling";

    [SerializeField]
    protected bool _enableMultitouch = false;

    [SerializeField]
    private string _styleKey;

    /// <summary>
    /// Can be replaced by the style's "orientation" attribute before Initialize places the thumb.
    /// </summary>
    [SerializeField]
    private Orientation orientation;
    /// <summary>
    /// The thumb; it also sets the clamping limits, since its size is taken off the hit area at
    /// both ends.
    /// </summary>
    private IF2USprite _scrollSprite;

    /// <summary>
    /// 0 puts the thumb at the left or bottom limit and 1 at the right or top, so the default 0.5
    /// centres it.
    /// </summary>
    [SerializeField]
    protected float _scrollPercentage = 0.5f;

    /// <summary>
    /// Change per controller Hold event, so 50 Hold events take the slider from 0 to 1.
    /// </summary>
    [SerializeField]
    private float _controllerScrollingSpeed = 0.02f;

    /// <summary>
    /// Raised on every notifying change, including a setter call with an unchanged value, but not
    /// from UpdateScrollableScrollingPercentage.
    /// </summary>
    public Action<F2UUISlider> OnSliderScroll;
    private IF2UUIVerticalScrollable _verticalScrollable;
    private IF2UUIHorizontalScrollable _horizontalScrollable;

    public float ScrollPercentage
    {
        get
        {
            return _scrollPercentage;
        }
        set
        {
            // Mathf.Lerp clamps its factor, so values outside 0..1 pin the thumb to the nearest
            // end.
            SetScrollingOffset(value, true);
        }
    }

    public override bool IsDisabled
    {
        get
        {
            return base.IsDisabled;
        }
        set
        {
            // Plays a label only on a real change, so repeated assignments don't restart the
            // animation.
            if (_isDisabled != value) {
                _animation.GotoAndPlay(value ? DISABLED_LABEL_NAME : IDLE_LABEL_NAME);
                _isDisabled = value;
            }
        }
    }

    public IF2UUIVerticalScrollable VerticalScrollable
    {
        get
        {
            return _verticalScrollable;
        }
        set
        {
            // Setting the property notifies, so the value is written straight back to this
            // scrollable and to any other linked one, e.g. a vertical value of 0.3 sets the slider
            // to 0.7 and the scrollable back to 0.3.
            _verticalScrollable = value;
            if (value != null) {
                if (value.IsVerticalScrollEnabled) {
                    // Vertical scrollables count their percentage the other way from the slider,
                    // so the value is inverted here and in UpdateScrollable.
                    ScrollPercentage = 1 - value.VerticalScrollPercentage;
                }
            }
        }
    }

    public IF2UUIHorizontalScrollable HorizontalScrollable
    {
        get
        {
            return _horizontalScrollable;
        }
        set
        {
            _horizontalScrollable = value;
            if (value != null) {
                if (value.IsHorizontalScrollEnabled) {
                    ScrollPercentage = value.HorizontalScrollPercentage;
                }
            }
        }
    }

    public string StyleKey
    {
        get
        {
            return _styleKey;
        }
    }

    public override bool EnableMultitouch
    {
        get
        {
            return _enableMultitouch;
        }
    }

    protected override void Initialize()
    {
        base.Initialize();
        if (_animation) {
            // Looked up only once; a thumb found earlier is kept.
            if (_scrollSprite == null)
                _scrollSprite = _animation.GetChildByName<IF2USprite>(SCROLL_SPRITE_NAME);

            if (_scrollSprite != null)
                _scrollSprite.IsPositionUpdateDisabled = true;

            // SetAttributesFromStyle can change orientation and _scrollPercentage here, and the
            // assignment below then applies them.
            if (_styleKey != string.Empty) {
                F2UStyleSheetManager.Instance.ApplyStyle(this);
            }
        }
        // Reapplies the serialized or styled percentage to place the thumb; this needs
        // _scrollSprite, so it runs after the sprite lookup.
        ScrollPercentage = _scrollPercentage;
    }

    public override void OnSelected()
    {
        base.OnSelected();
        // Registers for controller events only while selected, so arrows adjust just the selected
        // slider.
        F2UInputManager.Instance.ControllerInputListeners.Add(this);
    }

    public override void OnDeselected()
    {
        base.OnDeselected();
        F2UInputManager.Instance.ControllerInputListeners.Remove(this);
    }

    public virtual void OnControllerButtonStateChanged(F2UControllerButton sender)
    {
        // Enter and Back run first, so a release that changes navigation is in effect before
        // arrows are checked.
        UpdateEnterAndBackInput(sender);
        UpdateControllerArrowsInput(sender);
    }

    private void UpdateEnterAndBackInput(F2UControllerButton sender)
    {        
        if (sender.ButtonState == F2UControllerButton.State.Up) {
            switch (sender.ButtonType) {
                case F2UControllerInput.ButtonType.Enter:
                    // Enter toggles controller navigation; while it is off, arrows adjust this
                    // slider instead of moving the selection.
                    F2UUISelectionManager.Instance.IsControllerInputEnabled = !F2UUISelectionManager.Instance.IsControllerInputEnabled;
                    break;
                case F2UControllerInput.ButtonType.Back:
                    // Back always hands the arrows back to moving the selection.
                    F2UUISelectionManager.Instance.IsControllerInputEnabled = true;
                    break;
            }
        }
    }

    private void UpdateControllerArrowsInput(F2UControllerButton sender)
    {
        // Starts from the current value, so unrelated buttons leave it unchanged.
        float newScrollingPercentage = ScrollPercentage;
        if (!F2UUISelectionManager.Instance.IsControllerInputEnabled) {
            if (sender.ButtonState == F2UControllerButton.State.Hold) {
                switch (orientation) {
                    case Orientation.Horizontal:
                        switch (sender.ButtonType) {
                            case F2UControllerInput.ButtonType.Left:
                                // Steps by _controllerScrollingSpeed for each Hold event and
                                // clamps to 0..1.
                                newScrollingPercentage = Mathf.Max(_scrollPercentage - _controllerScrollingSpeed, 0);
                                break;
                            case F2UControllerInput.ButtonType.Right:
                                newScrollingPercentage = Mathf.Min(_scrollPercentage + _controllerScrollingSpeed, 1);
                                break;
                        }
                        break;
                    case Orientation.Vertical:
                        switch (sender.ButtonType) {
                            case F2UControllerInput.ButtonType.Down:
                                newScrollingPercentage = Mathf.Max(_scrollPercentage - _controllerScrollingSpeed, 0);
                                break;
                            case F2UControllerInput.ButtonType.Up:
                                // Up raises the value because 1 is the top limit.
                                newScrollingPercentage = Mathf.Min(_scrollPercentage + _controllerScrollingSpeed, 1);
                                break;
                        }
                        break;
                }
                // Setting ScrollPercentage raises OnSliderScroll once on each change.
                if (ScrollPercentage != newScrollingPercentage) {
                    ScrollPercentage = newScrollingPercentage;
                }
            }
        }
    }

    private void SetScrollingOffset(float scrollingOffset, bool notifyEvent)
    {
        // Requires _scrollSprite; with no animation or no child named scroll_sprite this throws.
        Vector3 newPosition = _scrollSprite.WorldPosition;
        // Example: with limits -1 and 1 on x, an offset of 0.25 gives x = -0.5.
        switch (orientation) {
            case Orientation.Vertical:
                newPosition.y = Mathf.Lerp(GetMinY(), GetMaxY(), scrollingOffset);
                break;
            case Orientation.Horizontal:
                newPosition.x = Mathf.Lerp(GetMinX(), GetMaxX(), scrollingOffset);
                break;
        }
        SetScrollPosition(newPosition, notifyEvent);
    }

    public override void OnComponentUpdate()
    {
        base.OnComponentUpdate();
        UpdateTouchInput();
    }

    private void UpdateTouchInput()
    {
        // A press on the hit area activates the slider; from then on the thumb follows the touch
        // each update until release deactivates it.
        if (IsActivatable) {
            if (IsActive) {
                if (IsTouchPressed()) {
                    SetScrollPosition(GetTouchWorldPosition(), true);
                } else {
                    Deactivate();
                }
            } else if (IsHitAreaPressed(true)) {
                Activate();
            }
        }
    }

    /// <summary>
    /// Example: a hit area from -2 to 2 with a 0.5-wide thumb gives limits -1.75 and 1.75; a touch
    /// at 3 clamps to 1.75 and the percentage becomes 1.
    /// </summary>
    private void SetScrollPosition(Vector2 position, bool notifyEvent)
    {
        // Clamping leaves half the thumb size as margin at each end, so the thumb stays inside the
        // hit area.
        float x = Mathf.Clamp(position.x, GetMinX(), GetMaxX());
        float y = Mathf.Clamp(position.y, GetMinY(), GetMaxY());

        // Only the coordinate on the slider's axis comes from the input; the thumb keeps its other
        // coordinate.
        position = orientation == Orientation.Vertical ? new Vector2(_scrollSprite.WorldPosition.x, y) : new Vector2(x, _scrollSprite.WorldPosition.y);

        _scrollSprite.WorldPosition = new Vector3(position.x, position.y, _scrollSprite.WorldPosition.z);
        // Inverse of the Lerp in SetScrollingOffset. A zero range, where the thumb is as large as
        // the hit area, divides by zero.
        _scrollPercentage = orientation == Orientation.Vertical ?  (position.y - GetMinY()) / (GetMaxY() - GetMinY()) : (position.x - GetMinX()) / (GetMaxX() - GetMinX());
        
        if (notifyEvent) {
            UpdateScrollable();

            if (OnSliderScroll != null)
                OnSliderScroll(this);
        }
    }

    private void UpdateScrollable()
    {
        // Disabled scrollables are skipped, though they stay linked.
        if (_horizontalScrollable != null && _horizontalScrollable.IsHorizontalScrollEnabled) {
            _horizontalScrollable.HorizontalScrollPercentage = _scrollPercentage;
        }
        if (_verticalScrollable != null && _verticalScrollable.IsVerticalScrollEnabled) {
            _verticalScrollable.VerticalScrollPercentage = 1 - _scrollPercentage;
        }
    }

    public override void OnActivate()
    {
        base.OnActivate();
        _animation.GotoAndPlay(SCROLLING_LABEL_NAME);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _animation.GotoAndPlay(IDLE_LABEL_NAME);
    }

    /// <summary>
    /// The limits come from current world bounds on each call, so moving or resizing the hit area
    /// changes them at once.
    /// </summary>
    private float GetMaxX()
    {
        // Right edge of the hit area less half the thumb width: the furthest the thumb centre may
        // go.
        return _hitArea.GetWorldBounds().max.x - _scrollSprite.GetWorldBounds().size.x / 2;
    }

    private float GetMaxY()
    {
        return _hitArea.GetWorldBounds().max.y - _scrollSprite.GetWorldBounds().size.y / 2;
    }

    private float GetMinX()
    {
        return _hitArea.GetWorldBounds().min.x + _scrollSprite.GetWorldBounds().size.x / 2;
    }

    private float GetMinY()
    {
        return _hitArea.GetWorldBounds().min.y + _scrollSprite.GetWorldBounds().size.y / 2;
    }

    public void SetAttributesFromStyle(F2UXMLTag styleTag)
    {
        // Current values are passed as fallbacks to the attribute reads.
        orientation = (Orientation)styleTag.GetEnumAttribute("orientation", orientation);
        _scrollPercentage = styleTag.GetFloatAttribute("scrollPercentage", _scrollPercentage);
    }

    /// <summary>
    /// Reads each scrollable's ScrollPercentage without notifying; if both are enabled, the
    /// horizontal one runs last and its value is the one kept.
    /// </summary>
    public void UpdateScrollableScrollingPercentage()
    {
        if (_verticalScrollable != null && _verticalScrollable.IsVerticalScrollEnabled)
            SetScrollingOffset(1 - _verticalScrollable.ScrollPercentage, false);
        if (_horizontalScrollable != null && _horizontalScrollable.IsHorizontalScrollEnabled)
            SetScrollingOffset(_horizontalScrollable.ScrollPercentage, false);
    }

    /// <summary>
    /// Reports the thumb's bounds, not the hit area's.
    /// </summary>
    public override Bounds GetWorldBounds()
    {
        return _scrollSprite.GetWorldBounds();
    }
    #region IF2UStylizedObject implementation

    Transform IF2UStylizedObject.transform
    {
        get { return transform; }
    }

    #endregion
}
