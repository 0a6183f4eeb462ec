/*
 * Reads a fixed set of build options (framerate, texture memory, prefab paths, language, version,
 * flags) once from the build_settings XML resource, using the F2UXMLSettings base. These options
 * are exposed through a shared instance that is created lazily. The base constructor loads the XML
 * before this constructor body runs, so every read here is a group/name lookup on data that is
 * already loaded. Most fields keep their initializers as fallbacks for entries missing from the
 * XML. Values stay fixed after construction; Reload builds a new instance that reads the XML
 * again.
 */
using UnityEngine;


/// <summary>
/// This class represent the build settings of the game.
/// Allows to read and write build settings values like FPS, texture memory, etc.
/// </summary>
public class F2UBuildSettings : F2UXMLSettings
{
    /// <summary>
    /// Read from the General group's AssetsFolder setting; ResourcesFolder is used when that entry
    /// is absent.
    /// </summary>
    public enum AssetFolderType
    {
        ResourcesFolder,
        F2UResourcesFolder
    }

    #region XML Settings
    // Xml groups
    private const string FRAMERATE_SETTINGS_GROUP = "FrameRate";
    private const string MEMORY_SETTINGS_GROUP = "Memory";
    private const string PREFABS_SETTINGS_GROUP = "Prefabs";

    // Xml settings
    private const string VERSION_SETTING = "Version";
    private const string DEFAULT_LANGUAGE_SETTING = "DefaultLanguage";

    /// <summary>
    /// These two key names are public, unlike the others, so code outside this class can query the
    /// same framerate entries.
    /// </summary>
    public const string TARGET_FPS_SETTING = "TargetFPS";
    public const string FIXED_UPDATE_FPS_SETTING = "FixedUpdateFPS";
    private const string ANIMATIONS_FPS_SETTING = "AnimationsFPS";
    private const string UPDATE_ANIMATIONS_METHOD_SETTING = "UpdateAnimationsMethod";

    private const string TARGET_TEXTURES_MEMORY_SETTING = "TargetTexturesMemory";

    private const string CONSOLE_REPORTING_ENABLE_SETTING = "IsConsoleReportingEnabled";

    private const string LOADING_TRANSITION_PREFAB_SETTING = "LoadingTransitionPrefabPath";

    private const string SELECTION_CURSOR_PREFAB_SETTING = "SelectionCursorPrefabPath";

    private const string CONTROLLER_INPUT_ENABLE_SETTING = "IsControllerInputEnabled";

    private const string ASSETS_FOLDER = "AssetsFolder";
    #endregion XML Settings

    /// <summary>
    /// Shared instance, created on first access of Instance and cleared by Reload.
    /// </summary>
    private static F2UBuildSettings _instance;

    #region Prefabs
    private string _loadingTransitionPrefabPath;
    private string _selectionCursorPrefabPath;
    /// <summary>
    /// True only when the Prefabs group has a SelectionCursorPrefabPath entry, whatever its value
    /// is.
    /// </summary>
    private bool _hasSelectionCursor;
    #endregion Prefabs

    private string _version;
    private string _defaultLanguage;
    private bool _isConsoleReportingEnabled;
    /// <summary>
    /// Starts true, so controller input stays enabled when the XML has no such entry.
    /// </summary>
    private bool _isControllerInputEnabled = true;

    #region Framerate
    private int _targetFPS = 30;
    /// <summary>
    /// Lets callers tell a TargetFPS actually set to 30 apart from the fallback of 30.
    /// </summary>
    private bool _hasTargetFPSSetting;

    private float _fixedUpdateFPS = 30.0f;
    private bool _hasFixedUpdateFPSSetting;

    private float _animationsFPS = 30.0f;
    /// <summary>
    /// Starts at the enum's zero value, which is the fallback when UpdateAnimationsMethod is
    /// absent.
    /// </summary>
    private F2UAnimationManager.UpdateMethod _updateAnimationsMethod;
    #endregion Framerate

    #region Memory
    private float _targetTexturesMemory = 100.0f;
    #endregion Memory
    private F2UBuildSettings.AssetFolderType _assetFolderType;

	/// <summary>
	/// The base constructor gets no storage key and DontSave, so these settings are only loaded
	/// from resources and never written back. Each read below passes the field's current value as
	/// its fallback.
	/// </summary>
	private F2UBuildSettings():base("f2u/xmls/settings/build_settings", null, F2UXMLSettings.SaveMode.DontSave)
	{
        // Prefabs
        _loadingTransitionPrefabPath = GetStringSetting(PREFABS_SETTINGS_GROUP, LOADING_TRANSITION_PREFAB_SETTING);
        _selectionCursorPrefabPath = GetStringSetting(PREFABS_SETTINGS_GROUP, SELECTION_CURSOR_PREFAB_SETTING);
        // Presence is checked on its own because GetStringSetting gives null both for a missing
        // entry and for a null default.
        _hasSelectionCursor = HasSetting(PREFABS_SETTINGS_GROUP, SELECTION_CURSOR_PREFAB_SETTING);

        // Default build settings
        _version = GetStringSetting(DEFAULT_SETTINGS_GROUP, VERSION_SETTING);
        _defaultLanguage = GetStringSetting(DEFAULT_SETTINGS_GROUP, DEFAULT_LANGUAGE_SETTING);
        // Passing the field back in keeps its initializer (false here, true for controller input)
        // when the entry is missing.
        _isConsoleReportingEnabled = GetBoolSetting(DEFAULT_SETTINGS_GROUP, CONSOLE_REPORTING_ENABLE_SETTING, _isConsoleReportingEnabled);
        _isControllerInputEnabled = GetBoolSetting(DEFAULT_SETTINGS_GROUP, CONTROLLER_INPUT_ENABLE_SETTING, _isControllerInputEnabled);

        // Framerate
        _hasTargetFPSSetting = HasSetting(FRAMERATE_SETTINGS_GROUP, TARGET_FPS_SETTING);
        _targetFPS = GetIntSetting(FRAMERATE_SETTINGS_GROUP, TARGET_FPS_SETTING, _targetFPS);

        _hasFixedUpdateFPSSetting = HasSetting(FRAMERATE_SETTINGS_GROUP, FIXED_UPDATE_FPS_SETTING);
        _fixedUpdateFPS = GetFloatSetting(FRAMERATE_SETTINGS_GROUP, FIXED_UPDATE_FPS_SETTING, _fixedUpdateFPS);

        // GetEnumSetting returns object, so the result is cast back to the enum type.
        _updateAnimationsMethod = (F2UAnimationManager.UpdateMethod)GetEnumSetting(FRAMERATE_SETTINGS_GROUP, UPDATE_ANIMATIONS_METHOD_SETTING, _updateAnimationsMethod);
        _animationsFPS = GetFloatSetting(FRAMERATE_SETTINGS_GROUP, ANIMATIONS_FPS_SETTING, _animationsFPS);

        // Texture Memory
        _targetTexturesMemory = GetFloatSetting(MEMORY_SETTINGS_GROUP, TARGET_TEXTURES_MEMORY_SETTING, _targetTexturesMemory);

        // Assets folder
        _assetFolderType = (F2UBuildSettings.AssetFolderType)GetEnumSetting(DEFAULT_SETTINGS_GROUP, ASSETS_FOLDER, F2UBuildSettings.AssetFolderType.ResourcesFolder);
	}

    #region Properties
    /// <summary>
    /// Created on first use, which is when the XML gets read.
    /// </summary>
    public static F2UBuildSettings Instance
    {
        get
        {
            if (_instance == null) _instance = new F2UBuildSettings();
            return _instance;
        }
    }

    #region Prefabs
    public string LoadingTransitionPrefabPath
    {
        get { return _loadingTransitionPrefabPath; }
    }

    public bool HasSelectionCursor 
    {
        get { return _hasSelectionCursor; }
    }

    public string SelectionCursorPrefabPath
    {
        get { return _selectionCursorPrefabPath; }
    }
    #endregion Prefabs

    #region General
    public string Version
    {
        get { return _version; }
    }

    public string DefaultLanguage
    {
        get { return _defaultLanguage; }
    }
    #endregion General

    #region Framerate
    public bool HasTargetFPSSetting
    {
        get { return _hasTargetFPSSetting; }
    }

    public int TargetFPS
    {
        get { return _targetFPS; }
    }

    public bool HasFixedUpdateFPSSetting
    {
        get { return _hasFixedUpdateFPSSetting; }
    }

    public float FixedUpdateFPS
    {
        get { return  _fixedUpdateFPS; }
    }

    public F2UAnimationManager.UpdateMethod UpdateAnimationsMethod
    {
        get { return _updateAnimationsMethod; }
    }

    public float AnimationsFPS
    {
        get { return _animationsFPS; }
    }
    #endregion Framerate

    #region Memory
    public float TargetTexturesMemory
    {
        get { return _targetTexturesMemory; }
    }
    #endregion Memory

    public bool IsConsoleReportingEnabled
    {
        get { return _isConsoleReportingEnabled; }
    }

    public bool IsControllerInputEnabled
    {
        get { return _isControllerInputEnabled; }
    }

    public F2UBuildSettings.AssetFolderType AssetFolder
    {
        get { return _assetFolderType; }
    }
    #endregion Properties

    /// <summary>
    /// Clears the shared instance and builds a fresh one through Instance; references kept to the
    /// old object still see the old values.
    /// </summary>
    public F2UBuildSettings Reload()
    {
        _instance = null;
        return Instance;
    }
 }
