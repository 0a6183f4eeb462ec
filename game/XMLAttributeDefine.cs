/// <summary>
/// Style sheet attribute names read by F2UText, named like the other style readers' attributes.
/// </summary>
public static class XMLAttributeDefine
{
    public const string LETTER_SPACING = "letterSpacing";
    public const string LINE_SPACING = "lineSpacing";
    public const string COLOR = "color";
    public const string USE_COLOR_GRADIENT = "useColorGradient";
    public const string BOTTOM_GRADIENT_COLOR = "bottomGradientColor";
    public const string ANCHOR = "anchor";
    public const string KERNING = "kerning";
    public const string SIZE = "size";
    public const string OVERFLOW_TYPE = "overflowType";
    public const string FADE_OUT_OVERFLOW_OFFSET = "fadeOutOverflowOffset";
}
