/*
 * Base UI component that links a GameObject's animation and hit-area sprite to the shared UI
 * manager and selection manager. Initialize finds the animation and hit area and registers with
 * the UI manager; Uninitialize resets, releases the animation and unregisters. In single-touch
 * mode a component owns input by holding the manager's single ActiveComponent slot and reads touch
 * 0. With EnableMultitouch it instead holds a touch id, which IsHitAreaPressed claims and
 * Deactivate releases. Selection either plays a "selected" label or scales the object up, and
 * deselection undoes whichever was done.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class F2UUIComponent : F2UScript, IF2UPausable, IF2UUISelectable
{
    public const string HIT_AREA_SPRITE_NAME = "hit_area";
    public const float DEFAULT_COMPONENT_SELECTION_SCALE = 1.2f;
    public const string ON_SELECTED_LABEL_NAME = "selected";

    public object customTag = null;

    protected F2UAnimation _animation = null;

    /// <summary>
    /// When this is false, IsPaused always reports false, even after it has been set to true.
    /// </summary>
    protected bool _isPausable = true;

    protected bool _isDisabled = false;
    protected IF2USprite _hitArea = null;
    protected bool _isPaused = false;
    /// <summary>
    /// Holds NONE_TOUCH_ID when no touch is owned. Any other value makes IsActive true even if the
    /// manager's slot holds another component.
    /// </summary>
    protected int _touchId = F2UScreenInput.NONE_TOUCH_ID;
    /// <summary>
    /// The scale saved just before selection scaling, restored on deselection.
    /// </summary>
    protected Vector3 _deselectedScale = Vector3.one;

    /// <summary>
    /// Null means selection used the scale path. Otherwise it holds the label that was playing
    /// before "selected", which is replayed on deselection.
    /// </summary>
    protected string _onSelectedLabel = null;
    public virtual bool IsPausable
    {
        get { return _isPausable; }
        set { _isPausable = value; }
    }

    public virtual bool IsPaused
    {
        get { return _isPaused && _isPausable; }
        set
        {
            _isPaused = value;
            // Only an active component is reset. A component that is selected but not active stays
            // selected when paused.
            if (_isPaused && IsActive)
            {
                Reset();
            }
        }
    }

    public virtual F2UAnimation Animation
    {
        get { return _animation; }
        set { _animation = value; }
    }

    public virtual IF2USprite HitArea
    {
        get { return _hitArea; }
        set { _hitArea = value; }
    }

    public virtual bool IsDisabled
    {
        get { return _isDisabled; }
        set
        {
            _isDisabled = value;
            // As with pausing, disabling resets only an active component; re-enabling does nothing
            // here.
            if (value && IsActive)
            {
                Reset();
            }
        }
    }

    public virtual bool IsActivatable
    {
        // For example, if another component holds the slot and this one is neither multitouch nor
        // active, the result is false. This lets only one single-touch component take input at a
        // time.
        get { return !_isDisabled && !IsPaused && (!F2UUIManager.Instance.IsAnActiveComponent || EnableMultitouch || IsActive); }
    }

    public virtual bool IsActive
    {
        // The manager instance is tested first, so without a manager only the owned touch id
        // counts.
        get { return (F2UUIManager.Instance && F2UUIManager.Instance.ActiveComponent == this) || _touchId != F2UScreenInput.NONE_TOUCH_ID; }
    }

    public virtual bool IsSelectable
    {
        get { return !_isDisabled && !IsPaused && gameObject.activeInHierarchy; }
    }

    public virtual bool IsSelected
    {
        get { return F2UUISelectionManager.Instance && (F2UUIComponent)F2UUISelectionManager.Instance.SelectedComponent == this; }
    }

    public virtual Vector2 WorldPosition
    {
        get { return transform.position; }

    }
    public virtual bool BlockTouches
    {
        get { return true; }
    }

    protected virtual bool HideHitArea
    {
        get { return true; }
    }

    /// <summary>
    /// Subclasses return true to switch every touch query from touch 0 to the component's own touch
    /// id.
    /// </summary>
    public virtual bool EnableMultitouch
    {
        get { return false; }
    }

    protected override void Initialize()
    {
        base.Initialize();

        // The animation is set up first so the hit area can be found among its children.
        // InitializeHitArea then falls back to a sprite on the same object only if none was found.
        InitializeAnimation();
        InitializeHitArea();

        if (F2UUIManager.Instance)
        {
            F2UUIManager.Instance.AddComponent(this);
        }
    }

    protected virtual void InitializeHitArea()
    {
        if (_hitArea == null)
        {
            F2UBaseSprite sprite = GetComponent<F2UBaseSprite>();
            if (sprite != null)
            {
                sprite.Init();
                _hitArea = sprite;
                // A hit area taken from the object's own sprite is made visible; only a hit area
                // found among the animation's children gets hidden.
                _hitArea.IsVisible = true;
            }
        }
    }

    protected virtual void InitializeAnimation()
    {
        if (_animation == null)
        {
            _animation = GetComponent<F2UAnimation>();
        }

        if (_animation != null)
        {
            _animation.Init();
            // Every animation below this component is told not to reset when it becomes visible.
            F2UUIUtils.SetAllAnimationsResetWhenBecameVisibleRecursively(_animation.transform, false);

            if (_animation != null && _hitArea == null)
            {
                _hitArea = _animation.GetChildByName<IF2USprite>(HIT_AREA_SPRITE_NAME, false);
            }

            if (HideHitArea && _hitArea != null)
            {
                // When HideHitArea is true, which is the default, the child hit area is hidden and
                // its visibility updates are switched off.
                _hitArea.IsVisibilityUpdateDisabled = true;
                _hitArea.IsVisible = false;
            }
        }
    }

    public virtual void OnComponentUpdate()
    { }

    public virtual void OnComponentFixedUpdate()
    { }

    protected virtual void Reset()
    {
        // Deactivate runs before Deselect, so both the input slot (or touch id) and the selection
        // are given up.
        Deactivate();
        Deselect();
    }

    public virtual void Select()
    {
        F2UUISelectionManager.Instance.SelectComponent(this);
    }

    public virtual void Deselect()
    {
        if (IsSelected)
        {         
            F2UUISelectionManager.Instance.SelectComponent(null, false);
        }
    }

    public virtual void Activate(bool force)
    {
        // In single-touch mode, forcing first deactivates whichever component holds the slot so
        // the Activate call below can take it. Multitouch components never evict another
        // component.
        if (force && F2UUIManager.Instance.IsAnActiveComponent && EnableMultitouch == false)
        {
            F2UUIManager.Instance.ActiveComponent.Deactivate();
        }

        Activate();
    }

    public virtual void Activate()
    {
        if (EnableMultitouch)
        {
            // A multitouch component that has already claimed a touch registers that id with the
            // manager and leaves the shared slot untouched.
            if (_touchId != F2UScreenInput.NONE_TOUCH_ID)
            {
                F2UUIManager.Instance.AssignTouchId(_touchId, this);
                return;
            }
        }

        // The slot is taken only when this component is not already active, its GameObject is
        // active, and the slot is empty. If the slot is occupied, a single-touch component logs a
        // warning and a multitouch one silently does nothing.
        if (!IsActive && gameObject.activeInHierarchy)
        {
            if (F2UUIManager.Instance.IsAnActiveComponent)
            {
                if (EnableMultitouch == false)
                {
                    F2ULogManager.F2ULog("Couldn't activate component (" + GetType() + ") because there is an active component (" + F2UUIManager.Instance.ActiveComponent.GetType() + "), please don't active the game object or all Activate(true) instead", F2ULogManager.Type.Warning, gameObject);
                }
            }
            else
            {
                F2UUIManager.Instance.ActiveComponent = this;
            }
        }
    }

    public virtual void Deactivate()
    {
        // Only the manager's single active slot held by this component is cleared; a touch id
        // alone does not own it.
        if (F2UUIManager.Instance && F2UUIManager.Instance.ActiveComponent == this)
        {
            F2UUIManager.Instance.ActiveComponent = null;
        }
        
        // In multitouch mode the id is released and cleared even when it is already NONE_TOUCH_ID.
        if (EnableMultitouch)
        {
            F2UUIManager.Instance.ReleaseTouchId(_touchId);
            _touchId = F2UScreenInput.NONE_TOUCH_ID;
        }
    }

    public virtual void OnActivate()
    { }

    public virtual void OnDeactivate()
    { }

    /// <summary>
    /// Unity calls this when the component or its GameObject is disabled, so a hidden component
    /// does not keep the input slot or the selection.
    /// </summary>
    protected virtual void OnDisable()
    {
        Reset();
    }

    protected override void Uninitialize()
    {
        base.Uninitialize();

        // Reset runs before the animation is released, and unregistering comes last.
        Reset();

        if (_animation != null)
        {
            _animation.Release();
            _animation = null;
        }

        if (F2UUIManager.Instance)
        {
            F2UUIManager.Instance.RemoveComponent(this);
        }
    }

    public virtual void OnSelected()
    {
        // With a "selected" label, the current label is remembered and "selected" is played.
        // Otherwise the scale is saved and multiplied, so (1,1,1) becomes (1.2,1.2,1.2).
        if (_animation != null && _animation.Labels.ContainsKey(ON_SELECTED_LABEL_NAME))
        {
            _onSelectedLabel = _animation.GetCurrentLabel();
            _animation.GotoAndPlay(ON_SELECTED_LABEL_NAME);
        }
        else
        {
            _deselectedScale = transform.localScale;
            transform.localScale *= DEFAULT_COMPONENT_SELECTION_SCALE;
            _onSelectedLabel = null;
        }
    }

    public virtual void OnDeselected()
    {
        // If OnSelected never ran, _onSelectedLabel is null and _deselectedScale is still
        // Vector3.one, so the scale is set to (1,1,1).
        if (_onSelectedLabel == null)
        {
            transform.localScale = _deselectedScale;
        }
        else
        {
            _animation.GotoAndPlay(_onSelectedLabel);
        }
    }

    public virtual bool IsTouchOverHitArea(bool checkForTopComponent = false)
    {
        // Single-touch components always test touch 0; multitouch components test their own touch
        // id.
        int touchId = 0;
        if (EnableMultitouch)
        {
            touchId = _touchId;
        }

        return IsTouchOverHitArea(checkForTopComponent, touchId);
    }

    public virtual bool IsTouchOverHitArea(bool checkForTopComponent, int touchId)
    {
        Vector3 position = F2UUIUtils.GetWorldTouchPosition(touchId);
        // The touch's world position must hit the hit area. When checkForTopComponent is set, the
        // manager must also report this component as the topmost one at that point.
        return _hitArea.HitTest(position) && (!checkForTopComponent || F2UUIManager.Instance.IsTopComponent(this, position));
    }

    public virtual bool IsHitAreaPressed(bool checkForTopComponent)
    {
        if (EnableMultitouch)
        {
            if (IsActive == false)
            {
                // An inactive multitouch component asks the manager for a touch id. A result other
                // than NONE_TOUCH_ID is stored, which makes IsActive true before Activate is ever
                // called.
                int touchId = F2UUIManager.Instance.FindAvailablePressedTouchId(this, checkForTopComponent);
            
                if (touchId != F2UScreenInput.NONE_TOUCH_ID)
                {
                    _touchId = touchId;
                    return true;
                }

                return false;
            }
            else
            {
                // Once active, only the owned touch is tested.
                return IsTouchOverHitArea(checkForTopComponent, _touchId);
            }
        }
        else
        {
            // In single-touch mode, touch 0 must be pressed and over the hit area.
            return (F2UUIUtils.IsScreenTouchPressed(0) && IsTouchOverHitArea(checkForTopComponent));
        }
    }

    public virtual bool IsHitAreaPressedAtTouchBegan(bool checkForTopComponent)
    {
        // This always uses touch 0, even in multitouch mode.
        return (F2UUIUtils.IsHitAreaPressedAtTouchBegan(0) && IsTouchOverHitArea(checkForTopComponent));
    }

    public virtual bool IsTouchReleasedOverHitArea()
    {
        // True when the touch has been lifted while its position is still over the hit area. The
        // top component is not checked here.
        return !IsTouchPressed() && IsTouchOverHitArea();
    }

    public virtual bool IsTouchPressed()
    {
        if (EnableMultitouch)
        {
            return F2UUIUtils.IsScreenTouchPressed(_touchId);
        }
        else
        {
            return F2UUIUtils.IsScreenTouchPressed(0);
        }
    }

    public virtual Vector2 GetScreenTouchPosition()
    {
        if (EnableMultitouch)
        {
            return F2UUIUtils.GetScreenTouchPosition(_touchId);
        }
        else
        {
            return F2UUIUtils.GetScreenTouchPosition(0);
        }
    }

    public virtual Bounds GetWorldBounds()
    {
        if (_hitArea != null)
        {
            return _hitArea.GetWorldBounds();
        }

        // Without a hit area this logs an error and returns an empty Bounds, with zero size at the
        // origin.
        F2ULogManager.F2ULog("Component at path " + F2UUIUtils.GetHierarchyPath(transform) + " does not have a _hitArea sprite to determinate it's bounds, please check why the _hitArea sprite is missing", F2ULogManager.Type.Error, gameObject);
        return new Bounds();
    }

    public virtual Vector3 GetTouchWorldPosition()
    {
        if (EnableMultitouch)
        {
            return F2UUIUtils.GetWorldTouchPosition(_touchId);
        }
        else
        {
            return F2UUIUtils.GetWorldTouchPosition(0);
        }
    }
}
