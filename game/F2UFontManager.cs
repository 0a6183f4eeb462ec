/*
 * Hands out shared F2UFont instances from a lazily created singleton. It keeps one cache keyed by
 * binary font asset and one keyed by Unity font. A miss in either cache builds the font, through
 * F2UFontBinaryReader or the dynamic-font constructor, and stores it. F2UFont.Release calls
 * RemoveFont to drop it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class F2UFontManager
{
    private static F2UFontManager _instance = null;
    public static F2UFontManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new F2UFontManager();
            }

            return _instance;
        }
    }

    private Dictionary<TextAsset, F2UFont> _bitmapFontsCache = new Dictionary<TextAsset, F2UFont>();
    public Dictionary<TextAsset, F2UFont> Fonts
    {
        get { return _bitmapFontsCache; }
    }

    private Dictionary<Font, F2UFont> _dynamicFontsCache = new Dictionary<Font, F2UFont>();

    public F2UFontManager()
    {

    }

    /// <summary>
    /// A failed read returns null and is not cached, so the next call tries to read the asset
    /// again.
    /// </summary>
    public F2UFont GetFontFromFontAsset(TextAsset fontAsset, Material material = null)
    {
        if (fontAsset != null)
        {
            F2UFont cachedFont = FindCachedFont(fontAsset);
            if (cachedFont != null)
            {
                return cachedFont;
            }
            
            F2UFont font = F2UFontBinaryReader.ReadFont(fontAsset, material);
            if (font != null)
            {
                AddFontToCache(font);
            }

            return font;
        }
        else
        {
            F2ULogManager.F2ULog("Font asset is null", F2ULogManager.Type.Error, null);
        }
        return null;
    }

    public F2UFont GetFontFromUnityFont(Font unityFont)
    {
        if (unityFont != null)
        {
            // Dynamic fonts are keyed by the Unity Font itself, with no localization step.
            F2UFont cachedFont = FindCachedUnityFont(unityFont);
            if (cachedFont != null)
            {
                return cachedFont;
            }

            F2UFont font = new F2UFont(unityFont);
            AddUnityFontToCache(font);

            return font;
        }
        else
        {
            F2ULogManager.F2ULog("Font asset is null", F2ULogManager.Type.Error, null);
        }
        return null;
    }

    private F2UFont FindCachedUnityFont(Font font)
    {
        if (_dynamicFontsCache.ContainsKey(font))
        {
            return _dynamicFontsCache[font];
        }

        return null;
    }
    
    private F2UFont FindCachedFont(TextAsset fontAsset)
    {
        // The lookup uses whatever asset LocalizeFont returns, not the asset passed in.
        fontAsset = F2ULocalizationManager.Instance.LocalizeFont(fontAsset);
        if (_bitmapFontsCache.ContainsKey(fontAsset))
        {
            return _bitmapFontsCache[fontAsset];
        }

        return null;
    }

    private void AddFontToCache(F2UFont font)
    {
        // The key is font.textAsset, which ReadFont sets to the localized binary when the font is
        // localized.
        if (_bitmapFontsCache.ContainsKey(font.textAsset) == false)
        {
            _bitmapFontsCache.Add(font.textAsset, font);
        }
        else
        {
            F2ULogManager.F2ULog("Adding font already cached", F2ULogManager.Type.Error, null);
        }
    }

    private void AddUnityFontToCache(F2UFont font)
    {
        if (_dynamicFontsCache.ContainsKey(font.dynamicFont) == false)
        {
            _dynamicFontsCache.Add(font.dynamicFont, font);
        }
        else
        {
            F2ULogManager.F2ULog("Adding font already cached", F2ULogManager.Type.Error, null);
        }
    }

    /// <summary>
    /// A font's Type decides which cache it is removed from; removing a font that is not cached
    /// does nothing.
    /// </summary>
    public void RemoveFont(F2UFont font)
    {
        if (font.Type == F2UFont.FontType.BitmapFont)
        {
            _bitmapFontsCache.Remove(font.textAsset);
        }

        if (font.Type == F2UFont.FontType.DynamicFont)
        {
            _dynamicFontsCache.Remove(font.dynamicFont);
        }
    }

    /// <summary>
    /// Only forwards to the reference methods inherited from the base class; the count itself is
    /// not kept here.
    /// </summary>
    public void CacheFont(F2UFont font)
    {
        font.AddReference();
    }

    public void UncacheFont(F2UFont font)
    {
        font.RemoveReference();
    }
}
