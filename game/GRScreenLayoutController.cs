/*
 * Watches the device orientation and switches the in-game screen between its landscape and
 * portrait layouts. Update polls Screen.orientation each frame; on a change it picks the layout
 * method and starts ChangeLayout, which waits until the camera's aspect ratio actually changes
 * before raising OnRotationChanged and applying the layout. Applying a layout jumps the screen
 * animation to the matching frame, updates that layout's resolution controller, refreshes every
 * registered anchor and notifies the game controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GRScreenLayoutController : MonoBehaviour
{
    public delegate void RotationChangeHandler();
    /// <summary>
    /// Raised from ChangeLayout once the camera aspect has changed, before the new layout is
    /// applied.
    /// </summary>
    public static event RotationChangeHandler OnRotationChanged;
    [SerializeField]
    private F2UAnimation _ingameScreenAnimation;
    private F2UAnimation _ingameLandscapeAnimation;
    private F2UAnimation _ingamePortraitAnimation;

    [SerializeField]
    private bool _isOrientationLandscape;
    /// <summary>
    /// Set by ShowLandscapeLayout and ShowPortraitLayout, so it reflects the last layout applied
    /// rather than the live device orientation.
    /// </summary>
    public bool IsOrientationLandscape { get { return _isOrientationLandscape; } }

    private static GRScreenLayoutController _instance;
    /// <summary>
    /// Set only in Awake; it stays null until this object has awoken.
    /// </summary>
    public static GRScreenLayoutController Instance { get { return _instance; } }

    private List<F2UUIAnchor> _anchors = new List<F2UUIAnchor>();
    private ScreenOrientation _lastOrientation;
    /// <summary>
    /// Holds the layout method picked in Update for ChangeLayout to call.
    /// </summary>
    private Action _onOrientationSwitch;

    private F2UUIResolutionController _landscapeResolutionController;
    private F2UUIResolutionController _portraitResolutionController;


    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void Start()
    {
        InitializeVariables();

        if (IsScreenLandscape())
        {
            ShowLandscapeLayout();
        }
        else
        {
            ShowPortraitLayout();
        }
    }

    void Update()
    {
        // Each change stops any ChangeLayout still waiting, so only the latest orientation is
        // applied.
        if (_lastOrientation != Screen.orientation)
        {
            _lastOrientation = Screen.orientation;
            if (IsScreenLandscape())
            {
                _onOrientationSwitch = ShowLandscapeLayout;
            }
            else
            {
                _onOrientationSwitch = ShowPortraitLayout;
            }
            StopAllCoroutines();
            StartCoroutine(ChangeLayout());

        }
    }

    /// <summary>
    /// Captures the camera aspect, then yields a frame at a time until it differs, so listeners and
    /// the layout see the rotated screen size. If the aspect never changes, it keeps waiting until
    /// a later orientation change stops it.
    /// </summary>
    public IEnumerator ChangeLayout()
    {
        Camera camera = F2UCameraManager.Instance.Camera;
        float aspect = camera.aspect;
        while (aspect == camera.aspect)
        {
            yield return null;
        }
        OnRotationChanged();
        _onOrientationSwitch();
    }

    private void InitializeVariables()
    {
        // Enables auto-rotation to all four orientations, so the device can move freely between
        // both layouts.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

        _ingameLandscapeAnimation = F2UUIUtils.Find<F2UAnimation>("landscape_screen", _ingameScreenAnimation.transform);
        _ingamePortraitAnimation = F2UUIUtils.Find<F2UAnimation>("portrait_screen", _ingameScreenAnimation.transform);
        _landscapeResolutionController = F2UUIUtils.Find<F2UUIResolutionController>("landscape_screen", _ingameScreenAnimation.transform);
        _portraitResolutionController = F2UUIUtils.Find<F2UUIResolutionController>("portrait_screen", _ingameScreenAnimation.transform);
    }

    /// <summary>
    /// Only the landscape orientation values count as landscape; every other value, portrait or
    /// not, selects the portrait layout.
    /// </summary>
    public bool IsScreenLandscape()
    {
        return Screen.orientation == ScreenOrientation.Landscape
                || Screen.orientation == ScreenOrientation.LandscapeLeft
                || Screen.orientation == ScreenOrientation.LandscapeRight;
    }

    private void ShowLandscapeLayout()
    {
        _isOrientationLandscape = true;
        _ingameScreenAnimation.GotoAndStop("landscape", true);
        _landscapeResolutionController.UpdateResolution();
        UpdateAnchors();
        GinRummyController.Instance.OnOrientationChanged();
    }

    private void ShowPortraitLayout()
    {
        _isOrientationLandscape = false;
        _ingameScreenAnimation.GotoAndStop("portrait", true);
        _portraitResolutionController.UpdateResolution();
        UpdateAnchors();
        GinRummyController.Instance.OnOrientationChanged();
    }

    private void UpdateAnchors()
    {
        for (int i = 0; i < _anchors.Count; i++)
        {
            _anchors[i].UpdateAnchor();
        }
    }

    /// <summary>
    /// Ignores an anchor that is already in the list, so each anchor is updated once per layout
    /// switch, in the order it was added.
    /// </summary>
    public void AddAnchor(F2UUIAnchor anchor)
    {
        if (!_anchors.Contains(anchor))
        {
            _anchors.Add(anchor);
        }
    }
}
