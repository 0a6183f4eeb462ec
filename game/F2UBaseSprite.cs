/*
 * Base class for scene sprites that pull their image from a shared texture atlas. The atlas is
 * resolved in LoadTexture, either from the serialized atlas binary or from a plain material, and
 * is then assigned through the TextureAtlas property. That setter keeps the atlas reference count
 * balanced and calls UpdateTextureAtlasSprite. Initialize runs LoadTexture, and Uninitialize drops
 * the reference again. Subclasses override UpdateTextureAtlasSprite and UpdateColor to push the
 * chosen frame and the color into their own rendering. Size, bounds and hit tests are then derived
 * from the selected atlas sprite and the transform's scale.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public abstract class F2UBaseSprite : F2UAnimatedObject, IF2UAnimatedObject, IObjectReference, IF2USprite
{
    /// <summary>
    /// Serialized sources for the atlas; LoadTexture gives the binary priority and only falls back
    /// to the material when no binary is assigned.
    /// </summary>
    [SerializeField]
    protected TextAsset _textureAtlasBinary = null;
    [SerializeField]
    protected int _textureAtlasIndex = 0;
    [SerializeField]
    protected Material _textureMaterial = null;

    /// <summary>
    /// When true, subclasses skip copying the atlas material to their renderer on atlas assignment.
    /// </summary>
    protected bool _isMaterialUpdateDisabled = false;

    /// Used to set the initial color without calling UpdateColor
    [SerializeField]
    protected Color _color = F2UAnimatedObject.DEFAULT_SPRITE_COLOR;

    /// <summary>
    /// Runtime-only atlas state: the atlas this sprite holds one reference on, and the frame picked
    /// from it by _textureAtlasIndex.
    /// </summary>
    protected F2UTextureAtlas _textureAtlas = null;
    protected F2UTextureAtlasSprite _textureAtlasSprite = null;
    protected bool _isTextureIndexUpdateDisabled = false;

    protected F2UBaseSprite()
    {
    }

    public virtual Material TextureMaterial
    {
        get
        {
            return _textureMaterial;
        }
    }

    public virtual F2UTextureAtlasSprite TextureAtlasSprite
    {
        get
        {
            return _textureAtlasSprite;
        }
    }

    public virtual Texture2D Texture2D
    {
        get
        {
            // Reads the texture from the atlas's runtime material copy, not from the serialized
            // _textureMaterial; gives null when no atlas is loaded or the texture is not a
            // Texture2D.
            return _textureAtlas != null ? _textureAtlas.Material.mainTexture as Texture2D : null;
        }
    }

    public virtual bool IsMaterialUpdateDisabled
    {
        get
        {
            return _isMaterialUpdateDisabled;
        }
        set
        {
            _isMaterialUpdateDisabled = value;
        }
    }

    public virtual Vector3 WorldPosition
    {
        get
        {
            return transform.position;
        }
        set
        {
            if(transform.position != value)
            {
                transform.position = value;
            }
        }
    }

    /// <summary>
    /// Only the z Euler angle is treated as the sprite's rotation; setting it keeps the current x
    /// and y angles.
    /// </summary>
    public virtual float WorldRotation
    {
        get
        {
            return transform.eulerAngles.z;
        }
        set
        {
            if(transform.eulerAngles.z != value)
            {
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, value);
            }
        }
    }

    public virtual Transform ParentTransform
    {
        get
        {
            return transform;
        }
    }
    
    #region IF2USprite
    
    public override bool IsVisible
    {
        get
        {
            return gameObject.activeSelf;
        }
        // Visibility maps directly to the GameObject's own active flag, so a parent being inactive
        // can still hide a sprite that reports true.
        set
        {
            if (gameObject.activeSelf != value)
            {
                gameObject.SetActive(value);
            }
        }
    }

    public virtual TextAsset TextureAtlasBinary
    {
        get
        {
            return _textureAtlasBinary;
        }
        // Assigning a different binary reloads the atlas immediately; assigning the same asset
        // does nothing.
        set
        {
            if (_textureAtlasBinary != value)
            {
                _textureAtlasBinary = value;

                // A material whose name differs from the new binary's is dropped so LoadTexture
                // does not pair the binary with a mismatched material; a null binary keeps the
                // material so LoadTexture falls back to it.
                if (_textureAtlasBinary != null && _textureMaterial != null && _textureAtlasBinary.name != _textureMaterial.name)
                {
                    _textureMaterial = null;
                }

                LoadTexture();
            }
        }
    }

    public override F2UTextureAtlas TextureAtlas
    {
        get
        {
            return _textureAtlas;
        }
        // The old atlas loses a reference before the new one gains one, so swapping atlases never
        // leaves a count raised twice; assigning null releases the current atlas and leaves the
        // frame unchanged.
        set
        {
            if (_textureAtlas != value)
            {
                if (_textureAtlas != null)
                {
                    _textureAtlas.RemoveReference();
                }

                _textureAtlas = value;

                if (_textureAtlas != null)
                {
                    _textureAtlas.AddReference();

                    // For a non-localized atlas the serialized binary and material are synced to
                    // it; for a localized one they are left as configured, so they keep naming the
                    // base assets rather than the localized replacements.
                    if (!_textureAtlas.IsLocalized)
                    {
                        _textureAtlasBinary = _textureAtlas.TextAsset;
                        _textureMaterial = _textureAtlas.SourceMaterial;
                    }

                    UpdateTextureAtlasSprite();
                }
            }
        }
    }

    public override int TextureAtlasIndex
    {
        get
        {
            return _textureAtlasIndex;
        }
        set
        {
            // A changed index re-selects the frame right away; an index outside the atlas is
            // reported by the subclass rather than here.
            if (_textureAtlasIndex != value)
            {
                _textureAtlasIndex = value;
                UpdateTextureAtlasSprite();
            }
        }
    }

    public override Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            // Equal colors are ignored, which also skips the hierarchy walk; when the flag is on,
            // children are notified after this sprite has applied its own color.
            if (_color != value)
            {
                _color = value;
                UpdateColor();

                if(_isUpdateHierarchyColorEnabled)
                {
                    F2UUIUtils.UpdateHierarchyAttributeChangedRecursively(transform, F2UUIUtils.HierarchyAttribute.Color);
                }
            }
        }
    }

    public override float Z
    {
        get
        {
            return transform.localPosition.z;
        }
        set
        {
            // Z is the local z position, unlike WorldPosition, so layering is relative to the
            // parent transform.
            if (transform.localPosition.z != value)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, value);
            }
        }
    }

    public override bool IsTextureIndexUpdateDisabled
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

    #endregion
    
    protected override void Initialize()
    {
        // Base initialization runs first, then the atlas is loaded, which through the TextureAtlas
        // setter selects the frame and color.
        base.Initialize();

        LoadTexture();
    }

    /// <summary>
    /// Resolves the atlas through the shared manager, so sprites using the same asset share one
    /// atlas instance. A failed lookup logs an error and leaves any previously assigned atlas in
    /// place. Having neither source only logs a warning.
    /// </summary>
    public virtual void LoadTexture()
    {
        if (_textureAtlasBinary != null || _textureMaterial != null)
        {
            F2UTextureAtlas atlas = null;

            if(_textureAtlasBinary != null)
            {
                atlas = F2UTextureAtlasManager.Instance.GetTextureAtlasFromTextAsset(_textureAtlasBinary, _textureMaterial);
            }
            else if(_textureMaterial != null)
            {
                atlas = F2UTextureAtlasManager.Instance.GetTextureFromMaterial(_textureMaterial, true);
            }

            if (atlas != null)
            {
                // Assigned through the property rather than the field so reference counting and
                // subclass overrides, such as setting the renderer material, all run.
                TextureAtlas = atlas;
            }
            else
            {
                F2ULogManager.F2ULog("Couldn't read texture atlas for Sprite at path = '" + F2UUIUtils.GetHierarchyPath(transform) + "'", F2ULogManager.Type.Error, gameObject);
            }
        }
        else
        {
            F2ULogManager.F2ULog("Sprite at path '" + F2UUIUtils.GetHierarchyPath(this) + "' doesn't have an assigned texture atlas binary or a texture material.", F2ULogManager.Type.Warning, gameObject);
        }
    }

    protected virtual void UpdateTextureAtlasSprite()
    {
    }

    protected virtual void UpdateColor()
    {
    }

    /// <summary>
    /// A color change on an ancestor re-applies this sprite's color; what is combined is left to
    /// the subclass.
    /// </summary>
    protected override void OnHierarchyColorChanged()
    {
        base.OnHierarchyColorChanged();
        UpdateColor();
    }
    
    #region IF2USprite implementation
    
    /// <summary>
    /// Returns the frame's local size, swapping width and height when the frame is stored rotated
    /// by 90 degrees. For example, a rotated frame of localSize (2, 1) reports (1, 2, 0). With no
    /// frame it logs and returns zero.
    /// </summary>
    public virtual Vector3 GetLocalSize()
    {
        if(_textureAtlasSprite != null)
        {
            if(_textureAtlasSprite.isRotated90)
            {
                return new Vector3(_textureAtlasSprite.localSize.y, _textureAtlasSprite.localSize.x, 0);
            }
            else
            {
                return new Vector3(_textureAtlasSprite.localSize.x, _textureAtlasSprite.localSize.y, 0);
            }
        }
        else
        {
            F2ULogManager.F2ULog("Sprite at path '" + F2UUIUtils.GetHierarchyPath(this) + "' doesn't have an assigned texture. Sprites must have an assigned texture, please assign a texture to the sprite.", F2ULogManager.Type.Error, gameObject);
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Scales the local size by the absolute world scale, so mirrored sprites still report a
    /// positive size. For example, local (2, 1, 0) with lossyScale (-3, 2, 1) gives (6, 2, 0); the
    /// z component is dropped when the result is returned as a Vector2.
    /// </summary>
    public virtual Vector2 GetWorldSize()
    {
        Vector3 localSize = GetLocalSize();
        
        Vector3 parentScale = transform.lossyScale;
        parentScale.x = Mathf.Abs(parentScale.x);
        parentScale.y = Mathf.Abs(parentScale.y);
        parentScale.z = Mathf.Abs(parentScale.z);
        
        localSize.Scale(parentScale);
        
        return localSize;
    }

    public virtual Bounds GetWorldBounds()
    {
        // The bounds are centred on the transform position, and their z extent is zero because
        // GetWorldSize carries no depth.
        return new Bounds(transform.position, GetWorldSize());
    }

    public virtual bool HitTest(Vector3 worldPosition)
    {
        return F2UUIUtils.HitTest(this, worldPosition);
    }

    public virtual bool HitTest(IF2USprite other)
    {
        return F2UUIUtils.HitTest(this, other);
    }

    #endregion
    
    /// <summary>
    /// Gives back the atlas reference taken by the TextureAtlas setter and clears the field, so a
    /// later assignment of the same atlas counts as a change.
    /// </summary>
    protected override void Uninitialize()
    {
        base.Uninitialize();

        if (_textureAtlas != null)
        {
            _textureAtlas.RemoveReference();
            _textureAtlas = null;
        }
    }

    void IObjectReference.Release()
    {
        Release();
    }
}
