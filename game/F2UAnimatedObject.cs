/*
 * Base for animated sprites and bitmaps: it maps a transform-data value onto the Unity transform
 * and a color, with flags that block single channels. The position, scale, rotation, depth and
 * visibility setters write to the transform or GameObject only when the value differs. Color is
 * blended down the parent chain: GetParentHierarchyColor folds the ancestors' colors into a
 * neutral start, OnHierarchyAttributeChanged caches that result, and GetColor combines the cache
 * with the object's own Color when hierarchy coloring is on. The atlas members are stubs that
 * subclasses can override.
 */
using UnityEngine;

/// <summary>
/// Base class for all F2U sprites and bitmaps.
/// Encapsulates common properties and methods.
/// </summary>
public abstract class F2UAnimatedObject : F2UScript, IF2UAnimatedObject
{
	#region Constants
	/// <summary>
	/// The default color of a sprite
	/// </summary>
	public static readonly Color DEFAULT_SPRITE_COLOR = new Color(F2UAnimatedObject.DEFAULT_COLOR_CHANNEL,
	                                                              F2UAnimatedObject.DEFAULT_COLOR_CHANNEL,
	                                                              F2UAnimatedObject.DEFAULT_COLOR_CHANNEL,
	                                                              F2UAnimatedObject.DEFAULT_COLOR_CHANNEL);
	
	/// <summary>
	/// Default channel value  when adding/substracting colors
	/// </summary>
	public const float DEFAULT_COLOR_CHANNEL = 0.5f;
	#endregion
	#region Non-Serialized protected Properties
	/// <summary>
	/// The position, color, scale and rotation flags each stop the Transformations setter from
	/// writing one channel; the timeline and visibility flags are only stored and read back here.
	/// </summary>
	protected bool _isPositionUpdateDisabled;
	protected bool _isColorUpdateDisabled;
	protected bool _isTimelineUpdateDisabled;
	protected bool _isScaleUpdateDisabled;
	protected bool _isRotationUpdateDisabled;
	/// <summary>
	/// Works the opposite way from the flags above: when set, GetColor includes the cached ancestor
	/// color.
	/// </summary>
	protected bool _isUpdateHierarchyColorEnabled;
	protected bool _isVisibilityUpdateDisabled;

	/// <summary>
	/// The last value passed to Transformations, kept even for channels whose writes are blocked,
	/// so the getter can differ from the live transform.
	/// </summary>
	protected F2UTransformData _transformations;
	/// <summary>
	/// The ancestor blend cached by OnHierarchyAttributeChanged; it starts neutral and changes only
	/// when that handler runs for a color change.
	/// </summary>
	protected Color _parentHierarchyColor = DEFAULT_SPRITE_COLOR;
	#endregion
	#region Interfaces Implemented Proxies
	#region IF2UAnimatedObject
	/// <summary>
	/// An explicit implementation that forwards the interface call to the class's Release.
	/// </summary>
	void IF2UAnimatedObject.Release()
	{
		Release();
	}
	#endregion
	#region Child ->GameObject/Transform Proxies
	public virtual string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}
	
	/// <summary>
	/// Stores the value, then pushes position, scale, rotation and color through their own setters
	/// unless the matching flag blocks that channel.
	/// </summary>
	public virtual F2UTransformData Transformations 
	{
		get
		{
			return _transformations;
		}
		set
		{
			_transformations = value;
			
			if (!_isPositionUpdateDisabled)
			{
				LocalPosition = value.position;
			}
			if (!_isScaleUpdateDisabled)
			{
				LocalScale = value.scale;
			}
			if (!_isRotationUpdateDisabled)
			{
				LocalRotation = value.rotation;
			}	
			if (!_isColorUpdateDisabled)
			{
				Color = value.color;
			}
			
			_transformations.position = value.position;
			_transformations.scale = value.scale;
			_transformations.rotation = value.rotation;
			_transformations.color = value.color;
		}
	}
	
	/// <summary>
	/// Writes x and y only and keeps the current z, which the Z property owns; Unity's Vector3
	/// inequality is approximate, so very small moves are skipped.
	/// </summary>
	public virtual Vector2 LocalPosition
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			Vector3 newPosition = new Vector3(value.x , value.y, transform.localPosition.z);
			
			if (transform.localPosition != newPosition)
			{
				transform.localPosition = newPosition;
			}
		}
	}
	
	public virtual Vector2 LocalScale
	{	
		get
		{
			return transform.localScale;
		}
		set
		{
			Vector3 newLocalScale = new Vector3(value.x, value.y, transform.localScale.z);
			if (transform.localScale != newLocalScale)
			{
				transform.localScale = newLocalScale;
			}
		}
	}
	
	/// <summary>
	/// Compares against the stored z angle, which Unity reports in the 0..360 range, so a value
	/// like -90 never matches the 270 read back and is always written.
	/// </summary>
	public virtual float LocalRotation 
	{
		get 
		{
			return transform.localEulerAngles.z;
		}
		set 
		{
			if (transform.localEulerAngles.z != value) 
			{
				transform.localEulerAngles = 
					new Vector3 (transform.localEulerAngles.x, transform.localEulerAngles.y, value);
			}
		}
	}
	/// <summary>
	/// Maps to the GameObject's own active flag, not its active state in the hierarchy, and calls
	/// SetActive only when the value changes.
	/// </summary>
	public virtual bool IsVisible 
	{
		get 
		{
			return gameObject.activeSelf;
		}
		set 
		{
			if (gameObject.activeSelf != value) 
			{
				gameObject.SetActive (value);
			}
		}
	}
	#endregion
	#region Properties Not Directly Represented in Child
	/// <summary>
	/// The atlas members default to no atlas, index 0 and index updates reported as disabled; their
	/// setters drop the value unless a subclass overrides them.
	/// </summary>
	public virtual F2UTextureAtlas TextureAtlas 
	{
		get 
		{
			return null;
		}
		set 
		{
			
		}
	}
	
	public virtual int TextureAtlasIndex 
	{
		get 
		{
			return 0;
		}
		set 
		{
			
		}
	}
	
	public virtual bool IsTextureIndexUpdateDisabled 
	{
		get 
		{
			return true;
		}
		set 
		{
			
		}
	}

	public virtual bool IsTimelineUpdateDisabled
	{
		get
		{
			return _isTimelineUpdateDisabled;
		}
		set
		{
			_isTimelineUpdateDisabled = value;
		}
	}
	
	/// <summary>
	/// Depth along z, kept apart from LocalPosition, which never changes it.
	/// </summary>
	public virtual float Z 
	{
		get 
		{
			return transform.localPosition.z;
		}
		set 
		{
			if (transform.localPosition.z != value) 
			{
				transform.localPosition = 
					new Vector3 (transform.localPosition.x, transform.localPosition.y, value);
			}
		}
	}
	public virtual bool IsPositionUpdateDisabled
	{
		get
		{
			return _isPositionUpdateDisabled;
		}
		set
		{
			_isPositionUpdateDisabled = value;
		}
	}
	
	public virtual bool IsColorUpdateDisabled
	{
		get
		{
			return _isColorUpdateDisabled;
		}
		set
		{
			_isColorUpdateDisabled = value;
		}
	}
	
	public virtual bool IsScaleUpdateDisabled
	{
		get
		{
			return _isScaleUpdateDisabled;
		}
		set
		{
			_isScaleUpdateDisabled = value;
		}
	}
	public virtual bool IsRotationUpdateDisabled
	{
		get
		{
			return _isRotationUpdateDisabled;
		}
		set
		{
			_isRotationUpdateDisabled = value;
		}
	}
	
	public bool IsVisibilityUpdateDisabled
	{
		get
		{
			return _isVisibilityUpdateDisabled;
		}
		set
		{
			_isVisibilityUpdateDisabled = value;
		}
	}
	#endregion
	#region Properties/Methods Requiring A Child Implementation/Logic Implementation
	
	/// <summary>
	/// Gets or sets the local color property.
	/// Property is default ignored which means that whenever a method/class needs visual
	/// color it should use public method GetColor() instead of this property.
	/// </summary>
	/// <value>
	/// The color of the local.
	/// </value>
	public virtual Color Color 
	{
		// A plain stored value here; since the property is virtual, subclasses can override it to
		// apply the color.
		get;
		set;
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is update hierarchy color enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is update hierarchy color enabled; otherwise, <c>false</c>.
	/// </value>
	public virtual bool IsUpdateHierarchyColorEnabled
	{
		get
		{
			return _isUpdateHierarchyColorEnabled;
		}
		set
		{
			_isUpdateHierarchyColorEnabled = value;
		}
	}
	#endregion
	#region Color Hierchary Operations
	/// <summary>
	/// Starts from the object's own Color and blends in each ancestor going upward. The walk stops
	/// at the first parent without an F2UAnimatedObject, so ancestors above that gap are skipped.
	/// For example, an object under A, under a plain Transform, under C blends in A only.
	/// </summary>
	public Color GetHierarchyColor()
	{
		Color color = Color;
		
		F2UAnimatedObject currentParent = 
			transform.parent != null ? (transform.parent.GetComponent<F2UAnimatedObject>()) : null;
		
		while (currentParent != null)
		{
			color = F2UUIUtils.BlendF2UColors(color, currentParent.Color);
			currentParent = currentParent.transform.parent != null ? 
				(currentParent.transform.parent.GetComponent<F2UAnimatedObject>()) : null;   
		}
		
		return color;
	}
	
	/// <summary>
	/// The same walk as GetHierarchyColor but without the object's own Color, which is the value
	/// the cached _parentHierarchyColor needs.
	/// </summary>
	public Color GetParentHierarchyColor()
	{
		F2UAnimatedObject parent = transform.parent != null ? 
			(transform.parent.GetComponent<F2UAnimatedObject>()) : null;
		// Starts from the neutral colour and blends each ancestor into it once.
		Color color = F2UAnimatedObject.DEFAULT_SPRITE_COLOR;		
		while (parent != null)
		{
			color = F2UUIUtils.BlendF2UColors(color, parent.Color);
			parent = parent.transform.parent != null ? 
				(parent.transform.parent.GetComponent<F2UAnimatedObject>()) : null;   
		}
		return color;
	}
	
	/// <summary>
	/// Uses the cached ancestor blend rather than a fresh walk, so it reflects the last color
	/// notification.
	/// </summary>
	protected Color GetColor()
	{
		return _isUpdateHierarchyColorEnabled ? 
			F2UUIUtils.BlendF2UColors(_parentHierarchyColor, Color) : Color;
	}
	#endregion
	#region OnHierChaged
	/// <summary>
	/// Only the Color attribute is handled, and only while hierarchy coloring is on; other
	/// attributes are ignored. The cache is refreshed before the hook runs, so an override of the
	/// hook that reads GetColor sees the new blend.
	/// </summary>
	public virtual void OnHierarchyAttributeChanged(F2UUIUtils.HierarchyAttribute attribute)
	{
		switch (attribute)
		{
		case F2UUIUtils.HierarchyAttribute.Color:
			if (_isUpdateHierarchyColorEnabled)
			{
				_parentHierarchyColor = GetParentHierarchyColor();
				OnHierarchyColorChanged();
			}
			break;
		}
	}
	/// <summary>
	/// An empty hook for subclasses, called after _parentHierarchyColor has been refreshed.
	/// </summary>
	protected virtual void OnHierarchyColorChanged()
	{}
	#endregion
	#endregion
}
