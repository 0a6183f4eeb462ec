/*
 * Loads Unity assets by project path through Resources, either one asset or all assets under a
 * folder. The public loaders reload the build settings on every call and branch on the configured
 * asset folder. The F2UResources choice gives null with a warning. The Resources choice rewrites
 * the path and passes it to the private loaders, which turn it into the extension-less,
 * slash-separated form that Resources.Load expects.
 */
using UnityEngine;
using System.IO;

public class F2UAssetsUtils
{
    public static T LoadAssetAtPath<T>(string assetPath, bool forceFromResources = false) where T : Object
    {
        // forceFromResources skips the settings and the "Assets/F2UResources/" rewrite, so the
        // path must already be relative to Resources or absolute under Application.dataPath.
        if (forceFromResources) {
            return LoadFromResources<T>(assetPath);
        }
        T result = null;
        F2UBuildSettings.Instance.Reload();
        switch (F2UBuildSettings.Instance.AssetFolder) {
            case F2UBuildSettings.AssetFolderType.F2UResourcesFolder:
                result = null;
                F2ULogManager.F2ULog("Can't load asset from path: " + assetPath, F2ULogManager.Type.Warning);
                break;
            case F2UBuildSettings.AssetFolderType.ResourcesFolder:
                // Example: "Assets/F2UResources/ui/button.png" becomes "f2u/ui/button.png", which
                // the private loader then trims to "f2u/ui/button".
                assetPath = assetPath.Replace("Assets/F2UResources/", "f2u/");
                result = LoadFromResources<T>(assetPath);
                break;
        }
        // Also reached when the folder type matches neither case, because result keeps its null.
        if (result == null) {
            F2ULogManager.F2ULog("Asset of type " + typeof(T) + " was not found at path: " + assetPath, F2ULogManager.Type.Warning);
        }
        return result;
    }

    public static T[] LoadAllAssetsAtPath<T>(string assetPath, bool forceFromResources = false) where T : Object
    {
        if (forceFromResources) {
            return LoadAllFromResources<T>(assetPath);
        }
        T[] result = null;
        F2UBuildSettings.Instance.Reload();
        switch (F2UBuildSettings.Instance.AssetFolder) {
            case F2UBuildSettings.AssetFolderType.F2UResourcesFolder:
                result = null;
                F2ULogManager.F2ULog("Can't load asset from path: " + assetPath, F2ULogManager.Type.Warning);
                break;
            case F2UBuildSettings.AssetFolderType.ResourcesFolder:
                assetPath = assetPath.Replace("Assets/F2UResources/", "f2u/");
                result = LoadAllFromResources<T>(assetPath);
                break;
        }
        // LoadAllFromResources returns an empty array rather than null when nothing matches, so
        // this warning fires only on the F2UResources branch or an unmatched folder type.
        if (result == null) {
            F2ULogManager.F2ULog("Assets of type " + typeof(T) + " were not found at path: " + assetPath, F2ULogManager.Type.Warning);
        }
        return result;
    }

    private static T LoadFromResources<T>(string resourcesPath) where T : Object
    {
        resourcesPath = RemoveExtension(resourcesPath);        
        // Runs before the Application.dataPath prefixes are stripped, because those prefixes are
        // built with '/' and backslash paths would not match them.
        resourcesPath = resourcesPath.Replace(Path.DirectorySeparatorChar, '/');        
        resourcesPath = resourcesPath.Replace(Application.dataPath + "/F2UResources/", string.Empty);
        resourcesPath = resourcesPath.Replace(Application.dataPath + "/Resources/", string.Empty);
        return Resources.Load(resourcesPath, typeof(T)) as T;
    }


    private static string RemoveExtension(string fileName)
    {
        // Removes only the last extension, so a name like a.png.png keeps a.png.
        return Path.HasExtension(fileName) ? Path.ChangeExtension(fileName, null) : fileName;
    }

    private static T[] LoadAllFromResources<T>(string resourcesPath) where T : Object
    {
        resourcesPath = RemoveExtension(resourcesPath);
        resourcesPath = resourcesPath.Replace(Path.DirectorySeparatorChar, '/');
        
        resourcesPath = resourcesPath.Replace(Application.dataPath + "/F2UResources/", string.Empty);
        resourcesPath = resourcesPath.Replace(Application.dataPath + "/Resources/", string.Empty);
        var assets = Resources.LoadAll(resourcesPath);
        System.Collections.Generic.List<T> foundAssets = new System.Collections.Generic.List<T>();
        foreach (var a in assets) {
            // Resources.LoadAll returns assets of every type in the folder. Only those of type T
            // are kept, and a folder with none gives an empty array.
            if (a is T) {
                foundAssets.Add(a as T);
            }
        }
        return foundAssets.ToArray();
    }

}
