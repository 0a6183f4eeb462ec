/*
 * Pins a UI component to an edge or corner of the camera's visible area. The viewport corners
 * (0,0) and (1,1) are turned into world points, and the transform is moved so that a hit area of
 * the measured size fits inside that edge, inset by _anchorOffset. Start registers the component
 * with the screen layout controller when one exists, then applies the anchor unless UpdateAnchor
 * has already succeeded. A successful anchor also turns off position updates on an attached
 * animation.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
/**
This kind of behaviour will remain static no matter how the camera resolution changes
**/
public class F2UUIAnchor : F2UUIComponent
{
    /// <summary>
    /// Edge values set one axis. Corner values set both axes, because each corner appears in one
    /// horizontal check and one vertical check.
    /// </summary>
    public enum UIAnchor {
        None = 0, 
        Left = 1,
        Right = 2,
        Top = 3,
        Bottom = 4,
        LeftTop = 5,
        LeftBottom = 6,
        RightTop = 7,
        RightBottom = 8,
    }

    [SerializeField]
    private UIAnchor _anchor;
    [SerializeField]
    private Vector2 _anchorOffset;

    /// <summary>
    /// Set only after the transform has actually been moved; a failed attempt leaves it false.
    /// </summary>
    private bool _hasUpdatedAnchor;

    public override bool IsSelectable { get { return false; } }
	public override bool BlockTouches { get { return false; } }
    

    private void Start()
    {
        if (GRScreenLayoutController.Instance != null) {
            GRScreenLayoutController.Instance.AddAnchor(this);
        }

        if (!_hasUpdatedAnchor)
        {
            UpdateAnchor();
        }
    }

    public void UpdateAnchor()
    {
        // With None nothing happens and nothing is logged. A missing hit area or camera manager
        // logs a warning and leaves the position unchanged.
        if (_anchor != UIAnchor.None)
        {
            if (_hitArea != null)
            {
                if (F2UCameraManager.HasInstance)
                {
                    // Only the size of the hit area is used. The transform is placed as if the hit
                    // area were centered on it.
                    Bounds tHitAreaWorldBounds = _hitArea.GetWorldBounds();

                    // The implicit conversion to Vector2 keeps only x and y.
                    Vector2 tMinBorderWorld = F2UCameraManager.Instance.Camera.ViewportToWorldPoint(new Vector3(0, 0));
                    Vector2 tMaxBorderWorld = F2UCameraManager.Instance.Camera.ViewportToWorldPoint(new Vector3(1f, 1f));

                    float tLeftBorder = tMinBorderWorld.x;
                    float tBottomBorder = tMinBorderWorld.y;
                    float tRightBorder = tMaxBorderWorld.x;
                    float tTopBorder = tMaxBorderWorld.y;

                    if (_anchor == UIAnchor.Left ||
                        _anchor == UIAnchor.LeftBottom ||
                        _anchor == UIAnchor.LeftTop)
                    {
                        AnchorLeft(tLeftBorder, tHitAreaWorldBounds.size.x);
                    }

                    if (_anchor == UIAnchor.Right ||
                        _anchor == UIAnchor.RightBottom ||
                        _anchor == UIAnchor.RightTop)
                    {
                        AnchorRight(tRightBorder, tHitAreaWorldBounds.size.x);
                    }

                    if (_anchor == UIAnchor.Top ||
                        _anchor == UIAnchor.LeftTop ||
                        _anchor == UIAnchor.RightTop)
                    {
                        AnchorTop(tTopBorder, tHitAreaWorldBounds.size.y);
                    }

                    if (_anchor == UIAnchor.Bottom ||
                        _anchor == UIAnchor.LeftBottom ||
                        _anchor == UIAnchor.RightBottom)
                    {
                        AnchorBottom(tBottomBorder, tHitAreaWorldBounds.size.y);
                    }

                    if (_animation != null)
                        _animation.IsPositionUpdateDisabled = true;

                    _hasUpdatedAnchor = true;
                }
                else
                {
                    F2ULogManager.F2ULog("Can't apply anchor because F2UCameraManager is null", F2ULogManager.Type.Warning, gameObject);
                }
            }
            else
            {
                F2ULogManager.F2ULog("Can't apply anchor on game object = '" + F2UUIUtils.GetHierarchyPath(transform) + "' because _hitArea is null", F2ULogManager.Type.Warning, gameObject);
            }
        }
    }

    private void AnchorLeft(float leftBorder, float width)
    {
        // Example: a left border of -8, width 2 and offset x 0.5 gives x -6.5, so a centered hit
        // area's left edge sits at -7.5, 0.5 inside the screen.
        float newXPos = leftBorder + width / 2 + _anchorOffset.x;
        transform.position = new Vector3(newXPos, transform.position.y, transform.position.z);
    }

    private void AnchorRight(float rightBorder, float width)
    {
        float newXPos = rightBorder - width / 2 - _anchorOffset.x;
        transform.position = new Vector3(newXPos, transform.position.y, transform.position.z);
    }

    private void AnchorTop(float topBorder, float height)
    {
        // Example: a top border of 5, height 2 and offset y 0 gives y 4, so the hit area's top
        // meets the screen top.
        float newYPos = topBorder - height / 2 - _anchorOffset.y;
        transform.position = new Vector3(transform.position.x, newYPos, transform.position.z);
    }

    private void AnchorBottom(float bottomBorder, float height)
    {
        float newYPos = bottomBorder + height / 2 + _anchorOffset.y;
        transform.position = new Vector3(transform.position.x, newYPos, transform.position.z);
    }
}
