/*
 * Lazily created singleton that hands out shared texture atlases. Atlases are cached twice: by
 * their source material and by their text asset. Lookups from a binary go through the text-asset
 * cache and parse on a miss, while lookups from a plain material build a one-frame atlas on a
 * miss. Both add new atlases to both caches, and an atlas removes its own entries when released.
 * Cached atlases carry no reference here; CacheTexture and UncacheTexture let callers pin one
 * explicitly.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class F2UTextureAtlasManager
{
    private static F2UTextureAtlasManager _instance = null;
    public static F2UTextureAtlasManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = new F2UTextureAtlasManager();
            return _instance;
        }
    }

    private Dictionary<Material, F2UTextureAtlas> _texturesCacheBySourceMaterial = new Dictionary<Material, F2UTextureAtlas>();
    private Dictionary<TextAsset, F2UTextureAtlas> _texturesCacheByTextAsset = new Dictionary<TextAsset, F2UTextureAtlas>();

    public F2UTextureAtlasManager()
    {
    }

    /// <summary>
    /// A failed read returns null and is not cached, so the next call tries to parse again.
    /// </summary>
    public F2UTextureAtlas GetTextureAtlasFromTextAsset(TextAsset textureAsset, Material material = null)
    {
        if (textureAsset != null)
        {
            F2UTextureAtlas cachedAtlas = FindCachedTextureAtlas(textureAsset);

            if(cachedAtlas != null)
            {
                return cachedAtlas;
            }

            F2UTextureAtlas textureAtlas = F2UTextureAtlasBinaryReader.ReadTexture(textureAsset, material);
            AddTextureAtlasToCache(textureAtlas);

            return textureAtlas;
        }
        else
        {
            F2ULogManager.F2ULog("Error: Texture asset is null", F2ULogManager.Type.Error, null);
            return null;
        }
    }

    /// <summary>
    /// Returns null for a null material instead of querying the dictionary.
    /// </summary>
    private F2UTextureAtlas FindCachedTextureAtlas(Material material)
    {
        if (material != null && _texturesCacheBySourceMaterial.ContainsKey(material))
        {
            return _texturesCacheBySourceMaterial[material];
        }

        return null;
    }

    private F2UTextureAtlas FindCachedTextureAtlas(TextAsset textureAsset)
    {
        // The key is first passed through the localization manager, since atlases read from a
        // localized binary are stored under that localized text asset.
        textureAsset = F2ULocalizationManager.Instance.LocalizeTexture(textureAsset);

        if (_texturesCacheByTextAsset.ContainsKey(textureAsset))
        {
            return _texturesCacheByTextAsset[textureAsset];
        }

        return null;
    }
    
    private void AddTextureAtlasToCache(F2UTextureAtlas textureAtlas)
    {
        if (textureAtlas != null)
        {
            // On a duplicate key the first atlas stays cached and only a warning is logged.
            if (!_texturesCacheBySourceMaterial.ContainsKey(textureAtlas.SourceMaterial))
            {
                _texturesCacheBySourceMaterial.Add(textureAtlas.SourceMaterial, textureAtlas);
            }
            else
            {
                F2ULogManager.F2ULog("Adding texture already cached, name = " + textureAtlas.Name, F2ULogManager.Type.Warning, null);
            }

            if (textureAtlas.TextAsset != null)
            {
                if (!_texturesCacheByTextAsset.ContainsKey(textureAtlas.TextAsset))
                {
                    _texturesCacheByTextAsset.Add(textureAtlas.TextAsset, textureAtlas);
                }
                else
                {
                    F2ULogManager.F2ULog("Adding texture already cached, name = " + textureAtlas.Name, F2ULogManager.Type.Warning, null);
                }
            }
        }
    }
    
    private void RemoveTextureFromCache(F2UTextureAtlas textureAtlas)
    {
        // Removes only this atlas's own entries, so another atlas cached under the same key stays.
        if (FindCachedTextureAtlas(textureAtlas.SourceMaterial) == textureAtlas)
        {
            _texturesCacheBySourceMaterial.Remove(textureAtlas.SourceMaterial);
        }

        if(textureAtlas.TextAsset != null && _texturesCacheByTextAsset.ContainsKey(textureAtlas.TextAsset) && _texturesCacheByTextAsset[textureAtlas.TextAsset] == textureAtlas)
        {
            _texturesCacheByTextAsset.Remove(textureAtlas.TextAsset);
        }
    }
    
    /// <summary>
    /// On a miss, wraps the material's whole texture as an atlas with one untrimmed frame. The
    /// multiplier is 1 because the texture's own height is passed as the height; for example, a
    /// 512x256 texture gives the frame (0, 0, 512, 256) and 256 / 256 = 1.
    /// </summary>
    public F2UTextureAtlas GetTextureFromMaterial(Material material, bool isTextureFromResources)
    {
        if (material != null)
        {
            if (material.mainTexture != null)
            {
                F2UTextureAtlas cachedAtlas = FindCachedTextureAtlas(material);

                if (cachedAtlas != null)
                {
                    return cachedAtlas;
                }

                F2UTextureAtlas newTextureAtlas = new F2UTextureAtlas();
                newTextureAtlas.Initialize(material, material.mainTexture.width, material.mainTexture.height);
                newTextureAtlas.IsTextureFromResources = isTextureFromResources;

                F2UTextureAtlasSprite atlasSprite = new F2UTextureAtlasSprite(new Rect(0, 0, material.mainTexture.width, material.mainTexture.height), false);
                newTextureAtlas.AddSprite(atlasSprite);
                
                AddTextureAtlasToCache(newTextureAtlas);

                return newTextureAtlas;
            }
            else
            {
                F2ULogManager.F2ULog("Texture material = '" + material.name + "' doesn't contain an assigned texture. Texture materials must have an assigned texture, please assign a texture to the material.", F2ULogManager.Type.Error, null);
                return null;
            }
        }
        else
        {
            F2ULogManager.F2ULog("Texture material is null", F2ULogManager.Type.Error, null);
            return null;
        }
    }

    /// <summary>
    /// Called from the atlas's Release so that later lookups miss and reload the asset.
    /// </summary>
    public void RemoveTexture(F2UTextureAtlas texture)
    {
        RemoveTextureFromCache(texture);
    }

    /// <summary>
    /// Adds a reference so the atlas outlives the sprites using it; each call needs a matching
    /// UncacheTexture.
    /// </summary>
    public void CacheTexture(F2UTextureAtlas textureAtlas)
    {
        textureAtlas.AddReference();
    }

    public void UncacheTexture(F2UTextureAtlas textureAtlas)
    {
        textureAtlas.RemoveReference();
    }
}
