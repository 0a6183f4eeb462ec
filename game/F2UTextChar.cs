/*
 * Records where one laid-out character sits: its index, its line, its index in the source text and
 * two corner points. The constructor marks it rendered and sets its center to the midpoint of the
 * corners; for example, p0 (0,10) and p1 (4,2) give a center of (2,6).
 */
using UnityEngine;

public class F2UTextChar
{
    public int index = 0;
    public int line = 0;
    public int textIndex = -1;
    public Vector2 p0 = Vector2.zero;
    public Vector2 p1 = Vector2.zero;
    public Vector2 center = Vector2.zero;
    public bool isRendered = false;

    public F2UTextChar(int index, int line, int textIndex ,Vector2 p0, Vector2 p1)
    {
        this.index = index;
        this.line = line;
        this.textIndex = textIndex;
        this.p0 = p0;
        this.p1 = p1;
        this.center = new Vector2(p0.x + (p1.x - p0.x) / 2, p1.y + (p0.y - p1.y) / 2);
        isRendered = true;
    }
}
