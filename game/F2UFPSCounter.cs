using UnityEngine;

/// <summary>
/// This component uses the Text component to show the FPS rate. 
/// </summary>
public sealed class F2UFPSCounter : F2UDebugComponent
{
    private int _framesSinceLastSecond;
    private float _lastSecond;

    [SerializeField]
    private F2UText _text;

    /// <summary>
    /// Returns the text component that is used for this component
    /// </summary>
    public F2UText Text
    {
        get { return _text; }
    }

    /// <summary>
    /// Is this UI component selectable by controller input?
    /// </summary>
    public override bool IsSelectable
    {
        get { return false; }
    }

    /// <summary>
    /// Method for specifying which text to use if not specified from the editor.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        if (_text == null)
        {
            _text = gameObject.GetComponent<F2UText>();
        }
    }

    private void Update()
    {
        UpdateRenderedFrame();
    }

    private void UpdateRenderedFrame()
    {
        // The count is shown and reset once more than one second has passed since the last reset.
        // The frame that triggers the reset is not counted.
        if (Time.time > _lastSecond + 1)
        {
            _text.Text = "FPS : " + _framesSinceLastSecond;
            _lastSecond = Time.time;
            _framesSinceLastSecond = 0;
        }
        else
        {
            // If _text was never found, the line above throws once the first second has passed.
            _framesSinceLastSecond++;
        }
    }
}
