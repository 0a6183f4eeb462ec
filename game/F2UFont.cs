/*
 * Wraps either a bitmap font read from a binary file or a Unity dynamic font as one glyph source:
 * a map from character to F2UFontChar quads, a kerning table, a line height and a render material.
 * A bitmap font is built empty. Initialize copies its material, and F2UFontBinaryReader then fills
 * it. A dynamic font is built from a Unity Font and refilled by UpdateDynamicFont for each text.
 * Release undoes either setup and drops the font from F2UFontManager's caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class F2UFont : F2UReferencedObject
{
    /// <summary>
    /// Maps a first character to the characters that may follow it and their horizontal offset in
    /// world units.
    /// </summary>
    public Dictionary<char, Dictionary<char, float>> kerning = new Dictionary<char, Dictionary<char, float>>();
    public Texture texture;
    public float lineHeight;
    public TextAsset textAsset;
    public Font dynamicFont;
    public string fontName;
    public int bitmapFontSize;

    private Dictionary<char, F2UFontChar> _chars = new Dictionary<char, F2UFontChar>();
    private Material _sourceMaterial;
    private Material _material;
    private bool _isLocalized = false;
    private FontType _fontType;

    public enum FontType
    {
        BitmapFont,
        DynamicFont
    }

    /// <summary>
    /// Leaves Type at BitmapFont, the enum's zero value; the reader fills in everything else.
    /// </summary>
    public F2UFont()
    {
        
    }

    public F2UFont(Font font)
    {
        _fontType = FontType.DynamicFont;
        dynamicFont = font;
        fontName = dynamicFont.name.Replace(" ", string.Empty);
        _material = F2UUIUtils.CreateDynamicFontMaterial(font.material.mainTexture);
        // Unity calls this when it rebuilds the font texture, and the call is forwarded to
        // OnDynamicFontRebuilt.
        dynamicFont.textureRebuildCallback = OnDynamicFontTextureRebuilt;
    }

    public override string Name
    {
        get { return _material.name; }
    }

    public Dictionary<char, F2UFontChar> Chars
    {
        get { return _chars; }
    }

    public Material SourceMaterial
    {
        get { return _sourceMaterial; }
    }

    public Material Material
    {
        get { return _material; }
    }

    public bool IsLocalized
    {
        get { return _isLocalized; }
        set { _isLocalized = value; }
    }

    public FontType Type
    {
        get { return _fontType; }
    }

    /// <summary>
    /// Works on a copy so the shared material asset is left untouched; DontSaveInEditor keeps the
    /// copy from being saved in the editor.
    /// </summary>
    public void Initialize(Material material)
    {
        _sourceMaterial = material;
        _material = new Material(material);
        _material.hideFlags = HideFlags.DontSaveInEditor;
    }

    public Action<F2UFont> OnDynamicFontRebuilt;

    private void OnDynamicFontTextureRebuilt()
    {
        if (OnDynamicFontRebuilt != null) 
        {
            OnDynamicFontRebuilt(this);
        }
    }

    protected override void Release()
    {
        base.Release();

        F2UFontManager.Instance.RemoveFont(this);

        // Only bitmap fonts pass through Initialize, so a set source material marks the texture as
        // theirs to unload.
        if (_sourceMaterial != null)
        {
            Resources.UnloadAsset(_material.mainTexture);
            _material.mainTexture = null;
            UnityEngine.Object.DestroyImmediate(_material, true);
            _material = null;
            _sourceMaterial = null;
        }
        else if (_material != null)
        {
            // A dynamic font's material was made here; its texture belongs to the Unity font.
            UnityEngine.Object.DestroyImmediate(_material, true);
            _material = null;
        }

        if (dynamicFont != null)
        {
            // Unhooked so that a later texture rebuild no longer calls into the released font.
            dynamicFont.textureRebuildCallback = null;
        }
    }

    public void UpdateDynamicFont(string text, int size, FontStyle style)
    {
        if (Type == FontType.DynamicFont)
        {
            lineHeight = size * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
            // Glyphs are requested into the texture first because GetCharacterInfo only finds
            // characters already in it.
            dynamicFont.RequestCharactersInTexture(text, size, style);
            // The map is rebuilt from scratch, so only the characters of the latest text stay
            // available.
            _chars.Clear();
            List<F2UFontChar> chars = new List<F2UFontChar>();

            // This collects the highest p0.y; all glyphs are then shifted down by it so the tallest
            // top sits at zero.
            float highestTop = float.MinValue;
            for(int i = 0; i < text.Length; i++)
            {
                char character = text[i];
                CharacterInfo charInfo;
                if ((_chars.ContainsKey(character) == false) &&
                    (dynamicFont.GetCharacterInfo(character, out charInfo, size, style)))
                {
                    F2UFontChar fontChar = new F2UFontChar(charInfo);
                    _chars.Add(character, fontChar);
                    chars.Add(fontChar);
                    highestTop = Mathf.Max(highestTop, fontChar.p0.y);
                }
            }

            // Example: tops of 0.1 and 0.3 give an offset of -0.3, which moves them to -0.2 and 0.
            // Empty text leaves no glyphs to shift.
            highestTop *= -1;
            for(int i = 0; i < chars.Count; i++)
            {
                F2UFontChar f2uFontChar = chars[i];
                f2uFontChar.p0.y += highestTop;
                f2uFontChar.p1.y += highestTop;
            }
        }
    }

    /// <summary>
    /// Returns null for a character that is not in the map, such as one missing from the last
    /// dynamic text.
    /// </summary>
    public F2UFontChar GetFontChar(char character)
    {
        if (_chars.ContainsKey(character))
        {
            return _chars[character];
        }
        else
        {
            return null;
        }
    }
}
