/*
 * Reads a binary text description from an asset and copies its layout and font settings into an
 * F2UText. ReadTextFromPath loads the asset and hands it to the TextAsset overload, which wraps
 * the bytes in a stream and passes a reader to the parsing overload. The parser checks a header in
 * this order: one magic byte, the letters F, P and S, then an Int32 version. It then reads layout
 * fields and two strings in a fixed order and scales pixel sizes to world units. When the text has
 * no font, it looks one up by name; otherwise it only warns about a mismatch. A header or version
 * failure is logged as an error, and the text is left unchanged.
 */
using UnityEngine;

public sealed class F2UTextBinaryReader
{
    /// <summary>
    /// Only a version that equals this value is read. Any other value, lower or higher, takes the
    /// error branch.
    /// </summary>
    public const int CURRENT_BINARY_VERSION = 1;

    public static void ReadTextFromPath(F2UText text, string textPath)
    {
        // The ".bytes" suffix is added here, so textPath is given without an extension. If no
        // asset is found, nothing is logged and the text keeps its current values.
        TextAsset textAssetBinary = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(textPath + ".bytes", false);
        
        if (textAssetBinary != null)
        {
            ReadText(text, textAssetBinary);
        }
    }

    private static void ReadText(F2UText text, TextAsset textAssetBinary)
    {
        // The nested using blocks dispose the reader and the stream even when a truncated file
        // makes a Read call throw EndOfStreamException.
        using (System.IO.MemoryStream memory = new System.IO.MemoryStream(textAssetBinary.bytes))
        {
            using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(memory))
            {
                // The asset name is used only to identify the file in error messages.
                ReadText(text, binaryReader, textAssetBinary.name);
            }
        }
    }

    private static void ReadText(F2UText text, System.IO.BinaryReader binaryReader, string fileName)
    {
        byte firstByte = binaryReader.ReadByte();

        if (firstByte == F2UBinaryUtils.MAGIC_BINARY_BYTE)
        {
            byte F = binaryReader.ReadByte();
            byte P = binaryReader.ReadByte();
            byte S = binaryReader.ReadByte();

            // Each byte is compared with a char literal, so both sides are promoted to int and the
            // ASCII codes of 'F', 'P' and 'S' are matched.
            if (F == 'F' && P == 'P' && S == 'S')
            {
                int binaryVersion = binaryReader.ReadInt32();
                if (binaryVersion == CURRENT_BINARY_VERSION)
                {
                    // These reads must stay in exactly this order and width to stay aligned with
                    // the stream. Removing or reordering any of them shifts every field that
                    // follows.
                    int styleIndex = binaryReader.ReadInt32();
                    float width = binaryReader.ReadSingle();
                    float height = binaryReader.ReadSingle();
                    int lineType = binaryReader.ReadInt32();
                    int alignment = binaryReader.ReadInt32();
                    float letterSpacing = binaryReader.ReadSingle();
                    float lineSpacing = binaryReader.ReadSingle();
                    float indent = binaryReader.ReadSingle();
                    float marginLeft = binaryReader.ReadSingle();
                    float marginRight = binaryReader.ReadSingle();
                    float marginTop = binaryReader.ReadSingle();
                    float marginBottom = binaryReader.ReadSingle();
                    // BinaryReader.ReadString reads a length-prefixed string, so the font name
                    // starts right after the text's encoded bytes.
                    string text_str = binaryReader.ReadString();
                    string font = binaryReader.ReadString();
                    // fname keeps the raw name, which is used for the dynamic font folder and the
                    // dynamic font comparison. The name returned by FixFontName only forms the
                    // bitmap font key.
                    string fname = font;
                    font = F2UFontBinaryReader.FixFontName(font);
                    // A lineType of 2 or 3 switches overflow to NewLine. Any other value keeps the
                    // text's current overflow.
                    text.Overflow = GetTextOverFlow(lineType, text.Overflow);
                    // Width, height, letter spacing and line spacing are stored in pixels, so a
                    // width of 200 becomes 200 * PIXEL_TO_WORLD_SIZE in world units.
                    text.Size = new Vector2(width * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE, height * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE);
                    text.LetterSpacing = letterSpacing * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
                    text.LineSpacing = lineSpacing * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
                    text.Text = text_str;
                    // The indent field carries the font size. For example, font "Arial" with
                    // indent 24 gives the key "Arial_24", and DynamicFontSize is set to 24.
                    string fontTextAssetNameInBinary = font + "_" + indent;
                    text.DynamicFontSize = Mathf.RoundToInt(indent);
                    if (text.Font == null)
                    {
                        // The bitmap font asset sits in a folder named by the key and has the same
                        // file name, for example FontsResourcesPath + "/Arial_24/Arial_24".
                        string fpFontTextAssetPath = F2UConstantsUtils.FontsResourcesPath + "/" + fontTextAssetNameInBinary + "/" + fontTextAssetNameInBinary;
                        TextAsset fpFontTextAsset = F2UAssetsUtils.LoadAssetAtPath<TextAsset>(fpFontTextAssetPath + ".bytes", false);
                        string dynamicFontPath = F2UConstantsUtils.FontsResourcesPath + "/" + fname;
                        // The dynamic font is looked up under the raw font name, and only the
                        // first Font found is used.
                        Font[] fonts = F2UAssetsUtils.LoadAllAssetsAtPath<Font>(dynamicFontPath, false);
                        Font font_ = null;

                        if (fonts.Length > 0)
                        {
                            font_ = fonts[0];
                        }

                        // The bitmap font asset is assigned whenever it exists, whether or not a
                        // dynamic font was also found.
                        if (fpFontTextAsset != null)
                        {
                            text.FontTextAsset = fpFontTextAsset;
                           
                        }

                        if (font_ != null)
                        {
                            // FontType becomes DynamicFont only when no bitmap asset was found;
                            // when both exist, the current FontType is kept. Either way the color
                            // is reset to white and the dynamic font is attached.
                            text.FontType = (fpFontTextAsset == null) ? F2UFont.FontType.DynamicFont : text.FontType;                          
                            text.Color = Color.white;                            
                            text.DynamicFont = font_;
                        }
                        else if (text.Font == null)
                        {
                            // text.Font is checked again here, after FontTextAsset may have been
                            // assigned. The warning is logged only if no dynamic font was found
                            // and the text still has no font.
                            F2ULogManager.F2ULog("Font wasn't found neither at paths = '" + fpFontTextAssetPath + "' and '" + dynamicFontPath + "'" +
                                " for text = '" + F2UUIUtils.GetHierarchyPath(text.transform) + "', please import the font or assign the correct font binary to fix the issue.", F2ULogManager.Type.Warning, text.gameObject);
                        }
                    }
                    else if (text.Font.fontName + "_" + indent != fontTextAssetNameInBinary && text.Font.Type == F2UFont.FontType.BitmapFont || (text.Font.fontName != fname && text.Font.Type == F2UFont.FontType.DynamicFont))
                    {
                        // An already assigned font is never replaced. Because && binds tighter
                        // than ||, this warns when a bitmap font's "name_indent" differs from the
                        // key, or when a dynamic font's name differs from the raw name.
                        F2ULogManager.F2ULog("The text = '" + F2UUIUtils.GetHierarchyPath(text.transform) + "' has a different font assigned. The assigned font in binary/xfl is: '" + fontTextAssetNameInBinary + "'", F2ULogManager.Type.Warning, text.gameObject);
                    }
                }
                else
                {
                    // An unsupported version is reported together with the expected one, and
                    // nothing after the version field is read.
                    F2ULogManager.F2ULog("File = '" + fileName + "' has an unsupported binary version = " + binaryVersion +
                                                              ", the supported binary version is '" + CURRENT_BINARY_VERSION + "'. Please reimport the animation.", F2ULogManager.Type.Error, text.gameObject);
                }
            }
            else
            {
                F2ULogManager.F2ULog("File = '" + fileName + "' doesn't contain the correct Fair Play Text format. Please reimport the animation", F2ULogManager.Type.Error, text.gameObject);
            }
        }
        else
        {
            F2ULogManager.F2ULog("File = '" + fileName + "' is not a correct binary format. Please reimport the animation.", F2ULogManager.Type.Error, text.gameObject);
        }
    }

    /// <summary>
    /// Maps alignment 0, 1 and 2 to middle-left, middle-center and middle-right. Any other value
    /// returns the given default.
    /// </summary>
    private static TextAnchor GetTextAnchor(int alignment, TextAnchor defaultTextAnchor)
    {
        if (alignment == 0)
        {
            return TextAnchor.MiddleLeft;
        }
        else if (alignment == 1)
        {
            return TextAnchor.MiddleCenter;
        }
        else if (alignment == 2)
        {
            return TextAnchor.MiddleRight;
        }
        return defaultTextAnchor;
    }

    private static F2UText.OverflowType GetTextOverFlow(int lineType, F2UText.OverflowType defaultOverflow)
    {
        if (lineType == 2 || lineType == 3)
        {
            return F2UText.OverflowType.NewLine;
        }
        return defaultOverflow;
    }
}
