using UnityEngine;

/// <summary>
/// Tab panel that shows the animation frame named after the selected tab.
/// </summary>
[ExecuteInEditMode]
public class F2UUITabPanel : F2UUICheckBoxGroup
{
    /// <summary>
    /// Represents if inputs pass this component.
    /// </summary>
    public override bool BlockTouches
    {
        get { return false; }
    }

    protected override void SetSelectedCheckBox(F2UUICheckBox checkBox)
    {
        // The frame label must equal the tab box's GameObject name; the frame is shown before the
        // base class updates the check states.
        if (_animation != null)
        {
            _animation.GotoAndStop(checkBox.name, false);
        }
		
		base.SetSelectedCheckBox(checkBox);
    }

    public override void OnSelected()
    {
        base.OnSelected();
    }
}
