using System;
using System.Collections.Generic;
using UnityEngine;

public class FPLObjectPoolManager : MonoBehaviour {
	
	// Static singleton instance
	private static FPLObjectPoolManager _instance = null;
	
	// Dictionary of game objects
	Dictionary<Type, List<MonoBehaviour>> _pools = new Dictionary<Type, List<MonoBehaviour>>();
	
	/// <summary>
	/// Gets the singleton instance.
	/// </summary>
	/// <value>The instance.</value>
	public static FPLObjectPoolManager Instance {
        get { return _instance; }
	}
	
	/// <summary>
	/// Awake this instance and set as singleton.
	/// </summary>
	void Awake()
	{
		// A later Awake replaces the instance without checking, so the last manager to wake wins.
		_instance = this;
	}
	
	/// <summary>
	/// Fills the pool from prefab.
	/// <example>How to use for instantiating clones of Foo.prefab:
	/// FPLObjectPoolManager.Instance.FillFromPrefab&lt;Foo&gt;("Prefabs/UI/Foo", 200);</example>
	/// </summary>
	/// <param name="prefabPath">Prefab path.</param>
	/// <param name="count">Count.</param>
	/// <typeparam name="T">The 1st type parameter. The type which is expected to be returned by GetObject() later.</typeparam>
	public void FillFromPrefab<T>(string prefabPath, int count) where T: MonoBehaviour
	{
		// Get reference to prefab
		T prefabObject = Resources.Load(prefabPath, typeof(T)) as T;
		if(prefabObject != null) 
		{
			FillFromPrefab(prefabObject, count);
		}
		else 
		{
			F2ULogManager.F2ULog("Instance of type (" + typeof(T).Name + " ) can't be retrieved from prefab = '" + prefabPath + "'",
				                     F2ULogManager.Type.Error, gameObject);
		}
	}
	
	/// <summary>
	/// Fills the pool from prefab instance.
	/// </summary>
	/// <param name="prefabInstance">Prefab instance.</param>
	/// <param name="count">Count.</param>
	/// <typeparam name="T">The 1st type parameter. The type which is expected to be returned by GetObject() later.</typeparam>
	public void FillFromPrefab<T>(T prefabInstance, int count) where T: MonoBehaviour
	{
		for(int i = 0; i < count; i++) 
		{
			// Instantiate clone of parameter
			T clone = Instantiate(prefabInstance) as T;
			
			// Add clone to pool
			AddObjectToPool(clone);
		}
	}

    public T GetObjectFromPool<T>() where T : MonoBehaviour
    {
        List<MonoBehaviour> objectList = GetObjectPool<T>();
        // Takes the oldest added object first; with an empty or missing pool GetObjectPool returns
        // null and this line throws.
        MonoBehaviour objectInstance = objectList[0];
        objectList.RemoveAt(0);
        // Reactivated only on hand-out; the object stays parented under the pool manager until the
        // caller moves it.
        objectInstance.gameObject.SetActive(true);

        return objectInstance as T;
    }

    public T GetRandomObjectFromPool<T>() where T : MonoBehaviour
    {
        List<MonoBehaviour> objectList = GetObjectPool<T>();
        // Removing the chosen object means it is not handed out again until it is returned with
        // AddObjectToPool.
        int nextIndex = UnityEngine.Random.Range(0, objectList.Count);
        MonoBehaviour objectInstance = objectList[nextIndex];
        objectList.RemoveAt(nextIndex);
        objectInstance.gameObject.SetActive(true);

        return objectInstance as T;
    }

    /// <summary>
    /// Gets the object pool of the given type.
    /// </summary>
    /// <returns>The object pool, or null (after logging an error) if there is no instance of type T in the pool.</returns>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public List<MonoBehaviour> GetObjectPool<T>()
	{
		Type objectType = typeof(T);
		// Lookup is by exact type T; objects stored under a subclass type are not found through a
		// base class.
		if(_pools.ContainsKey(objectType)) 
		{
			// get object pool of given type
			List<MonoBehaviour> objectList = _pools[objectType];
			
			// check if there is an object in the pool
			if(objectList.Count > 0) 
			{
                return objectList;
			}
			else 
			{
				// Falls through after this error, so an empty pool logs two errors and then
				// returns null.
				F2ULogManager.F2ULog("Game objects pool of type (" + objectType.Name + ") is empty",
					                         F2ULogManager.Type.Error, gameObject);
			}
		}
		
		F2ULogManager.F2ULog("There are no instances for type (" + objectType.Name + ") in the pool, " +
			                     "make sure you called FPLObjectPoolManager.Instance<" + objectType.Name + ">.FillFromPrefab(...)",
			                     F2ULogManager.Type.Error, gameObject);
		return null;
	}
	
	/// <summary>
	/// Adds the object to pool.
	/// </summary>
	/// <param name="objectInstance">Object instance.</param>
	public void AddObjectToPool(MonoBehaviour objectInstance) 
	{
		// Set parent to pool manager game object
		objectInstance.transform.parent = transform;
		
		// Deactivate game object
		objectInstance.gameObject.SetActive(false);
		
		// Keyed by the runtime type, so a subclass instance goes into its own pool, not the pool
		// of T used when filling.
		Type objectType = objectInstance.GetType();
		
		// Check if pool already exists
		List<MonoBehaviour> objectList = null;
		if(_pools.ContainsKey(objectType)) 
		{
			// get object pool of given type
			objectList = _pools[objectType];
		}
		else 
		{
			// create new pool for the given type
			objectList = new List<MonoBehaviour>();
			_pools.Add(objectType, objectList);
		}

		// Add instance to pool
		objectList.Add(objectInstance);
	}

    /// <summary>
    /// Checks if there are more objects in the pool then the one currently assigned.
    /// </summary>
    public bool HasMoreObjects<T>()
    {
        Type objectType = typeof(T);
        if (_pools.ContainsKey(objectType))
        {
            // True while at least one object is still available to hand out.
            return _pools[objectType].Count > 0;	
        }
        
        return false;
    }

	void OnDestroy() 
	{
		// Clears the static reference even if another instance has already replaced it.
		_instance = null;
	}
}
