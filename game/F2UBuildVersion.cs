using UnityEngine;
using System;

/// <summary>
/// This is only used for development. This updates the version of the build in a textbox. The component needs to be a child of the textbox.
/// </summary>
public class F2UBuildVersion : F2UDebugComponent
{
    public const string DEFAULT_VERSION_FORMAT = "Version #";

    public F2UText text;
    public string versionFormat = DEFAULT_VERSION_FORMAT;

    /// <summary>
    /// Is F2UUIComponent selectable using controller?
    /// </summary>
    public override bool IsSelectable
    {
        get { return false; }
    }

    /// <summary>
    /// Make sure the text updates the build version.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        // With no text assigned in the editor, an F2UText on this same GameObject is used.
        if (text == null)
        {
            text = gameObject.GetComponent<F2UText>();
        }

        if (text)
        {
            // Every "#" in the format is replaced, so "Version #" with version 1.2 gives "Version
            // 1.2".
            text.Text = versionFormat.Replace("#", F2UBuildSettings.Instance.Version);
        }
    }
}
