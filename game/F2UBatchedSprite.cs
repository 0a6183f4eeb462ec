/*
 * Draws one atlas quad through a shared sprite batcher instead of through a mesh of its own.
 * Setters for position, scale, rotation, visibility, color and the parent's matrix only mark
 * vertex or color data dirty, and Update later copies the dirty parts into the batcher's arrays at
 * this sprite's BatchingIndex. When the batcher rebuilds its mesh it assigns BatchingIndex, which
 * copies vertices, UVs and colors at once. No data is copied until both an atlas and a batcher are
 * set. The TextureAtlas setter and Release keep the atlas reference count balanced, and Release
 * also gives up the batcher slot.
 */
using System;
using UnityEngine;

public sealed class F2UBatchedSprite : IF2UAnimatedObject, IObjectReference, IF2USprite
{
	private F2UAnimatedObject _parentAnimatedObject;

	private TextAsset _textureAtlasBinary;

	private F2UTextureAtlas _textureAtlas;

	private F2UTextureAtlasSprite _textureAtlasSprite;

	private int _textureAtlasIndex;

	/// <summary>
	/// Scratch buffers handed to the batcher. The vertex loop writes one entry per atlas sprite
	/// vertex, so those vertices must fit in these four slots.
	/// </summary>
	private Color[] _meshColors = new Color[4];

	private Vector3[] _meshVertices = new Vector3[4];

	private Vector2 _localPosition = Vector2.zero;

	private Vector2 _localScale = Vector2.one;

	private float _localRotation;

	private Color _color = F2UAnimatedObject.DEFAULT_SPRITE_COLOR;

	private bool _isVisible = true;

	private F2USpriteBatcher _spriteBatcher;

	private float _z;

	private string _name;

	private int _batchingIndex;

	private bool _isPositionUpdateDisabled;

	private bool _isColorUpdateDisabled;

	private bool _isTimelineUpdateDisabled;

	private bool _isScaleUpdateDisabled;

	private bool _isRotationUpdateDisabled;

	private bool _isVisibilityUpdateDisabled;

	private bool _isTextureIndexUpdateDisabled;

	private bool _isVisibleInHierarchy = true;

	private Color _parentHierarchyColor = F2UAnimatedObject.DEFAULT_SPRITE_COLOR;

	private Matrix4x4 _localToWorldMatrix = Matrix4x4.identity;

	private Transform _parentTransform;

	/// <summary>
	/// The dirty flags start true, so the first Update after an atlas and a batcher are set pushes
	/// all three channels.
	/// </summary>
	private bool _updateVertices = true;

	private bool _updateUVs = true;

	private bool _updateColors = true;

	/// <summary>
	/// All four corners collapse onto one point, giving a zero-area quad that draws nothing but
	/// keeps its slot in the batcher's mesh.
	/// </summary>
	private static readonly Vector3 HIDDEN_VERTEX_POSITION = new Vector3(-1.23E-07f, -1.23E-07f, -1.23E-07f);

	private static readonly Vector3[] HIDDEN_SPRITE_VERTICES = new Vector3[4] { HIDDEN_VERTEX_POSITION, HIDDEN_VERTEX_POSITION, HIDDEN_VERTEX_POSITION, HIDDEN_VERTEX_POSITION };

	public Color ParentHierarchyColor
	{
		get
		{
			return _parentHierarchyColor;
		}
		set
		{
			// Each setter compares before marking dirty, so writing the same value every frame, as
			// the parent container does, triggers no copy.
			if (_parentHierarchyColor != value)
			{
				_parentHierarchyColor = value;
				_updateColors = true;
			}
		}
	}

	public Matrix4x4 LocalToWorldMatrix
	{
		get
		{
			return _localToWorldMatrix;
		}
		set
		{
			if (_localToWorldMatrix != value)
			{
				_localToWorldMatrix = value;
				// UpdateMeshVerticesArray reads the parent's matrix again and overwrites this
				// field, so the value stored here only serves change detection.
				_updateVertices = true;
			}
		}
	}

	public bool IsVisibleInHierarchy
	{
		get
		{
			return _isVisibleInHierarchy;
		}
		set
		{
			if (_isVisibleInHierarchy != value)
			{
				// Only the vertices are dirtied. The visibility actually used is read from the
				// parent's activeInHierarchy when the vertices are rebuilt.
				_isVisibleInHierarchy = value;
				_updateVertices = true;
			}
		}
	}

	public Vector2 LocalPosition
	{
		get
		{
			return _localPosition;
		}
		set
		{
			if (_localPosition != value)
			{
				_localPosition = value;
				_updateVertices = true;
			}
		}
	}

	public Vector2 LocalScale
	{
		get
		{
			return _localScale;
		}
		set
		{
			if (_localScale != value)
			{
				_localScale = value;
				_updateVertices = true;
			}
		}
	}

	public float LocalRotation
	{
		get
		{
			return _localRotation;
		}
		set
		{
			if (_localRotation != value)
			{
				_localRotation = value;
				_updateVertices = true;
			}
		}
	}

	public float WorldRotation
	{
		get
		{
			// Only the parent's z Euler angle is combined. For example, a parent at 30 and a local
			// 15 give 45, and setting 90 stores a local rotation of 60.
			return _parentTransform.eulerAngles.z + _localRotation;
		}
		set
		{
			LocalRotation = value - _parentTransform.eulerAngles.z;
		}
	}

	public Vector3 WorldPosition
	{
		get
		{
			return _parentTransform.TransformPoint(_localPosition.x, _localPosition.y, _z);
		}
		set
		{
			// The world point becomes parent-local. x and y go to LocalPosition, and z goes to Z,
			// which can request a batcher rebuild.
			Vector3 localPoint = _parentTransform.InverseTransformPoint(value);
			LocalPosition = localPoint;
			Z = localPoint.z;
		}
	}

	public float Z
	{
		get
		{
			return _z;
		}
		set
		{
			// A z change leaves the vertices alone but asks the batcher for a full rebuild,
			// because z decides the quad's place in the draw order. The rebuild reassigns
			// BatchingIndex, and that pushes the vertices again.
			if (_z != value)
			{
				_z = value;
				if (_spriteBatcher != null)
				{
					_spriteBatcher.IsSpriteListChanged = true;
				}
			}
		}
	}

	public string BatchingKey
	{
		get
		{
			// For an atlas named "ui" on layer 5 the key is "ui_5". Sprites with equal keys share
			// one batcher and one mesh. Both the atlas and the parent transform must be set before
			// this is read.
			return _textureAtlas.Name + "_" + _parentTransform.gameObject.layer;
		}
	}

	public int BatchingIndex
	{
		get
		{
			return _batchingIndex;
		}
		set
		{
			// The setter copies every channel immediately, even when the value is unchanged,
			// because the batcher calls it just after reallocating its arrays.
			_batchingIndex = value;
			UpdateVertices();
			UpdateUVs();
			UpdateColors();
		}
	}

	public Transform ParentTransform
	{
		get
		{
			return _parentTransform;
		}
		set
		{
			_parentTransform = value;
		}
	}

	public F2UAnimatedObject ParentAnimatedObject
	{
		get
		{
			return _parentAnimatedObject;
		}
		set
		{
			_parentAnimatedObject = value;
			// The value must not be null, because its transform is read here to become the parent
			// transform.
			_parentTransform = _parentAnimatedObject.transform;
		}
	}

	public F2UTextureAtlasSprite TextureAtlasSprite
	{
		get
		{
			return _textureAtlasSprite;
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			_name = value;
		}
	}

	public F2UTransformData Transformations
	{
		get
		{
			return null;
		}
		set
		{
			// Each channel from the timeline data is applied unless its disable flag is set. The
			// setters still skip values that have not changed.
			if (!_isPositionUpdateDisabled)
			{
				LocalPosition = value.position;
			}
			if (!_isScaleUpdateDisabled)
			{
				LocalScale = value.scale;
			}
			if (!_isRotationUpdateDisabled)
			{
				LocalRotation = value.rotation;
			}
			if (!_isColorUpdateDisabled)
			{
				Color = value.color;
			}
		}
	}

	public TextAsset TextureAtlasBinary
	{
		get
		{
			return _textureAtlasBinary;
		}
		set
		{
			if (_textureAtlasBinary != value)
			{
				_textureAtlasBinary = value;
				// Assigning null clears the binary but keeps the current atlas.
				if (_textureAtlasBinary != null)
				{
					TextureAtlas = F2UTextureAtlasManager.Instance.GetTextureAtlasFromTextAsset(_textureAtlasBinary, null);
				}
			}
		}
	}

	public F2UTextureAtlas TextureAtlas
	{
		get
		{
			return _textureAtlas;
		}
		set
		{
			if (_textureAtlas != value)
			{
				// The old atlas loses its reference before the switch. The new atlas gains one and
				// resolves the sprite at the current TextureAtlasIndex.
				if (_textureAtlas != null)
				{
					_textureAtlas.RemoveReference();
				}
				_textureAtlas = value;
				if (_textureAtlas != null)
				{
					_textureAtlas.AddReference();
					UpdateTextureAtlasSprite();
				}
			}
		}
	}

	public int TextureAtlasIndex
	{
		get
		{
			return _textureAtlasIndex;
		}
		set
		{
			if (_textureAtlasIndex != value)
			{
				_textureAtlasIndex = value;
				// UpdateTextureAtlasSprite reads the atlas, so an atlas must be set before the
				// index is changed.
				UpdateTextureAtlasSprite();
			}
		}
	}

	public Color Color
	{
		get
		{
			return _color;
		}
		set
		{
			if (value != _color)
			{
				_color = value;
				_updateColors = true;
			}
		}
	}

	public bool IsVisible
	{
		get
		{
			return _isVisible;
		}
		set
		{
			if (_isVisible != value)
			{
				_isVisible = value;
				_updateVertices = true;
			}
		}
	}

	public bool IsPositionUpdateDisabled
	{
		get
		{
			return _isPositionUpdateDisabled;
		}
		set
		{
			_isPositionUpdateDisabled = value;
		}
	}

	public bool IsColorUpdateDisabled
	{
		get
		{
			return _isColorUpdateDisabled;
		}
		set
		{
			_isColorUpdateDisabled = value;
		}
	}

	public bool IsScaleUpdateDisabled
	{
		get
		{
			return _isScaleUpdateDisabled;
		}
		set
		{
			_isScaleUpdateDisabled = value;
		}
	}

	public bool IsRotationUpdateDisabled
	{
		get
		{
			return _isRotationUpdateDisabled;
		}
		set
		{
			_isRotationUpdateDisabled = value;
		}
	}

	public bool IsTimelineUpdateDisabled
	{
		get
		{
			return _isTimelineUpdateDisabled;
		}
		set
		{
			_isTimelineUpdateDisabled = value;
		}
	}

	public bool IsVisibilityUpdateDisabled
	{
		get
		{
			return _isVisibilityUpdateDisabled;
		}
		set
		{
			_isVisibilityUpdateDisabled = value;
		}
	}

	public bool IsTextureIndexUpdateDisabled
	{
		get
		{
			return _isTextureIndexUpdateDisabled;
		}
		set
		{
			_isTextureIndexUpdateDisabled = value;
		}
	}

	public F2USpriteBatcher SpriteBatcher
	{
		get
		{
			return _spriteBatcher;
		}
		set
		{
			_spriteBatcher = value;
		}
	}

	private bool IsReadyForRendering
	{
		get
		{
			// Both an atlas and a batcher are required, because every copy writes into the
			// batcher's arrays.
			return _textureAtlas != null && _spriteBatcher != null;
		}
	}

	public Texture2D Texture2D
	{
		get
		{
			// Returns null when there is no atlas or when the material's main texture is not a
			// Texture2D.
			return ((_textureAtlas == null) ? null : (_textureAtlas.Material.mainTexture as Texture2D));
		}
	}

	public void UpdateTextureAtlasSprite()
	{
		// An out-of-range index only logs an error. The previous sprite and the mesh data stay as
		// they were.
		if (_textureAtlasIndex >= 0 && _textureAtlasIndex < _textureAtlas.Sprites.Count)
		{
			_textureAtlasSprite = _textureAtlas.Sprites[_textureAtlasIndex];
			UpdateVertices();
			UpdateUVs();
			UpdateColors();
		}
		else
		{
			F2ULogManager.F2ULog("Sprite = '" + F2UUIUtils.GetHierarchyPath(this) + "' is accessing an invalid texture index, texture = '" + _textureAtlas.Name + "', texture index = " + _textureAtlasIndex + ". The texture atlas must have the specified index, please check the texture atlas has the index.", F2ULogManager.Type.Error, _parentTransform.gameObject);
		}
	}

	private void UpdateUVs()
	{
		if (IsReadyForRendering)
		{
			_spriteBatcher.CopyUVs(_textureAtlasSprite.uvs, _batchingIndex);
			// The flag is cleared only after a copy is attempted, so a sprite that is not ready
			// stays dirty. A copy the batcher ignores during a rebuild is redone when the rebuild
			// reassigns BatchingIndex.
			_updateUVs = false;
		}
	}

	private void UpdateVertices()
	{
		if (IsReadyForRendering)
		{
			UpdateMeshVerticesArray();
			_updateVertices = false;
		}
	}

	private void UpdateMeshVerticesArray()
	{
		// The quad is hidden when the parent object is inactive in the hierarchy or when IsVisible
		// is false.
		if (_parentTransform.gameObject.activeInHierarchy && _isVisible)
		{
			// The sprite's own transform, relative to the parent, is composed with the parent's
			// world matrix, so atlas vertices map straight to world space.
			Matrix4x4 spriteMatrix = Matrix4x4.TRS(new Vector3(_localPosition.x, _localPosition.y, _z), Quaternion.Euler(0f, 0f, _localRotation), _localScale);
			_localToWorldMatrix = _parentTransform.localToWorldMatrix;
			spriteMatrix = _localToWorldMatrix * spriteMatrix;
			Vector3 vertex = Vector3.zero;
			for (int i = 0; i < _textureAtlasSprite.vertices.Length; i++)
			{
				vertex = spriteMatrix.MultiplyPoint3x4(_textureAtlasSprite.vertices[i]);
				// Depth is flattened. The drawing order comes from the quad order that the batcher
				// builds by sorting on world z.
				vertex.z = 0f;
				_meshVertices[i] = vertex;
			}
			_spriteBatcher.CopyVertices(_meshVertices, _batchingIndex);
		}
		else
		{
			_spriteBatcher.CopyVertices(HIDDEN_SPRITE_VERTICES, _batchingIndex);
		}
	}

	private Color GetColor()
	{
		// The sprite color is blended with the parent hierarchy color only when a parent animated
		// object exists and has hierarchy color enabled.
		return (_parentAnimatedObject == null || !_parentAnimatedObject.IsUpdateHierarchyColorEnabled) ? _color : F2UUIUtils.BlendF2UColors(_parentHierarchyColor, _color);
	}

	private void UpdateColors()
	{
		if (IsReadyForRendering)
		{
			Color color = GetColor();
			// All four corners get the same color, so no gradient is produced.
			for (int i = 0; i < _meshColors.Length; i++)
			{
				_meshColors[i] = color;
			}
			_spriteBatcher.CopyColors(_meshColors, _batchingIndex);
			_updateColors = false;
		}
	}

	public Vector3 GetLocalSize()
	{
		if (_textureAtlasSprite != null)
		{
			// An atlas-rotated sprite swaps its width and height. A stored localSize of (20, 50)
			// returns (50, 20).
			if (_textureAtlasSprite.isRotated90)
			{
				return new Vector3(_textureAtlasSprite.localSize.y, _textureAtlasSprite.localSize.x, 0f);
			}
			return new Vector3(_textureAtlasSprite.localSize.x, _textureAtlasSprite.localSize.y, 0f);
		}
		// A sprite with no atlas sprite logs an error and reports a zero size.
		F2ULogManager.F2ULog("SpriteMesh = '" + _parentAnimatedObject.name + "' doesn't have an assigned texture. Sprites must have an assigned texture, please assign a texture to the sprite.", F2ULogManager.Type.Error, _parentTransform.gameObject);
		return Vector3.zero;
	}

	public Vector2 GetWorldSize()
	{
		Vector3 localSize = GetLocalSize();
		// Local size times local scale times the parent's absolute lossy scale. A size of (10,
		// 20), a local scale of (2, 1) and a lossy scale of (-3, 1, 1) give (60, 20). A negative
		// local scale is not made positive.
		Vector3 worldSize = new Vector3(localSize.x * _localScale.x, localSize.y * _localScale.y, 0f);
		Vector3 lossyScale = _parentTransform.lossyScale;
		lossyScale.x = Mathf.Abs(lossyScale.x);
		lossyScale.y = Mathf.Abs(lossyScale.y);
		lossyScale.z = Mathf.Abs(lossyScale.z);
		worldSize.Scale(lossyScale);
		return worldSize;
	}

	public Bounds GetWorldBounds()
	{
		// The bounds are axis-aligned and centered on WorldPosition, and they ignore rotation.
		return new Bounds(WorldPosition, GetWorldSize());
	}

	public bool HitTest(Vector3 worldPosition)
	{
		return F2UUIUtils.HitTest(this, worldPosition);
	}

	public bool HitTest(IF2USprite other)
	{
		return F2UUIUtils.HitTest(this, other);
	}

	public void Update()
	{
		// The batcher calls this every frame, after the parent containers have pushed matrix and
		// visibility changes, and only the dirty channels are copied.
		if (_updateVertices)
		{
			UpdateVertices();
		}
		if (_updateUVs)
		{
			UpdateUVs();
		}
		if (_updateColors)
		{
			UpdateColors();
		}
	}

	public void Release()
	{
		// The sprite leaves the batcher before the atlas reference is released. RemoveSprite also
		// clears SpriteBatcher, and it may destroy a batcher that has become empty.
		if (_spriteBatcher != null)
		{
			_spriteBatcher.RemoveSprite(this);
			_spriteBatcher = null;
		}
		if (_textureAtlas != null)
		{
			_textureAtlas.RemoveReference();
			_textureAtlas = null;
		}
	}
}
