/*
 * Groups the batched sprites that share one parent Transform. The parent's world matrix and active
 * state are read once per frame and pushed to every child only when either one changes. When the
 * parent's world z also changes, the batcher is flagged for a z-order rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class F2UParentTransformBatchingContainer
{
	private List<F2UBatchedSprite> _children = new List<F2UBatchedSprite>();

	private Matrix4x4 _localToWorldMatrix = Matrix4x4.identity;

	private bool _isVisibleInHierarchy = true;

	private Transform _parentTransform;

	private float _worldZ;

	private F2USpriteBatcher _spriteBatcher;

	public List<F2UBatchedSprite> Children
	{
		get
		{
			return _children;
		}
	}

	public F2UParentTransformBatchingContainer(Transform parentTransform, F2USpriteBatcher spriteBatcher)
	{
		_parentTransform = parentTransform;
		_spriteBatcher = spriteBatcher;
	}

	public void UpdateChildren()
	{
		Matrix4x4 localToWorldMatrix = _parentTransform.localToWorldMatrix;
		bool isActiveInHierarchy = _parentTransform.gameObject.activeInHierarchy;
		// The cached values start at identity and true, which match a new sprite's defaults. The
		// children's own dirty flags cover their first draw.
		if (_localToWorldMatrix != localToWorldMatrix || _isVisibleInHierarchy != isActiveInHierarchy)
		{
			for (int i = 0; i < _children.Count; i++)
			{
				F2UBatchedSprite f2UBatchedSprite = _children[i];
				f2UBatchedSprite.IsVisibleInHierarchy = isActiveInHierarchy;
				f2UBatchedSprite.LocalToWorldMatrix = localToWorldMatrix;
			}
			// A change of world z always changes the matrix's translation, so checking z only
			// inside this branch still catches every z move.
			if (_worldZ != _parentTransform.position.z)
			{
				_spriteBatcher.IsSpriteListChanged = true;
				_worldZ = _parentTransform.position.z;
			}
		}
		// The cached values are refreshed every frame for comparison on the next call.
		_localToWorldMatrix = localToWorldMatrix;
		_isVisibleInHierarchy = isActiveInHierarchy;
	}

	public void AddChild(F2UBatchedSprite batchedSprite)
	{
		_children.Add(batchedSprite);
	}

	public void RemoveChild(F2UBatchedSprite batchedSprite)
	{
		_children.Remove(batchedSprite);
	}
}
