using System;
using System.Linq;
using ValdeFen.GameBoost;
using UnityEngine;

public interface IF2UAnimatedObject
{
    #region Accessors

    /// <summary>
    /// Object name
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Transform data like position, scale, rotation and color
    /// </summary>
    F2UTransformData Transformations { get; set; }

    /// <summary>
    /// Is this object visible?
    /// </summary>
    bool IsVisible { get; set; }

    /// <summary>
    /// Texture atlas if used or null in other cases
    /// </summary>
    F2UTextureAtlas TextureAtlas { get; set; }

    /// <summary>
    /// Texture index if this object use texture atlas or -1 in other cases
    /// </summary>
    int TextureAtlasIndex { get; set; }

    /// <summary>
    /// Does this animation object ignore the parent animation clip update process?
    /// </summary>
    bool IsTimelineUpdateDisabled { get; set; }

    /// <summary>
    /// Does this animation object ignore the parent animation clip position update process?
    /// </summary>
    bool IsPositionUpdateDisabled { get; set; }

    /// <summary>
    /// Does this animation object ignore the parent animation clip color update process?
    /// </summary>
    bool IsColorUpdateDisabled { get; set; }

    /// <summary>
    /// Does this animation object ignore the parent animation clip scale update process?
    /// </summary>
    bool IsScaleUpdateDisabled { get; set; }

    /// <summary>
    /// Does this animation object ignore the parent animation clip rotation update process?
    /// </summary>
    bool IsRotationUpdateDisabled { get; set; }

    /// <summary>
    /// Does this animation object ignore the parent animation clip visibility update process?
    /// </summary>
    bool IsVisibilityUpdateDisabled { get; set; }

    /// <summary>
    /// Does this animation object ignore the parent animation clip texture index update process?
    /// </summary>
    bool IsTextureIndexUpdateDisabled { get; set; }

    /// <summary>
    /// Object z index
    /// </summary>
    float Z { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Release this object from memory
    /// </summary>
    void Release();

    #endregion
}

public interface IF2UPausable 
{
    #region Accessors

    /// <summary>
    /// Is this object pausable?
    /// </summary>
    bool IsPausable { get; set; }
        
    /// <summary>
    /// Is this object paused?
    /// </summary>
    bool IsPaused { get; set; }

    #endregion
}

public interface IF2ULocalizationFixer
{
    string FixLocalizationText(string text);
}
public interface IF2UControllerButtonListener
{
    void OnControllerButtonStateChanged(F2UControllerButton sender);
}
public interface IF2USprite : IF2UAnimatedObject, IObjectReference
{
    #region Accessors

    Color Color { get; set; }
    Vector2 LocalPosition { get; set; }
    Vector2 LocalScale { get; set; }
    float LocalRotation { get; set; }
    float WorldRotation { get; set; }
    Vector3 WorldPosition { get; set; }

    Transform ParentTransform { get; }

    TextAsset TextureAtlasBinary { get; set; }

    #endregion

    #region Methods

    Vector3 GetLocalSize();
    Vector2 GetWorldSize();
    Bounds GetWorldBounds();
    bool HitTest(Vector3 worldPosition);
    bool HitTest(IF2USprite other);

    #endregion
}
public interface IF2UStylizedObject
{
    #region Accessors

    Transform transform { get; }
    string StyleKey { get; }
    #endregion
    #region Methods

    void SetAttributesFromStyle(F2UXMLTag styleTag);
    #endregion
}
public interface IF2UUIHorizontalScrollable
{
    #region Accessors

    IF2UUIScroller Scroller { get; set; }
    float ScrollPercentage { get; set; }

    bool IsHorizontalScrollEnabled { get; }
    float HorizontalScrollPercentage { get; set; }

    #endregion
}
public interface IF2UUIScroller
{
    #region Accessors

    float ScrollPercentage { get; set; }

    #endregion
    #region Methods
    void UpdateScrollableScrollingPercentage();
    #endregion
}
public interface IF2UUISelectable
{
    #region Accessors

    bool IsSelectable { get; }

    Vector2 WorldPosition { get; }
    #endregion

    #region Methods

    void OnSelected();
    void OnDeselected();
    Bounds GetWorldBounds();
    #endregion
}

public interface IF2UUIVerticalScrollable
{
    #region Accessors

    IF2UUIScroller Scroller { get; set; }
    float ScrollPercentage { get; set; }
    bool IsVerticalScrollEnabled { get; }
    float VerticalScrollPercentage { get; set; }
    #endregion

}

public interface IObjectReference
{
    #region Accessors

    string Name { get; }

    #endregion

    #region Methods

    void Release();

    #endregion
}
