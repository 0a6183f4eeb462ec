/*
 * Renders a sprite as a one-rectangle mesh built from the selected atlas frame. Initialization
 * creates the mesh and grabs the required components before the base class loads the atlas, so the
 * frame and color updates triggered by that load have a mesh to write to. Assigning an atlas also
 * points the renderer at the atlas's material, unless material updates are disabled. Each frame
 * change rewrites vertices and UVs, keeps the fixed triangle list and recolors every vertex.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class F2USprite : F2UBaseSprite
{
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    private Mesh _mesh;

    private F2USpriteBatcher _spriteBatcher;
    /// <summary>
    /// One color per rectangle vertex, reused on each color update instead of allocating a new
    /// array.
    /// </summary>
    private Color[] _meshColors = new Color[F2UTextureAtlasSprite.VERTICES_PER_RECTANGLE];

    public F2USprite()
    {
    }

    public Mesh Mesh
    {
        get
        {
            return _mesh;
        }
    }

    #region IF2USprite

    public override F2UTextureAtlas TextureAtlas
    {
        get
        {
            return base.TextureAtlas;
        }
        set
        {
            // The renderer material is set after the base setter, even when the atlas did not
            // change, so every sprite on one atlas draws with that atlas's single Material
            // instance.
            base.TextureAtlas = value;

            if (_textureAtlas != null  && !_isMaterialUpdateDisabled)
            {
                _meshRenderer.sharedMaterial = _textureAtlas.Material;
            }
        }
    }

    #endregion

    protected override void Initialize()
    {
        // The mesh must exist before base.Initialize, because loading the atlas there ends in
        // UpdateTextureAtlasSprite and UpdateColor, which write to _mesh.
        InitializeMesh();
        base.Initialize();
    }

    private void InitializeMesh()
    {
        _meshFilter = GetComponent<MeshFilter>();
        _meshRenderer = GetComponent<MeshRenderer>();

        _meshRenderer.castShadows = false;
        _meshRenderer.receiveShadows = false;

        // Each sprite owns a fresh Mesh; assigning it through MeshFilter.mesh gives this component
        // its own geometry instead of a shared asset.
        _mesh = new Mesh();
        _meshFilter.mesh = _mesh;
    }

    protected override void UpdateTextureAtlasSprite()
    {
        base.UpdateTextureAtlasSprite();

        if (_textureAtlas != null)
        {
            // An out-of-range index logs an error and leaves the previously selected frame and
            // mesh unchanged.
            if (_textureAtlasIndex >= 0 && _textureAtlasIndex < _textureAtlas.Sprites.Count)
            {
                _textureAtlasSprite = _textureAtlas.Sprites[_textureAtlasIndex];

                // Vertices are assigned before the colors in UpdateColor, so the per-vertex color
                // array matches the vertex count.
                _mesh.vertices = _textureAtlasSprite.vertices;
                _mesh.uv = _textureAtlasSprite.uvs;
                if (_mesh.triangles.Length != F2UTextureAtlasSprite.VERTEX_INDEXES.Length) //Only change the triangles if they are different (because it generates garbage)
                {
                    _mesh.triangles = F2UTextureAtlasSprite.VERTEX_INDEXES;
                }

                UpdateColor();
                _mesh.RecalculateBounds();
            }
            else
            {
                F2ULogManager.F2ULog("Sprite = '" + F2UUIUtils.GetHierarchyPath(transform) + "' is accessing to an invalid texture index, texture = '" + _textureAtlas.Name + "', texture index = " + _textureAtlasIndex + ". The texture atlas must have the specified index, please check the texture atlas has the sprite index.", F2ULogManager.Type.Error, gameObject);
            }
        }
    }

    #region IF2USprite

    public override Vector3 GetLocalSize()
    {
        return base.GetLocalSize();
    }

    #endregion

    /// <summary>
    /// Writes the color from GetColor to all four vertices; without an atlas the mesh has no
    /// geometry yet and is left untouched.
    /// </summary>
    protected override void UpdateColor()
    {
        base.UpdateColor();

        if (_textureAtlas != null)
        {
            Color newColor = GetColor();

            for (int i = 0; i < _meshColors.Length; i++)
            {
                _meshColors[i] = newColor;
            }

            _mesh.colors = _meshColors;
        }
    }
}
