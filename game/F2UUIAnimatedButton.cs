/*
 * Drives a button's look through labeled frames of its required F2UAnimation, and its behavior
 * through a five-state machine: idle, rollover, pressed, notify-event and disabled. Initialize
 * runs the base setup, builds the state machine, and then applies a style sheet entry when a style
 * key is set. Each component update runs the base update and then one state machine step, in which
 * the current state's checks choose the next state. The label constants name the animation labels
 * that the states play. Style attributes can set whether the event fires on press, which shortcut
 * key is used, and whether the event waits for the up animation.
 */
using UnityEngine;

[RequireComponent(typeof(F2UAnimation))]
[ExecuteInEditMode()]
public class F2UUIAnimatedButton : F2UUIBaseButton, IF2UStylizedObject
{
    public const string IDLE_LABEL_NAME = "idle";
    public const string DOWN_LABEL_NAME = "down";
    public const string UP_LABEL_NAME = "up";
    public const string OVER_LABEL_NAME = "over";
    public const string DISABLED_LABEL_NAME = "disabled";
    /// <summary>
    /// This is set only from a style. When it is true and ThrowEventOnPress is false, the
    /// notify-event state delays NotifyEvent until that state exits.
    /// </summary>
    private bool _waitForAnimation = false;

    public bool WaitForAnimation
    {
        get { return _waitForAnimation; }
    }

    protected override void Initialize()
    {
        base.Initialize();
        InitializeFSM();

        if (_styleKey != string.Empty)
        {
            F2UStyleSheetManager.Instance.ApplyStyle(this);
        }
    }

    private void InitializeFSM()
    {
        F2UUIAnimatedButtonIdleState idleState = new F2UUIAnimatedButtonIdleState(this);
        F2UUIAnimatedButtonRolloverState rolloverState = new F2UUIAnimatedButtonRolloverState(this);
        F2UUIAnimatedButtonPressedState pressedState = new F2UUIAnimatedButtonPressedState(this);
        F2UUIAnimatedButtonNotifyEventState notifyEventState = new F2UUIAnimatedButtonNotifyEventState(this);
        F2UUIAnimatedButtonDisabledState disabledState = new F2UUIAnimatedButtonDisabledState(this);

        // With these transitions, pressed is reachable only from idle and rollover, and
        // notify-event only from pressed. Disabled can be entered from every other state but
        // leaves only for idle.
        idleState.AddTransition(disabledState, idleState.GoToDisabledState);
        idleState.AddTransition(pressedState, idleState.GoToPressedState);
        idleState.AddTransition(rolloverState, idleState.GoToRolloverState);

        rolloverState.AddTransition(disabledState, rolloverState.GoToDisabledState);
        rolloverState.AddTransition(pressedState, rolloverState.GoToPressedState);
        rolloverState.AddTransition(idleState, rolloverState.GoToIdleState);

        pressedState.AddTransition(disabledState, pressedState.GoToDisabledState);
        pressedState.AddTransition(notifyEventState, pressedState.GoToNotifyEventState);
        pressedState.AddTransition(idleState, pressedState.GoToIdleState);
        pressedState.AddTransition(rolloverState, pressedState.GoToRolloverState);

        notifyEventState.AddTransition(disabledState, notifyEventState.GoToDisabledState);
        notifyEventState.AddTransition(rolloverState, notifyEventState.GoToRolloverState);
        notifyEventState.AddTransition(idleState, notifyEventState.GoToIdleState);

        disabledState.AddTransition(idleState, disabledState.GoToIdleState);

        _fsm.CurrentState = idleState;
    }

    public override void OnComponentUpdate()
    {
        base.OnComponentUpdate();
        _fsm.Update();
    }

    public void SetAttributesFromStyle(F2UXMLTag styleTag)
    {
        // Each attribute missing from the style tag falls back to the button's current value.
        ThrowEventOnPress = styleTag.GetBoolAttribute("throwEventOnPress", ThrowEventOnPress);
        ShortCut = (KeyCode)styleTag.GetEnumAttribute("shortcut", ShortCut);
        _waitForAnimation = styleTag.GetBoolAttribute("waitForAnimation", _waitForAnimation);
    }

    /// <summary>
    /// The explicit interface members forward to the component's own transform and StyleKey.
    /// </summary>
    Transform IF2UStylizedObject.transform
    {
        get { return transform; }
    }

    string IF2UStylizedObject.StyleKey
    {
        get { return StyleKey; }
    }
}
