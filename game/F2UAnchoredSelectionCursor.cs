/*
 * Places the selection cursor beside the selected component rather than on it. It starts from the
 * bounds center, as the base cursor does, and then snaps to one edge or to two edges for a corner.
 * The selection manager calls MoveToSelectedComponent each frame while the cursor is visible, and
 * the cursor is visible only while something is selected, so SelectedComponent is expected to be
 * non-null here.
 */
using UnityEngine;

public class F2UAnchoredSelectionCursor : F2USelectionCursor
{
    /// <summary>
    /// None, or any value outside the checks below, leaves the cursor at the bounds center.
    /// </summary>
    public F2UUIAnchor.UIAnchor _cursorAnchorPosition;
    /// <summary>
    /// Positive values push the cursor outward from the anchored edge: x from the left or right
    /// edge, y from the top or bottom edge.
    /// </summary>
    public Vector2 _anchorOffset = Vector2.zero;
    public float _boundsScale = 1;

    public override void MoveToSelectedComponent()
    {
        Bounds tComponentBounds = F2UUISelectionManager.Instance.SelectedComponent.GetWorldBounds();
        // Bounds scale around their center, so bounds from x 0 to 4 with a scale of 1.5 become x
        // -1 to 5.
        tComponentBounds.size *= _boundsScale;

        float tLeft = tComponentBounds.min.x;
        float tBottom = tComponentBounds.min.y;
        float tRight = tComponentBounds.max.x;
        float tTop = tComponentBounds.max.y;

        // move cursor to the center of the selected component
        transform.position = new Vector3(tComponentBounds.center.x, tComponentBounds.center.y, transform.position.z);

        // apply anchors
        if (_cursorAnchorPosition == F2UUIAnchor.UIAnchor.Top ||
            _cursorAnchorPosition == F2UUIAnchor.UIAnchor.LeftTop ||
            _cursorAnchorPosition == F2UUIAnchor.UIAnchor.RightTop)
        {
            // A corner value matches one vertical block and one horizontal block, so LeftTop sets
            // both y and x.
            AnchorTop(tTop);
        }

        if (_cursorAnchorPosition == F2UUIAnchor.UIAnchor.Bottom ||
        _cursorAnchorPosition == F2UUIAnchor.UIAnchor.LeftBottom ||
        _cursorAnchorPosition == F2UUIAnchor.UIAnchor.RightBottom)
        {
            AnchorBottom(tBottom);
        }

        if (_cursorAnchorPosition == F2UUIAnchor.UIAnchor.Left ||
        _cursorAnchorPosition == F2UUIAnchor.UIAnchor.LeftTop ||
        _cursorAnchorPosition == F2UUIAnchor.UIAnchor.LeftBottom)
        {
            AnchorLeft(tLeft);
        }

        if (_cursorAnchorPosition == F2UUIAnchor.UIAnchor.Right ||
        _cursorAnchorPosition == F2UUIAnchor.UIAnchor.RightTop ||
        _cursorAnchorPosition == F2UUIAnchor.UIAnchor.RightBottom)
        {
            AnchorRight(tRight);
        }
    }

    private void AnchorLeft(float leftBorder)
    {
        // Example: a left edge at x 2 with offset x 0.5 puts the cursor at x 1.5, just outside the
        // edge.
        float newXPos = leftBorder - _anchorOffset.x;
        transform.position = new Vector3(newXPos, transform.position.y, transform.position.z);
    }

    private void AnchorRight(float rightBorder)
    {
        float newXPos = rightBorder + _anchorOffset.x;
        transform.position = new Vector3(newXPos, transform.position.y, transform.position.z);
    }

    private void AnchorTop(float topBorder)
    {
        float newYPos = topBorder + _anchorOffset.y;
        transform.position = new Vector3(transform.position.x, newYPos, transform.position.z);
    }

    private void AnchorBottom(float bottomBorder)
    {
        float newYPos = bottomBorder - _anchorOffset.y;
        transform.position = new Vector3(transform.position.x, newYPos, transform.position.z);
    }
}
