/*
 * Builds F2UFont objects from binary bitmap font data: a three-byte 'BMF' tag, a version byte,
 * then blocks made of a type byte, a four-byte size and a body. The public entry points resolve
 * localized assets and the material, copy the material into the font, then read the blocks in
 * order. Each block loader fills font fields and scales pixel values to world units with
 * PIXEL_TO_WORLD_SIZE. The texture size from the common block is kept in static fields for the
 * chars block to turn pixel rectangles into UVs. For that reason the common block must come before
 * the chars block, and the stored size carries over between reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class F2UFontBinaryReader
{
    public const int CURRENT_BINARY_VERSION = 3;

    /// <summary>
    /// The default of 1 leaves UVs equal to pixel coordinates if chars are read before any common
    /// block.
    /// </summary>
    private static float _textureWidth = 1.0F;
    private static float _textureHeight = 1.0F;

    public static F2UFont ReadFont(TextAsset fontTextAsset, Material material = null)
    {
        // A non-null path means a localized font replaces both the binary file and the material
        // passed in.
        string localizedFontPath = F2ULocalizationManager.Instance.LocalizeFont(fontTextAsset.name);
        bool isLocalized = localizedFontPath != null;

        if (isLocalized)
        {
            fontTextAsset = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(localizedFontPath + ".bytes");
            material = F2UAssetsUtils.LoadAssetAtPath<Material>(localizedFontPath + ".mat");

            if (fontTextAsset == null || material == null)
            {
                F2ULogManager.F2ULog("Font file was not found at localized path = " + localizedFontPath + ". Localized font must have the material and binary file at the font path, please check that the material and binary file exist at the localization path.",
                    F2ULogManager.Type.Error,
                    null);
                // Both files must exist at the localized path; nothing falls back to the
                // unlocalized font.
                return null;
            }
        }

        F2UFont font = new F2UFont();
        font.IsLocalized = isLocalized;
        font.textAsset = fontTextAsset;

        // Example: a text asset named Arial gives FontsResourcesPath/Arial/Arial, and .mat is
        // appended below.
        string resourcesPath = F2UConstantsUtils.FontsResourcesPath + "/" + fontTextAsset.name + "/" + fontTextAsset.name;

        if (material == null)
        {
            material = F2UAssetsUtils.LoadAssetAtPath<Material>(resourcesPath + ".mat", false);
        }

        if (material != null)
        {
            if (material.mainTexture != null)
            {
                // Initialize must run first because the reader's error messages use font.Name,
                // which reads the copied material's name.
                font.Initialize(material);
                ReadFont(font, fontTextAsset);
                return font;
            }
            else
            {
                F2ULogManager.F2ULog("Material at path = '" + resourcesPath + "' doesn't have an assigned texture. All materials must have a texture, please check that the material has an assigned texture.",
                    F2ULogManager.Type.Error,
                    null);
            }
        }
        else
        {
            F2ULogManager.F2ULog("Font material wasn't found at path = " + resourcesPath + ". Font materials must exist, please check that the specified font material exists.", 
                F2ULogManager.Type.Error, 
                null);
        }

        return null;
    }

    private static void ReadFont(F2UFont font, TextAsset binaryFontTextAsset)
    {
        using (MemoryStream memoryStream = new MemoryStream(binaryFontTextAsset.bytes))
        {
            using (BinaryReader binaryReader = new BinaryReader(memoryStream))
            {
                ReadFont(font, binaryReader, font.Name);
            }
        }
    }

    /// <summary>
    /// This font has no material to take a name from, so its errors name the bytes.
    /// </summary>
    public static F2UFont ReadFont(byte[] fontBytes)
    {
        F2UFont font = new F2UFont();
        using (MemoryStream memoryStream = new MemoryStream(fontBytes))
        {
            using (BinaryReader binaryReader = new BinaryReader(memoryStream))
            {
                ReadFont(font, binaryReader, "fontBytes");
            }
        }
        // The returned font has no material, so its Name cannot be read until Initialize is
        // called.
        return font;
    }

    private static void ReadFont(F2UFont font, BinaryReader binaryReader, string fileName)
    {
        byte character1 = binaryReader.ReadByte();
        byte character2 = binaryReader.ReadByte();
        byte character3 = binaryReader.ReadByte();
        if (character1 == 'B' && character2 == 'M' && character3 == 'F')
        {
            byte version = binaryReader.ReadByte();
            // Any other version is logged, and the font is still returned, with no glyphs.
            if (version == CURRENT_BINARY_VERSION)
            {
                // Up to five blocks are read, in file order, until the stream ends; the kerning
                // block is left out of a font without kerning pairs.
                for (int i = 0; i < 5 && binaryReader.BaseStream.Position < binaryReader.BaseStream.Length; i++)
                {
                    ReadBlock(font, binaryReader);
                }
            }
            else
            {
                F2ULogManager.F2ULog("File = '" + fileName + "' has an unsupported file version = '" + version + "', the supported file version is '" + CURRENT_BINARY_VERSION + "'. Please reimport the font.", 
                    F2ULogManager.Type.Error,
                    null);
            }
        }
        else
        {
            F2ULogManager.F2ULog("File = '" + fileName + "' doesn't contain the correct Bitmap font format. Please reimport the font.", 
                F2ULogManager.Type.Error,
                null);
        }
    }

    private static void ReadBlock(F2UFont font, BinaryReader binaryReader)
    {
        byte blockType = binaryReader.ReadByte();
        // Only the chars and kerning loaders use blockSize; the other loaders read exactly their
        // own fields.
        int blockSize = binaryReader.ReadInt32();

        switch(blockType)
        {
            case (byte)BlockType.INFO_BLOCK:
                LoadInfoBlock(font, binaryReader);
                break;
            case (byte)BlockType.COMMON_BLOCK:
                LoadCommonBlock(font, binaryReader);
                break;
            case (byte)BlockType.PAGES_BLOCK:
                LoadPagesBlock(font, binaryReader);
                break;
            case (byte)BlockType.CHARS_BLOCK:
                LoadCharsBlock(font, binaryReader, blockSize);
                break;
            case (byte)BlockType.KERNING_BLOCK:
                LoadKerningBlock(font, binaryReader, blockSize);
                break;
        }
    }

    private static void LoadInfoBlock(F2UFont font, BinaryReader binaryReader)
    {
        font.bitmapFontSize = binaryReader.ReadInt16();
        
        // After the 16-bit size, the next twelve bytes are read and discarded, which places the
        // stream at the null-terminated font name.
        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadUInt16();

        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadByte();

        binaryReader.ReadByte();
        binaryReader.ReadByte();

        binaryReader.ReadByte();
        binaryReader.ReadByte();

        string completeFontName = F2UBinaryUtils.ReadNullTerminatedString(binaryReader);
        font.fontName = FixFontName(completeFontName);
    }

    private static void LoadCommonBlock(F2UFont font, BinaryReader binaryReader)
    {
        float lineHeightPx = binaryReader.ReadUInt16();
        UInt16 baseOffset = binaryReader.ReadUInt16();
        _textureWidth = binaryReader.ReadUInt16();
        _textureHeight = binaryReader.ReadUInt16();
        UInt16 pages = binaryReader.ReadUInt16();

        // Five trailing bytes are read only to reach the end of the block, making 15 bytes in all.
        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadByte();

        font.lineHeight = lineHeightPx * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE; 

        // A font with more than one page is only logged, and loading goes on.
        if(pages != 1)
        {
            F2ULogManager.F2ULog("Unsupported font pages = " + pages + ", please use fonts with 1 page.", F2ULogManager.Type.Error, null);
        }
    }

    private static void LoadPagesBlock(F2UFont font, BinaryReader binaryReader)
    {
        string sheetPageName = F2UBinaryUtils.ReadNullTerminatedString(binaryReader);
    }

    private static void LoadCharsBlock(F2UFont font, BinaryReader binaryReader, int blockSize)
    {
        font.Chars.Clear();
        // Each record is 20 bytes: a 4-byte ID, seven 2-byte fields and two single bytes. A
        // 200-byte block therefore holds 10 glyphs.
        int numCharBlocks = blockSize / 20;


        for(int i = 0; i < numCharBlocks; i++)
        {
            uint charID = binaryReader.ReadUInt32();

            float  x = binaryReader.ReadUInt16();
            float  y = binaryReader.ReadUInt16();
            float  width = binaryReader.ReadUInt16();
            float  height = binaryReader.ReadUInt16();
            float  xOffset = binaryReader.ReadInt16();
            float  yOffset = binaryReader.ReadInt16();
            float  xAdvance = binaryReader.ReadInt16();

            byte  page = binaryReader.ReadByte();
            binaryReader.ReadByte();

            F2UFontChar fontChar = new F2UFontChar();

            // Pixel y grows downward, so offsets are negated to make world y point up; p0 is the
            // top-left corner and p1 the bottom-right. Example: yOffset 4 and height 10 give y0 =
            // -4 and y1 = -14, each times PIXEL_TO_WORLD_SIZE.
            float letterX0 = xOffset * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
            float letterY0 = -yOffset * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
            float letterX1 = (xOffset + width) * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
            float letterY1 = (-yOffset - height) * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;

            fontChar.p0 = new Vector2(letterX0, letterY0);
            fontChar.p1 = new Vector2(letterX1, letterY1);

            // V is flipped because atlas y counts from the top row while UV v counts from the
            // bottom. Example: x 64, y 0 and a size of 16 by 32 on a 256 by 256 texture give uv0
            // (0.25, 1) and uv1 (0.3125, 0.875).
            float charUVX1 = x / _textureWidth;
            float charUVY1 = 1.0F - y / _textureHeight;
            float charUVX2 = (x + width) / _textureWidth;
            float charUVY2 = 1.0F - (y + height) / _textureHeight;
            fontChar.uv0 = new Vector2(charUVX1, charUVY1);
            fontChar.uv1 = new Vector2(charUVX2, charUVY2);
            fontChar.xAdvance = xAdvance * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;

            // IDs above 0xFFFF do not fit a char, so they are left out instead of overwriting
            // another entry.
            char codePoint = (char)charID;
            if (charID <= char.MaxValue)
            {
                // Indexing overwrites, so a repeated ID keeps its last record.
                font.Chars[codePoint] = fontChar;
            }
        }
    }

    private static void LoadKerningBlock(F2UFont font, BinaryReader binaryReader, int blockSize)
    {
        // Each pair record is 10 bytes: two 4-byte IDs and a signed 2-byte amount.
        int numKerningBlocks = blockSize / 10;

        // The table is cleared first, so reading kerning again replaces the old pairs rather than
        // merging with them.
        font.kerning.Clear();

        for(int i = 0; i < numKerningBlocks; i++)
        {
            uint character1 = binaryReader.ReadUInt32();
            uint character2 = binaryReader.ReadUInt32();
            short amount = binaryReader.ReadInt16();

            // Pairs with an ID above 0xFFFF are left out, as their characters are.
            if (character1 > char.MaxValue || character2 > char.MaxValue)
            {
                continue;
            }

            char firstChar = (char)character1;
            char secondChar = (char)character2;

            if (font.kerning.ContainsKey(firstChar) == false)
            {
                font.kerning.Add(firstChar, new Dictionary<char, float>());
            }

            // Add throws ArgumentException if the same pair appears twice in the block.
            font.kerning[firstChar].Add(secondChar, amount * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE);
        }
    }

    /// <summary>
    /// Strips underscores, hyphens and spaces, so 'Open Sans_Bold-Italic' becomes
    /// 'OpenSansBoldItalic'.
    /// </summary>
    public static string FixFontName(string fontName)
    {
        return fontName.Replace("_", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty);
    }
}
