using System.Collections.Generic;
using UnityEngine;

public class F2USpriteBatchingManager : MonoBehaviour
{
	private static F2USpriteBatchingManager _instance;

	/// <summary>
	/// One batcher per batching key.
	/// </summary>
	private Dictionary<string, F2USpriteBatcher> _batching = new Dictionary<string, F2USpriteBatcher>();

	public static F2USpriteBatchingManager Instance
	{
		get
		{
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
		if ((bool)f2USpriteBatcher)
		{
			f2USpriteBatcher.AddSprite(batchedSprite);
			return;
		}
		GameObject gameObject = new GameObject(batchedSprite.BatchingKey);
		gameObject.transform.parent = base.transform;
		F2USpriteBatcher f2USpriteBatcher2 = gameObject.AddComponent<F2USpriteBatcher>();
		f2USpriteBatcher2.Key = batchedSprite.BatchingKey;
		f2USpriteBatcher2.AddSprite(batchedSprite);
		_batching.Add(batchedSprite.BatchingKey, f2USpriteBatcher2);
	}

	public void RemoveSpriteBatcher(F2USpriteBatcher batcher)
	{
		_batching.Remove(batcher.Key);
		// DestroyImmediate is used so the key can be reused at once in the same frame.
		Object.DestroyImmediate(batcher.gameObject, true);
	}

	/// <summary>
	/// Forces all batchers to apply pending changes now instead of waiting for their own Update.
	/// </summary>
	public void Refresh()
	{
		List<F2USpriteBatcher> list = new List<F2USpriteBatcher>(_batching.Values);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].UpdateSprites();
		}
	}
}
