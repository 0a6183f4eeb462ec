/*
 * Takes the input slot while its hit area is pressed with it on top, and releases the slot as soon
 * as the press ends. Meanwhile other single-touch components are not activatable. It is never
 * selectable, and it acts only while it is itself activatable.
 */
using UnityEngine;

public class F2UUITouchsBlockerComponent : F2UUIComponent
{
    public override bool IsSelectable
    {
        get
        {
            return false;
        }
    }
    
    protected override void Initialize()
    {
        base.Initialize();
    }

    public override void OnComponentUpdate()
    {        
        base.OnComponentUpdate();

        if (IsActivatable)
        {
            if (IsHitAreaPressed(true))
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }
    }
}
