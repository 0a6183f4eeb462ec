/// <summary>
/// Block type ids of the BMFont binary format, as F2UFontBinaryReader reads them.
/// </summary>
public enum BlockType : byte
{
    INFO_BLOCK = 1,
    COMMON_BLOCK = 2,
    PAGES_BLOCK = 3,
    CHARS_BLOCK = 4,
    KERNING_BLOCK = 5
}
