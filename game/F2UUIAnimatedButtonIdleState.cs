/*
 * Resting state that plays the idle label when entered and uses the base checks unchanged, so its
 * rollover check always returns false.
 */
using UnityEngine;

public class F2UUIAnimatedButtonIdleState : F2UUIAnimatedButtonState
{
    public F2UUIAnimatedButtonIdleState(F2UUIAnimatedButton button) : base(button)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _button.Animation.GotoAndPlay(F2UUIAnimatedButton.IDLE_LABEL_NAME);
    }
}
