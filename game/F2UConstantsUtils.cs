/// <summary>
/// Holds Unity asset path strings in two parallel sets, one rooted at "f2u" and one at
/// "F2UResources", plus localization subpaths, two folder prefixes and a float tolerance. The five
/// static properties (root, animations, texts, textures, fonts) each call
/// F2UBuildSettings.Instance.Reload() before comparing AssetFolder, so every read reflects the
/// current build setting and pays for one reload. Each returns its "f2u" string when AssetFolder is
/// ResourcesFolder and its "F2UResources" string for any other value, so callers of these
/// properties never test the setting themselves.
/// </summary>
public class F2UConstantsUtils
{
	/// <summary>
	/// Unlike the "f2u" and "F2UResources" paths, this constant and F2U_ASSETS_FOLDER_PATH start at
	/// "Assets/" and end with a slash, so a file name can be appended directly.
	/// </summary>
	public const string IMPORTED_ASSETS_DATABASE_PATH = "Assets/Resources/";
	   
	public const string F2U_RESOURCES_PATH = "f2u";
	public const string ANIMATIONS_RESOURCES_PATH = "f2u/animations";
	public const string TEXTS_RESOURCES_PATH = "f2u/texts";
	public const string FONTS_RESOURCES_PATH = "f2u/fonts";
	public const string TEXTURES_RESOURCES_PATH = "f2u/textures";
	public const string SOUNDS_RESOURCES_PATH = "f2u/sounds";
	public const string LOCALIZATION_RESOURCES_PATH = "f2u/localization";
	
	public const string STYLE_SHEET_XML_RESOURCES_PATH = "f2u/xmls/stylesheet/style_sheet";
	public const string BUILD_SETTINGS_RESOURCES_PATH = "f2u/xmls/settings/build_settings";

	public const string F2U_ASSETS_FOLDER_PATH = "Assets/F2UResources/";
	public const string F2URESOURCES_PATH = "F2UResources";
	public const string ANIMATIONS_F2URESOURCES_PATH = "F2UResources/animations";
	public const string TEXTS_F2URESOURCES_PATH = "F2UResources/texts";
	public const string FONTS_F2URESOURCES_PATH = "F2UResources/fonts";
	public const string SOUNDS_F2URESOURCES_PATH = "F2UResources/sounds";
	public const string TEXTURES_F2URESOURCES_PATH = "F2UResources/textures";
	public const string LOCALIZATION_F2URESOURCES_PATH = "F2UResources/localization";

	public const string STYLE_SHEET_XML_F2URESOURCES_PATH = "F2UResources/xmls/stylesheet/style_sheet";
	
	/// <summary>
	/// These localization paths carry no "f2u" or "F2UResources" root, and no property here picks a
	/// prefix for them.
	/// </summary>
	public const string LOCALIZED_RESOURCES_PATH = "localization/language";
	public const string LOCALIZED_TEXTURES_RESOURCES_PATH = "localization/language/textures";
	public const string LOCALIZED_FONTS_RESOURCES_PATH = "localization/language/fonts";
	public const string LOCALIZED_SOUNDS_RESOURCES_PATH = "localization/language/sounds";

	public const float APPROXIMATE_VALUE = 0.001f;

	public static string ResourcesPath
	{
		get {
			// Reload runs before the comparison so that a setting changed since the last read is
			// seen; without it the property could return a stale choice.
			F2UBuildSettings.Instance.Reload();
			// Only AssetFolderType.ResourcesFolder selects the "f2u" paths. Every other value selects
			// the "F2UResources" ones.
			if (F2UBuildSettings.Instance.AssetFolder == F2UBuildSettings.AssetFolderType.ResourcesFolder)
			{
				return F2U_RESOURCES_PATH;
			} 
			else
			{
				return F2URESOURCES_PATH;
			}
		}
	}
	
	public static string AnimationsResourcesPath
	{
		get {
			F2UBuildSettings.Instance.Reload();
			if (F2UBuildSettings.Instance.AssetFolder == F2UBuildSettings.AssetFolderType.ResourcesFolder)
			{
				return ANIMATIONS_RESOURCES_PATH;
			} 
			else
			{
				return ANIMATIONS_F2URESOURCES_PATH;
			}
		}
	}
	
	public static string TextsResourcesPath
	{
		get {
			F2UBuildSettings.Instance.Reload();
			if (F2UBuildSettings.Instance.AssetFolder == F2UBuildSettings.AssetFolderType.ResourcesFolder)
			{
				return TEXTS_RESOURCES_PATH;
			} 
			else
			{
				return TEXTS_F2URESOURCES_PATH;
			}
		}
	}
	
	public static string TexturesResourcesPath
	{
		get {
			F2UBuildSettings.Instance.Reload();
			if (F2UBuildSettings.Instance.AssetFolder == F2UBuildSettings.AssetFolderType.ResourcesFolder)
			{
				return TEXTURES_RESOURCES_PATH;
			} 
			else
			{
				return TEXTURES_F2URESOURCES_PATH;
			}
		}
	}
	
	public static string FontsResourcesPath
	{
		get {
			F2UBuildSettings.Instance.Reload();
			if (F2UBuildSettings.Instance.AssetFolder == F2UBuildSettings.AssetFolderType.ResourcesFolder)
			{
				return FONTS_RESOURCES_PATH;
			} 
			else
			{
				return FONTS_F2URESOURCES_PATH;
			}
		}
	}

}
