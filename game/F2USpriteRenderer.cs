/*
 * Shows one texture atlas region through Unity's SpriteRenderer, with Unity sprites built by
 * F2UTextureAtlasSprite. A region packed rotated by 90 degrees is corrected with an inner rotation
 * added to the transform and with swapped scale axes. LocalScale and LocalRotation therefore
 * report values as if the region were unrotated. Changing the atlas sprite saves those values,
 * switches the sprite and the inner rotation, then writes the values back.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[ExecuteInEditMode]
public class F2USpriteRenderer : F2UBaseSprite
{
    [SerializeField]
    private SpriteMeshType _spriteMeshType = SpriteMeshType.FullRect;

    private SpriteRenderer _spriteRenderer;
    private float _innerRotation = 0;
    private Sprite _sprite;

    public SpriteRenderer SpriteRenderer
    {
        get { return _spriteRenderer; }
    }

    public SpriteMeshType MeshType
    {
        get { return _spriteMeshType; }
        set
        {
            _spriteMeshType = value;
        }
    }

    public override Vector2 LocalScale
    {
        get
        {
            Vector3 scale = transform.localScale;

            // Example: for a rotated region, a transform scale of (1, 2) reads as (2, 1).
            if (_textureAtlasSprite != null && _textureAtlasSprite.isRotated90)
            {
                scale.x = transform.localScale.y;
                scale.y = transform.localScale.x;
            }

            return scale;
        }
        set
        {
            float scaleX = _textureAtlasSprite != null && _textureAtlasSprite.isRotated90 ? value.y : value.x;
            float scaleY = _textureAtlasSprite != null && _textureAtlasSprite.isRotated90 ? value.x : value.y;
            Vector3 newScale = new Vector3(scaleX, scaleY, transform.localScale.z);
            if (transform.localScale != newScale)
            {
                transform.localScale = newScale;
            }
        }
    }

    public override float LocalRotation
    {
        get
        {
            return (transform.localEulerAngles.z - _innerRotation);
        }
        set
        {
            // Example: with an inner rotation of 90, setting 30 stores 120 on the transform, and
            // reading gives back 30.
            float rotation = value + _innerRotation;
            if (transform.localEulerAngles.z != rotation)
            {
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, rotation);
            }
        }
    }

    public override F2UTextureAtlas TextureAtlas
    {
        get
        {
            return base.TextureAtlas;
        }
        set
        {
            base.TextureAtlas = value;
            if (_textureAtlas != null && _isMaterialUpdateDisabled == false)
            {
                // Uses sharedMaterial, so the atlas material is shared with other renderers rather
                // than copied for each renderer.
                _spriteRenderer.sharedMaterial = _textureAtlas.Material;
            }
        }
    }

    private bool IsReadyForRendering
    {
        get { return _textureAtlas != null && _spriteRenderer != null; }
    }

    protected override void Initialize()
    {
        // The renderer's color is read before base.Initialize so that its current color becomes
        // the starting _color.
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _color = _spriteRenderer.color;
        base.Initialize();
    }

    protected override void UpdateTextureAtlasSprite()
    {
        base.UpdateTextureAtlasSprite();

        if (IsReadyForRendering)
        {
            if (_textureAtlasIndex >= 0 && _textureAtlasIndex < _textureAtlas.Sprites.Count)
            {
                // Scale and rotation are read while the old sprite and inner rotation still apply.
                // They are written back after both change, which keeps the values callers see
                // while the transform is adjusted for the new region.
                Vector2 localScale = LocalScale;
                float localRotation = LocalRotation;

                _textureAtlasSprite = _textureAtlas.Sprites[_textureAtlasIndex];
                // GetUnitySprite caches a sprite for each mesh type, so switching back and forth
                // reuses them.
                _sprite = _textureAtlasSprite.GetUnitySprite(_spriteMeshType);
                _spriteRenderer.sprite = _sprite;

                UpdateInnerRotation();
                LocalScale = localScale;
                LocalRotation = localRotation;
            }
            else
            {
                F2ULogManager.F2ULog("SpriteRenderer = '" + F2UUIUtils.GetHierarchyPath(transform) + "' is accessing an invalid texture index, texture = '" + _textureAtlas.Name + "', texture index = " + _textureAtlasIndex + ". The texture atlas must have the specified index, please check the texture atlas has the index.",
                    F2ULogManager.Type.Error, 
                    gameObject);
            }
        }
    }

    private void UpdateInnerRotation()
    {
        if (_textureAtlasSprite.isRotated90)
        {
            // A rotated region whose atlas direction is neither Right nor Left keeps the previous
            // inner rotation.
            switch(_textureAtlas.Rotation)
            {
                case F2UTextureAtlas.RotationDirection.Right:
                    _innerRotation = 90;
                    break;
                case F2UTextureAtlas.RotationDirection.Left:
                    _innerRotation = -90;
                    break;
            }
        }
        else
        {
            _innerRotation = 0;
        }
    }

    public override Vector3 GetLocalSize()
    {
        return base.GetLocalSize();
    }

    protected override void UpdateColor()
    {
        base.UpdateColor();
        _spriteRenderer.color = GetColor();
    }

    protected override void Uninitialize()
    {
        base.Uninitialize();

        // Only references are dropped; the Unity sprites stay owned by the atlas sprite, which
        // destroys them in its Release.
        _sprite = null;
        _textureAtlasSprite = null;
    }
}
