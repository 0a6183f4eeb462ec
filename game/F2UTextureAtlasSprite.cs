/*
 * Describes one packed region of a texture atlas and derives what is needed to draw it: a centered
 * quad, its UVs and, on demand, Unity Sprite objects. The constructor takes the region in atlas
 * pixels. Initialize must then be called once with the texture, its size multiplier and its
 * rotation before vertices, uvs or sprites are used. Sprites are created lazily for each mesh type
 * and cached until Release destroys them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class F2UTextureAtlasSprite
{
    public Rect textureRect = new Rect();
    public bool isRotated90;

    public Vector3[] vertices;
    public Vector2[] uvs;
	public Vector2 localSize = Vector2.zero;

    private const float UVS_BORDER = 0;
    private float _textureSizeMultiplier = 1.0F;
    private Sprite _fullRectSprite;
    private Sprite _tightSprite;
    private int _textureIndex;
    private Texture _texture;
    private F2UTextureAtlas.RotationDirection _rotationDirection;

    /// <summary>
    /// Two triangles over vertices ordered bottom-left, bottom-right, top-left, top-right: 0-3-1
    /// and 2-3-0, both wound the same way.
    /// </summary>
    public static readonly int[] VERTEX_INDEXES = { 0, 3, 1, 2, 3, 0 };
    public const int VERTICES_PER_RECTANGLE = 4;

    public const int PIXELS_TO_UNITS = 300;
    private static readonly Matrix4x4 RIGHT_ROTATION_90_TRANSFORM_MATRIX = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, 90), Vector3.one);
    private static readonly Matrix4x4 LEFT_ROTATION_90_TRANSFORM_MATRIX = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, -90), Vector3.one);
    private static readonly Vector2 DEFAULT_SPRITE_PIVOT = new Vector2(0.5F, 0.5F);

    public F2UTextureAtlasSprite(Rect textureRect, bool isRotated90)
    {
        this.textureRect = textureRect;
        this.isRotated90 = isRotated90;
    }

    public void Initialize(float textureSizeMultiplier, Texture texture, F2UTextureAtlas.RotationDirection rotationDirection, int textureIndex)
    {
        _textureSizeMultiplier = textureSizeMultiplier;
        _texture = texture;
        _rotationDirection = rotationDirection;
        _textureIndex = textureIndex;

        // Size and vertices come from the unscaled rectangle, so the world size does not depend on
        // the multiplier.
        localSize = F2UTextureAtlasBinaryReader.PixelsPositionToWorldPosition(new Vector2(textureRect.width, textureRect.height));

        vertices = GetSpriteVertices().ToArray();

        // textureRect is scaled in place to pixels of the loaded texture, and each further call to
        // Initialize multiplies it again.
        textureRect.x *= textureSizeMultiplier;
        textureRect.y *= textureSizeMultiplier;
        textureRect.width *= textureSizeMultiplier;
        textureRect.height *= textureSizeMultiplier;

        float tuUStart = textureRect.x;
        float tuVStart = textureRect.y;
        float tuWidth = textureRect.width;
        float tuHeight = textureRect.height;

        float tuUStartRatio = tuUStart / (texture.width);
        float tuUEndRatio = (tuUStart + tuWidth) / (texture.width);
        // Rect y counts from the top row and UV v from the bottom, hence the 1 minus. Example: x
        // 0, y 0 and a size of 64 by 32 on a 256 by 128 texture give u from 0 to 0.25 and v from
        // 0.75 to 1.
        float tuVStartRatio = 1 - (tuVStart + tuHeight) / (texture.height);
        float tuVEndRatio = 1 - (tuVStart) / (texture.height);

        List<Vector2> textureUVs = new List<Vector2>();
        // The UVs are in the same corner order as the vertices.
        textureUVs.Add(new Vector2(tuUStartRatio, tuVStartRatio));
        textureUVs.Add(new Vector2(tuUEndRatio, tuVStartRatio));
        textureUVs.Add(new Vector2(tuUStartRatio, tuVEndRatio));
        textureUVs.Add(new Vector2(tuUEndRatio, tuVEndRatio));

        uvs = textureUVs.ToArray();
    }

    private Sprite CreateUnitySprite(SpriteMeshType type)
    {
        Texture2D sourceTexture = _texture as Texture2D;
        if (sourceTexture != null)
        {
            // Sprite.Create measures y from the bottom, so y is flipped: with a texture height of
            // 128, y 0 and height 32 give 96.
            Rect rect = new Rect(textureRect.x, _texture.height - (textureRect.y + textureRect.height), textureRect.width, textureRect.height);
            // Pixels per unit grows with the multiplier, so a texture loaded at half size (0.5,
            // 150 pixels per unit) gives the same world size.
            Sprite result = Sprite.Create(sourceTexture, rect, DEFAULT_SPRITE_PIVOT, PIXELS_TO_UNITS * _textureSizeMultiplier, 0, type);
            result.name = "Sprite_" + _textureIndex;
            return result;
        }
        F2ULogManager.F2ULog("Unity sprite cant be created because the texture atlas doesn't have a Texture2D", F2ULogManager.Type.Error, null);
        return null;
    }

    public Sprite GetUnitySprite(SpriteMeshType type)
    {
        Sprite sprite = null;
        switch (type)
        {
            case SpriteMeshType.FullRect:
                if (_fullRectSprite == null)
                {
                    _fullRectSprite = CreateUnitySprite(type);
                }
                sprite = _fullRectSprite;
                break;
            case SpriteMeshType.Tight:
                if (_tightSprite == null)
                {
                    _tightSprite = CreateUnitySprite(type);
                }
                sprite = _tightSprite;
                break;
            // Mesh types other than FullRect and Tight are logged and give null.
            default:
                F2ULogManager.F2ULog("Unknown sprite mesh type", F2ULogManager.Type.Error, null);
                break;
        }
        return sprite;
    }

    private List<Vector3> GetSpriteVertices()
    {
        List<Vector3> vertices = new List<Vector3>();

        float halfWidth = localSize.x / 2.0F;
        float halfHeight = localSize.y / 2.0F;

        // Rotating by 90 degrees swaps the extents: localSize (2, 1) gives a quad 1 wide and 2
        // tall. An unhandled direction leaves the list empty.
        if (isRotated90)
        {
            switch (_rotationDirection)
            {
                case F2UTextureAtlas.RotationDirection.Left:
                    vertices.Add(LEFT_ROTATION_90_TRANSFORM_MATRIX.MultiplyPoint3x4(new Vector3(-halfWidth, -halfHeight, 0)));
                    vertices.Add(LEFT_ROTATION_90_TRANSFORM_MATRIX.MultiplyPoint3x4(new Vector3(halfWidth, -halfHeight, 0)));
                    vertices.Add(LEFT_ROTATION_90_TRANSFORM_MATRIX.MultiplyPoint3x4(new Vector3(-halfWidth, halfHeight, 0)));
                    vertices.Add(LEFT_ROTATION_90_TRANSFORM_MATRIX.MultiplyPoint3x4(new Vector3(halfWidth, halfHeight, 0)));
                    break;
                case F2UTextureAtlas.RotationDirection.Right:
                    vertices.Add(RIGHT_ROTATION_90_TRANSFORM_MATRIX.MultiplyPoint3x4(new Vector3(-halfWidth, -halfHeight, 0)));
                    vertices.Add(RIGHT_ROTATION_90_TRANSFORM_MATRIX.MultiplyPoint3x4(new Vector3(halfWidth, -halfHeight, 0)));
                    vertices.Add(RIGHT_ROTATION_90_TRANSFORM_MATRIX.MultiplyPoint3x4(new Vector3(-halfWidth, halfHeight, 0)));
                    vertices.Add(RIGHT_ROTATION_90_TRANSFORM_MATRIX.MultiplyPoint3x4(new Vector3(halfWidth, halfHeight, 0)));
                    break;
            }
        }
        else
        {
            vertices.Add(new Vector3(-halfWidth, -halfHeight, 0));
            vertices.Add(new Vector3(halfWidth, -halfHeight, 0));
            vertices.Add(new Vector3(-halfWidth, halfHeight, 0));
            vertices.Add(new Vector3(halfWidth, halfHeight, 0));
        }

        return vertices;
    }

    public void Release()
    {
        if (_fullRectSprite != null)
        {
            // DestroyImmediate frees the sprite at once, and the fields are cleared so that a
            // later GetUnitySprite builds a new one.
            UnityEngine.Object.DestroyImmediate(_fullRectSprite);
            _fullRectSprite = null;
        }

        if (_tightSprite != null)
        {
            UnityEngine.Object.DestroyImmediate(_tightSprite);
            _tightSprite = null;
        }
    }
}
