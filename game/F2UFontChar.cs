/*
 * Holds one glyph's quad corners in world units, its texture coordinates, its advance and whether
 * Unity stored it flipped.
 */
using UnityEngine;
using UObject = UnityEngine.Object;

public class F2UFontChar
{
    public Vector2 p0 = Vector2.zero;
    public Vector2 p1 = Vector2.zero;
    public Vector2 uv0 = Vector2.zero;
    public Vector2 uv1 = Vector2.zero;
    public float xAdvance = 0.0F;
    public bool isFlipped = false;

    public F2UFontChar()
    {
        
    }

    /// <summary>
    /// uv0 takes yMax and uv1 takes yMin so that uv0 is the top edge, the same order bitmap glyphs
    /// use.
    /// </summary>
    public F2UFontChar(CharacterInfo charInfo)
    {
        p0 = new Vector2(charInfo.vert.xMin, charInfo.vert.yMin) * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
        p1 = new Vector2(charInfo.vert.xMax, charInfo.vert.yMax) * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;

        uv0 = new Vector2(charInfo.uv.xMin, charInfo.uv.yMax);
        uv1 = new Vector2(charInfo.uv.xMax, charInfo.uv.yMin);

        xAdvance = charInfo.width * F2UTextureAtlasBinaryReader.PIXEL_TO_WORLD_SIZE;
        isFlipped = charInfo.flipped;
    }
}
