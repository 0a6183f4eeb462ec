using UnityEngine;

/// <summary>
/// Base of the globally executed managers object: it lives on a GameObject kept across scene loads
/// and holds each manager on a child GameObject.
/// </summary>
public class F2UBaseManager : MonoBehaviour
{
    /// <summary>
    /// Creates the GameObject named after T, kept across scene loads, holding T.
    /// </summary>
    protected static T InstantiateSingleton<T>() where T : F2UBaseManager
    {
        GameObject managerGameObject = new GameObject(typeof(T).Name);
        DontDestroyOnLoad(managerGameObject);
        return managerGameObject.AddComponent<T>();
    }

    /// <summary>
    /// Creates a child GameObject named after T holding T; T's Awake has run when this returns.
    /// </summary>
    public T CreateNewManagerInstance<T>() where T : MonoBehaviour
    {
        GameObject managerGameObject = new GameObject(typeof(T).Name);
        managerGameObject.transform.parent = transform;
        return managerGameObject.AddComponent<T>();
    }

    /// <summary>
    /// Instantiates the prefab at prefabPath (Resources, without extension) under the manager and
    /// returns its T, or null when the prefab or T is missing.
    /// </summary>
    public static T AttachPrefabToManagerInstance<T>(GameObject manager, string prefabPath) where T : MonoBehaviour
    {
        T component = F2UUIUtils.LoadComponentFromResources<T>(prefabPath);
        if (component != null)
        {
            component.transform.parent = manager.transform;
        }
        return component;
    }
}
