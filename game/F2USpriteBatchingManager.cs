/*
 * Keeps one F2USpriteBatcher per batching key, each on its own child object. Add routes a sprite
 * to the batcher for its key and creates that batcher on first use. A batcher calls
 * RemoveSpriteBatcher when its last sprite leaves. Refresh runs every batcher's update outside
 * Unity's Update cycle.
 */
using System.Collections.Generic;
using UnityEngine;

public class F2USpriteBatchingManager : MonoBehaviour
{
	private static F2USpriteBatchingManager _instance;

	private Dictionary<string, F2USpriteBatcher> _batching = new Dictionary<string, F2USpriteBatcher>();

	public static F2USpriteBatchingManager Instance
	{
		get
		{
			// The instance is created on first access through F2UManagers, and this returns null
			// when there is no F2UManagers.
			if (_instance != null)
			{
				return _instance;
			}
			if (F2UManagers.Instance != null)
			{
				_instance = F2UManagers.Instance.CreateNewManagerInstance<F2USpriteBatchingManager>();
			}
			return _instance;
		}
	}

	public void Add(F2UBatchedSprite batchedSprite)
	{
		F2USpriteBatcher f2USpriteBatcher = ((!_batching.ContainsKey(batchedSprite.BatchingKey)) ? null : _batching[batchedSprite.BatchingKey]);
		// Unity's bool conversion treats a null batcher as false, so this branch runs only for a
		// key that is already registered.
		if (f2USpriteBatcher)
		{
			f2USpriteBatcher.AddSprite(batchedSprite);
			return;
		}
		GameObject batcherObject = new GameObject(batchedSprite.BatchingKey);
		batcherObject.transform.parent = base.transform;
		F2USpriteBatcher newBatcher = batcherObject.AddComponent<F2USpriteBatcher>();
		newBatcher.Key = batchedSprite.BatchingKey;
		newBatcher.AddSprite(batchedSprite);
		_batching.Add(batchedSprite.BatchingKey, newBatcher);
	}

	public void RemoveSpriteBatcher(F2USpriteBatcher batcher)
	{
		_batching.Remove(batcher.Key);
		// The immediate destroy removes the object at once, so the key can be registered again
		// within the same frame.
		Object.DestroyImmediate(batcher.gameObject, true);
	}

	public void Refresh()
	{
		List<F2USpriteBatcher> list = new List<F2USpriteBatcher>(_batching.Values);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].UpdateSprites();
		}
	}
}
