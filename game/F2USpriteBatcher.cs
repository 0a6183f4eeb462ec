/*
 * Draws every sprite that shares one batching key as a single mesh. When the sprite list or some z
 * changes, the mesh is rebuilt: sprites are sorted by world z, the arrays are reallocated,
 * triangle indices are written, and each sprite receives its vertex slot. Otherwise, sprites copy
 * changed vertices, colors and UVs into the shared arrays, and only the changed channels are
 * uploaded to the mesh. Each frame runs the parent containers first, then the sprites, then either
 * a rebuild or an upload.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class F2USpriteBatcher : MonoBehaviour
{
	private const bool DISABLE_RENDERING = false;

	private Mesh _mesh;

	private MeshFilter _meshFilter;

	private MeshRenderer _meshRenderer;

	private F2UTextureAtlas _textureAtlas;

	private Vector3[] _vertices;

	private Color[] _colors;

	private Vector2[] _uvs;

	private int[] indices;

	/// <summary>
	/// Per-channel flags that limit uploads to the arrays the sprites actually touched.
	/// </summary>
	private bool _isVerticesChanged;

	private bool _isUVsChanged;

	private bool _isColorsChanged;

	private string _key;

	private List<F2UBatchedSprite> _batchedSprites = new List<F2UBatchedSprite>();

	private List<F2UBatchedSprite> _zOrderedBatchedSprites = new List<F2UBatchedSprite>();

	private Dictionary<F2UBatchedSprite, float> _spritesZs = new Dictionary<F2UBatchedSprite, float>();

	private Dictionary<Transform, F2UParentTransformBatchingContainer> _batchedSpritesByParents = new Dictionary<Transform, F2UParentTransformBatchingContainer>();

	/// <summary>
	/// Starts true, so the first UpdateSprites allocates the arrays. While it is true, Copy calls
	/// are ignored, because the arrays may be missing or sized for the old sprite list.
	/// </summary>
	private bool _isSpriteListChanged = true;

	public string Key
	{
		get
		{
			return _key;
		}
		set
		{
			_key = value;
		}
	}

	public bool IsSpriteListChanged
	{
		get
		{
			return _isSpriteListChanged;
		}
		set
		{
			_isSpriteListChanged = value;
		}
	}

	public MeshRenderer MeshRenderer
	{
		get
		{
			return _meshRenderer;
		}
	}

	public F2UTextureAtlas TextureAtlas
	{
		get
		{
			return _textureAtlas;
		}
	}

	private void Awake()
	{
		_mesh = new Mesh();
		_meshFilter = GetComponent<MeshFilter>();
		_meshRenderer = GetComponent<MeshRenderer>();
		_meshRenderer.castShadows = false;
		_meshRenderer.receiveShadows = false;
		_meshFilter.mesh = _mesh;
	}

	private void Update()
	{
		UpdateSprites();
	}

	public void UpdateSprites()
	{
		List<F2UParentTransformBatchingContainer> list = new List<F2UParentTransformBatchingContainer>(_batchedSpritesByParents.Values);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].UpdateChildren();
		}
		for (int j = 0; j < _zOrderedBatchedSprites.Count; j++)
		{
			_zOrderedBatchedSprites[j].Update();
		}
		// The flag is cleared before the rebuild, so the copies triggered by the BatchingIndex
		// setter land in the new arrays.
		if (_isSpriteListChanged)
		{
			_isSpriteListChanged = false;
			UpdateIndexes();
		}
		else
		{
			UpdateMeshChanges();
		}
	}

	private void UpdateMeshChanges()
	{
		if (_isVerticesChanged)
		{
			_mesh.vertices = _vertices;
			_isVerticesChanged = false;
		}
		if (_isColorsChanged)
		{
			_mesh.colors = _colors;
			_isColorsChanged = false;
		}
		if (_isUVsChanged)
		{
			_mesh.uv = _uvs;
			_isUVsChanged = false;
		}
	}

	public void CopyVertices(Vector3[] vertices, int index)
	{
		if (!_isSpriteListChanged)
		{
			// index is the sprite's first vertex slot, and VERTICES_PER_RECTANGLE entries are
			// copied from the start of the source.
			global::System.Array.Copy(vertices, 0, _vertices, index, F2UTextureAtlasSprite.VERTICES_PER_RECTANGLE);
			_isVerticesChanged = true;
		}
	}

	public void CopyColors(Color[] colors, int index)
	{
		if (!_isSpriteListChanged)
		{
			global::System.Array.Copy(colors, 0, _colors, index, F2UTextureAtlasSprite.VERTICES_PER_RECTANGLE);
			_isColorsChanged = true;
		}
	}

	public void CopyUVs(Vector2[] uvs, int index)
	{
		if (!_isSpriteListChanged)
		{
			global::System.Array.Copy(uvs, 0, _uvs, index, F2UTextureAtlasSprite.VERTICES_PER_RECTANGLE);
			_isUVsChanged = true;
		}
	}

	public void AddSprite(F2UBatchedSprite batchedSprite)
	{
		// The first sprite sets the material for the whole mesh. Sprites arrive here through a key
		// that includes the atlas name.
		if (_textureAtlas == null)
		{
			_textureAtlas = batchedSprite.TextureAtlas;
			_meshRenderer.sharedMaterial = _textureAtlas.Material;
		}
		batchedSprite.SpriteBatcher = this;
		_batchedSprites.Add(batchedSprite);
		_isSpriteListChanged = true;
		// Sprites are grouped under one container per parent transform, so each parent is checked
		// once per frame.
		if (_batchedSpritesByParents.ContainsKey(batchedSprite.ParentTransform))
		{
			F2UParentTransformBatchingContainer f2UParentTransformBatchingContainer = _batchedSpritesByParents[batchedSprite.ParentTransform];
			f2UParentTransformBatchingContainer.AddChild(batchedSprite);
			return;
		}
		F2UParentTransformBatchingContainer newContainer = new F2UParentTransformBatchingContainer(batchedSprite.ParentTransform, this);
		newContainer.AddChild(batchedSprite);
		_batchedSpritesByParents.Add(batchedSprite.ParentTransform, newContainer);
	}

	private void UpdateIndexes()
	{
		UpdateZs();
		// Sprite i, in z order, owns vertex slots i*V through i*V+V-1, where V is
		// VERTICES_PER_RECTANGLE. Its triangle indices are VERTEX_INDEXES shifted by i*V.
		int vertexCount = _zOrderedBatchedSprites.Count * F2UTextureAtlasSprite.VERTICES_PER_RECTANGLE;
		_vertices = new Vector3[vertexCount];
		_colors = new Color[vertexCount];
		_uvs = new Vector2[vertexCount];
		indices = new int[_zOrderedBatchedSprites.Count * F2UTextureAtlasSprite.VERTEX_INDEXES.Length];
		_isVerticesChanged = true;
		_isColorsChanged = true;
		_isUVsChanged = true;
		// Clearing first means the old triangle list is never checked against the resized vertex
		// arrays.
		_mesh.Clear();
		int vertexIndex = 0;
		for (int i = 0; i < _zOrderedBatchedSprites.Count; i++)
		{
			for (int j = 0; j < F2UTextureAtlasSprite.VERTEX_INDEXES.Length; j++)
			{
				indices[i * F2UTextureAtlasSprite.VERTEX_INDEXES.Length + j] = F2UTextureAtlasSprite.VERTEX_INDEXES[j] + vertexIndex;
			}
			_zOrderedBatchedSprites[i].BatchingIndex = vertexIndex;
			vertexIndex += F2UTextureAtlasSprite.VERTICES_PER_RECTANGLE;
		}
		// Vertex data is assigned before the triangles, because Unity validates triangle indices
		// against the current vertex count.
		UpdateMeshChanges();
		_mesh.triangles = indices;
		_mesh.RecalculateBounds();
	}

	private void UpdateZs()
	{
		_zOrderedBatchedSprites.Clear();
		_spritesZs.Clear();
		float minZ = float.MaxValue;
		float maxZ = float.MinValue;
		for (int i = 0; i < _batchedSprites.Count; i++)
		{
			F2UBatchedSprite f2UBatchedSprite = _batchedSprites[i];
			// Each world z is read once per rebuild, so the sort key stays stable while sorting.
			_spritesZs.Add(f2UBatchedSprite, f2UBatchedSprite.WorldPosition.z);
		}
		F2UListSorter<F2UBatchedSprite> f2UListSorter = new F2UListSorter<F2UBatchedSprite>(GetSortValue, _zOrderedBatchedSprites);
		f2UListSorter.InsertSort(_batchedSprites);
		for (int j = 0; j < _batchedSprites.Count; j++)
		{
			float spriteZ = _spritesZs[_batchedSprites[j]];
			minZ = Mathf.Min(minZ, spriteZ);
			maxZ = Mathf.Max(maxZ, spriteZ);
		}
		// The batcher object's z is placed midway between the extremes. For a minimum of -2 and a
		// maximum of 6, it goes to 2.
		float middleZ = Mathf.Lerp(maxZ, minZ, 0.5f);
		base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, middleZ);
	}

	private float GetSortValue(F2UBatchedSprite batchedSprite)
	{
		return _spritesZs[batchedSprite];
	}

	public void RemoveSprite(F2UBatchedSprite batchedSprite)
	{
		_batchedSprites.Remove(batchedSprite);
		_zOrderedBatchedSprites.Remove(batchedSprite);
		if (_batchedSprites.Count == 0)
		{
			// When the last sprite leaves, the manager destroys this batcher and removes its key.
			F2USpriteBatchingManager.Instance.RemoveSpriteBatcher(this);
		}
		else
		{
			_isSpriteListChanged = true;
		}
		// The container is looked up by ParentTransform, so the sprite's parent must be the same
		// transform it had when it was added.
		F2UParentTransformBatchingContainer f2UParentTransformBatchingContainer = _batchedSpritesByParents[batchedSprite.ParentTransform];
		f2UParentTransformBatchingContainer.RemoveChild(batchedSprite);
		if (f2UParentTransformBatchingContainer.Children.Count == 0)
		{
			Debug.Log("Removing bached sprite transform");
			_batchedSpritesByParents.Remove(batchedSprite.ParentTransform);
		}
		batchedSprite.SpriteBatcher = null;
	}

	private void OnDestroy()
	{
		// The mesh made in Awake goes with the batcher; Unity does not destroy it with the game object.
		Destroy(_mesh);
	}
}
