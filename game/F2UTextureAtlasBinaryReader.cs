/*
 * Parses an atlas binary into an F2UTextureAtlas. The public overload wraps the asset's bytes in a
 * reader. The private one first lets the localization manager redirect to localized binary and
 * material assets. The layout is checked in order: a magic byte, three signature bytes and an
 * exact version. Then come the rotation, width, height, frame count, one rectangle and trimmed
 * flag per frame, and two strings that locate the default material. The atlas is initialized only
 * once a material with a texture is found. Every failure logs an error and returns null.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Resources;
using System.Collections.Generic;

using UnityEngine;

public class F2UTextureAtlasBinaryReader
{
    /// <summary>
    /// Scale from pixels to world units; for example, 100 pixels become 0.334 units.
    /// </summary>
    public const float PIXEL_TO_WORLD_SIZE = 0.00334f;
    /// <summary>
    /// Only this exact version is accepted; older or newer files are rejected rather than
    /// converted.
    /// </summary>
    public const int CURRENT_BINARY_VERSION = 5;

    public static F2UTextureAtlas ReadTexture(TextAsset atlasTextAsset, Material material = null)
    {
        using (MemoryStream stream = new MemoryStream(atlasTextAsset.bytes))
        {
            using (BinaryReader binaryReader = new BinaryReader(stream))
            {
                return ReadTexture(binaryReader, atlasTextAsset, material);
            }
        }
    }

    private static F2UTextureAtlas ReadTexture(BinaryReader binaryReader, TextAsset atlasTextAsset, Material material)
    {
        // A localized path swaps in both the binary and the material; the frames are then read
        // from the localized bytes instead of the base-language reader passed in.
        var localizedAssetPath = F2ULocalizationManager.Instance.LocalizeTexture(atlasTextAsset.name);
        var isLocalized = localizedAssetPath != null;

        if (isLocalized)
        {
            atlasTextAsset = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(localizedAssetPath + ".bytes", true);
            material = F2UAssetsUtils.LoadAssetAtPath<Material>(localizedAssetPath + ".mat", true);

            if (atlasTextAsset == null || material == null)
            {
                F2ULogManager.F2ULog("Texture atlas file was not found at localized path = " + localizedAssetPath + ". Localized Texture Atlas must have the material and binary file at the localization path, please check that the material and binary file exist at the localization path.", F2ULogManager.Type.Error, null);
                return null;
            }

            binaryReader = new BinaryReader(new MemoryStream(atlasTextAsset.bytes));
        }

        F2UTextureAtlas atlas = new F2UTextureAtlas();
        atlas.IsLocalized = isLocalized;
        // Always marked as coming from Resources, so releasing the atlas unloads its texture
        // instead of destroying it.
        atlas.IsTextureFromResources = true;
        atlas.TextAsset = atlasTextAsset;

        byte firstByte = binaryReader.ReadByte();
        if (firstByte == F2UBinaryUtils.MAGIC_BINARY_BYTE)
        {
            byte secondByte = binaryReader.ReadByte();
            byte thirdByte = binaryReader.ReadByte();
            byte fourthByte = binaryReader.ReadByte();

            if (secondByte == 70 && thirdByte == 80 && fourthByte == 84)
            {
                int version = binaryReader.ReadInt32();

                if (version == CURRENT_BINARY_VERSION)
                {
                    atlas.Rotation = (F2UTextureAtlas.RotationDirection)binaryReader.ReadInt32();

                    int width = binaryReader.ReadInt32();
                    int height = binaryReader.ReadInt32();
                    int numFrames = binaryReader.ReadInt32();
                    // Frames are collected first because AddSprite needs the atlas initialized,
                    // and that needs a material, whose path is stored after the frames.
                    List<F2UTextureAtlasSprite> sprites = new List<F2UTextureAtlasSprite>();

                    for (int i = 0; i < numFrames; i++)
                    {
                        Rect frame = ReadFrame(atlas, binaryReader);
                        bool isTrimmed = binaryReader.ReadBoolean();

                        F2UTextureAtlasSprite sprite = new F2UTextureAtlasSprite(frame, isTrimmed);
                        sprites.Add(sprite);
                    }

                    // BinaryReader strings are length-prefixed, and they must be read in this
                    // order after the frame list.
                    string atlasPath = binaryReader.ReadString();
                    string materialName = binaryReader.ReadString();

                    string materialPath = F2UConstantsUtils.TexturesResourcesPath + "/" + atlasPath + "/" + materialName;

                    // A material passed in by the caller, or the localized one, wins over the path
                    // stored in the file.
                    if (material == null)
                    {
                        material = F2UAssetsUtils.LoadAssetAtPath<Material>(materialPath + ".mat", false);
                    }

                    if (material != null)
                    {
                        if (material.mainTexture != null)
                        {
                            CheckTextureSettings(material);
        
                            // The width and height from the header set the size multiplier against
                            // the material's real texture.
                            atlas.Initialize(material, width, height);
        
                            for (int i = 0; i < sprites.Count; i++)
                            {
                                atlas.AddSprite(sprites[i]);
                            }
        
                            return atlas;
                        }
                        else
                        {
                            F2ULogManager.F2ULog("Material at path = '" + materialPath + "' doesn't have an assigned texture. All materials must have a texture, please check that the material has an assigned texture.", F2ULogManager.Type.Error, null);
                        }
                    }
                    else
                    {
                        F2ULogManager.F2ULog("Material wasn't found at path = " + materialPath + ". All materials assigned must exist, please check that the specified material exists.", F2ULogManager.Type.Error, null);
                    }
                }
                else
                {
                    F2ULogManager.F2ULog("File = '" + atlasTextAsset.name + "' has an unsupported binary version = '" + version + "', the supported binary version is '" + CURRENT_BINARY_VERSION + "'. Please reimport the XFL in order to fix this issue.", F2ULogManager.Type.Error, null);
                }
            }
            else
            {
                F2ULogManager.F2ULog("File = '" + atlasTextAsset.name + "' doesn't contain the correct Fair Play Texture format. Please reimport the XFL in order to fix this issue.", F2ULogManager.Type.Error, null);
            }
        }
        else
        {
            F2ULogManager.F2ULog("File = '" + atlasTextAsset.name + "' is not a correct binary format, Please reimport the XFL in order to fix this issue.", F2ULogManager.Type.Error, null);
        }

        return null;
    }

    private static void CheckTextureSettings(Material material)
    {
    }

    /// <summary>
    /// Reads one frame as four consecutive Int32 values, x, y, width and height, 16 bytes in all.
    /// </summary>
    public static Rect ReadFrame(F2UTextureAtlas texture, BinaryReader binaryReader)
    {
        int x = binaryReader.ReadInt32();
        int y = binaryReader.ReadInt32();
        int width = binaryReader.ReadInt32();
        int height = binaryReader.ReadInt32();

        return new Rect(x, y, width, height);
    }

    /// <summary>
    /// Scales both axes by PIXEL_TO_WORLD_SIZE; for example, (100, 200) becomes (0.334, 0.668).
    /// </summary>
    public static Vector2 PixelsPositionToWorldPosition(Vector2 screenPosition)
    {
        return new Vector2(screenPosition.x * PIXEL_TO_WORLD_SIZE, screenPosition.y * PIXEL_TO_WORLD_SIZE);
    }
}
