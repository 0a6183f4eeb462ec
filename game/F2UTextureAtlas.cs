/*
 * Holds one loaded texture atlas: a private runtime copy of the atlas material, the list of frame
 * sprites cut from its texture, and a scale factor between authored and real texture size. It is
 * reference counted through its base class. When the count is released, it removes itself from the
 * manager's caches and frees its texture, material copy and sprites. Frames are added in order
 * through AddSprite, and each receives the atlas's size multiplier, texture, rotation and list
 * position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class F2UTextureAtlas : F2UReferencedObject
{
    public const int VERTICES_PER_RECTANGLE = 4;
    
    private Material _sourceMaterial = null;
    private Material _material = null;
    private TextAsset _textAsset = null;
    /// <summary>
    /// Decides how Release frees the texture: unloading for Resources assets, destroying otherwise.
    /// </summary>
    private bool _isTextureFromResources = false;
    private RotationDirection _rotationDirection = RotationDirection.None;
    /// <summary>
    /// Set when the atlas was read from a localized binary; sprites then leave their serialized
    /// asset fields unchanged on assignment.
    /// </summary>
    private bool _isLocalized = false;

    private List<F2UTextureAtlasSprite> _sprites = new List<F2UTextureAtlasSprite>();
    /// <summary>
    /// Ratio of the real texture height to the height recorded for the atlas, so frame coordinates
    /// can be rescaled.
    /// </summary>
    private float _textureSizeMultiplier = 1;

    public F2UTextureAtlas()
    {
    }

    public Material SourceMaterial
    {
        get
        {
            return _sourceMaterial;
        }
    }

    public Material Material
    {
        get
        {
            return _material;
        }
    }

    public override string Name
    {
        get
        {
            // The name comes from the runtime material copy, so it throws once Release has cleared
            // that material.
            return _material.name;
        }
    }

    public float TextureSizeMultiplier
    {
        get
        {
            return _textureSizeMultiplier;
        }
    }

    public TextAsset TextAsset
    {
        get
        {
            return _textAsset;
        }
        set
        {
            _textAsset = value;
        }
    }

    public List<F2UTextureAtlasSprite> Sprites
    {
        get
        {
            return _sprites;
        }
    }

    public bool IsTextureFromResources
    {
        get
        {
            return _isTextureFromResources;
        }
        set
        {
            _isTextureFromResources = value;
        }
    }

    public RotationDirection Rotation
    {
        get
        {
            return _rotationDirection;
        }
        set
        {
            _rotationDirection = value;
        }
    }

    public bool IsLocalized
    {
        get
        {
            return _isLocalized;
        }
        set
        {
            _isLocalized = value;
        }
    }

    /// <summary>
    /// Must be called before AddSprite, since frames read the multiplier and the copy's texture.
    /// The source material is copied so edits never touch the asset, and DontSave keeps the copy
    /// out of saved scenes. For example, a 1024-pixel-high texture for an atlas recorded at 2048
    /// gives a multiplier of 0.5.
    /// </summary>
    public void Initialize(Material material, int width, int height)
    {
        _sourceMaterial = material;
        _material = new Material(material);
        _material.hideFlags = HideFlags.DontSave;
        _textureSizeMultiplier = (float)material.mainTexture.height / height;
    }

    protected override void Release()
    {
        base.Release();

        // Removed from the manager caches first so no new lookup can return an atlas that is being
        // torn down.
        F2UTextureAtlasManager.Instance.RemoveTexture(this);

        if (_sourceMaterial != null)
        {
            if (_isTextureFromResources)
            {
                Resources.UnloadAsset(_material.mainTexture);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(_material.mainTexture, true);
            }

            _material.mainTexture = null;
            
            UnityEngine.Object.DestroyImmediate(_material, true);
            
            _material = null;
            _sourceMaterial = null;
        }

        for (int i = 0; i < _sprites.Count; i++)
        {
            _sprites[i].Release();
        }

        _sprites.Clear();
    }
    
    /// <summary>
    /// The sprite's index is the list count before adding, so it equals its position in Sprites.
    /// </summary>
    public void AddSprite(F2UTextureAtlasSprite atlasSprite)
    {
        atlasSprite.Initialize(_textureSizeMultiplier, _material.mainTexture, _rotationDirection, _sprites.Count);
        _sprites.Add(atlasSprite);
    }
    
    public F2UTextureAtlas Clone(bool cloneTexture = false)
    {
        F2UTextureAtlas clone = new F2UTextureAtlas();

        //We could just point to the same material but then we couldn't
        //manually batch sprites (for example, for sprite batching).
        //Manually batching sprites (for performance reasons) allows
        //us to simulate the scale3d being 0.
        clone._sourceMaterial = _sourceMaterial;
        clone._material = _material;
        clone._isTextureFromResources = _isTextureFromResources;
        clone._textAsset = _textAsset;
        clone._sprites = _sprites;
        clone._textureSizeMultiplier = _textureSizeMultiplier;
        clone._rotationDirection = _rotationDirection;

        if (cloneTexture)
        {
            // With cloneTexture the clone gets its own material and texture copy, marked as not
            // from Resources so its Release destroys that copy rather than unloading an asset.
            Material newMaterial = new Material(_material);
            newMaterial.mainTexture = F2UTextureUtils.CloneTexture(newMaterial.mainTexture as Texture2D);
            clone._isTextureFromResources = false;
            clone._material = newMaterial;
        }
        else
        {
            clone._material = _material;
        }

        return clone;
    }

    /// <summary>
    /// Read as an int from the atlas binary and handed to every sprite in AddSprite.
    /// </summary>
    public enum RotationDirection
    {
        None,
        Left,
        Right,
    }
}
