/*
 * Scales a UI component so that its hit area fits the camera's visible world area, using the
 * configured axes and fit mode. The scale is applied from Initialize. Afterwards, scale updates on
 * the hit area and on any animation are turned off.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
// This kind of behavior was designed to keep the component inside the current screen view size
public class F2UUIResolutionController : F2UUIComponent
{
    // constants
    private static readonly Vector2 SCREEN_ADDITIONAL_SIZE = new Vector2(0.01f, 0.01f);

    [SerializeField]
    private F2UUIUtils.FitAxes _fitAxes;
    [SerializeField]
    private F2UUIUtils.FitMode _fitMode;

    public override bool IsSelectable { get { return false; } }
    public override bool BlockTouches { get { return false; } }
    
    protected override void Initialize()
    {
        base.Initialize();
        UpdateResolution();
    }

    public void UpdateResolution()
    {
        if(F2UCameraManager.HasInstance)
        {
            // get camera boundaries
            Vector2 tMinBorderWorld = F2UCameraManager.Instance.Camera.ViewportToWorldPoint(new Vector3(0, 0));
            Vector2 tMaxBorderWorld = F2UCameraManager.Instance.Camera.ViewportToWorldPoint(new Vector3(1f, 1f));
            
            // calculate bounds size
            float tLeftBorder = tMinBorderWorld.x;
            float tBottomBorder = tMinBorderWorld.y;
            float tRightBorder = tMaxBorderWorld.x;
            float tTopBorder = tMaxBorderWorld.y;
            
            // Example: viewport corners at (-8,-5) and (8,5) give a 16 by 10 area, which the
            // padding below makes 16.01 by 10.01.
            float tWidth = tRightBorder - tLeftBorder;
            float tHeight = tTopBorder - tBottomBorder;
            
            // additional screen size to prevent from scaling issues
            Vector2 tScreenSize = new Vector2(tWidth, tHeight) + SCREEN_ADDITIONAL_SIZE;
            
            // find fit scale
            float tFitScale = F2UUIUtils.GetFitScale(_hitArea.GetWorldBounds().size, tScreenSize, _fitAxes, _fitMode);
            
            // The fit scale multiplies the current x and y scale rather than replacing it; z is
            // left as is.
            Vector3 tNewScale = transform.localScale;
            tNewScale.x *= tFitScale;
            tNewScale.y *= tFitScale;
            transform.localScale = tNewScale;
            
            // disable scale update on hitarea
            _hitArea.IsScaleUpdateDisabled = true;
            if (_animation != null)
            {
                _animation.IsScaleUpdateDisabled = true;
            }
        }
        else
        {
            F2ULogManager.F2ULog("Can't fit UI using resolution controller because there is no F2UCameraManager instance", F2ULogManager.Type.Warning, gameObject);
        }
    }
}
