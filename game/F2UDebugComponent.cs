using UnityEngine;

/// <summary>
/// This class will deactivate all elements that are debug only if the build is not a development build.
/// </summary>
[ExecuteInEditMode]
public class F2UDebugComponent : F2UUIComponent
{
    /// <summary>
    /// Setting this to true will call object.DontDestroyOnLoad() when this component is initialized.
    /// </summary>
    public bool dontDestroyOnLoad;

    /// <summary>
    /// This class will deactivate all elements that are debug only if the build is not a development build.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        // This runs before the debug check, so an object later deactivated in a release build is
        // still kept across scene loads.
        if (dontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }

        CheckForDebugMode();
    }

    /// <summary>
    /// Checked again on each enable, so reactivating the object in a release build turns it off
    /// again.
    /// </summary>
    protected virtual void OnEnable()
    {
        CheckForDebugMode();
    }

    private void CheckForDebugMode()
    {
        // Outside development builds the whole GameObject is deactivated, children included.
        if (!Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
        }
    }
}
