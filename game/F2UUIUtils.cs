using System;
using UnityEngine;

/// <summary>
/// Provides convenience methods.
/// </summary>
public class F2UUIUtils
{
	public const char CHILDREN_SEPARATOR = '/';
	public const string PARENT_STRING = "..";
	public const string DEFAULT_SPRITE_SHADER = "F2U/Transparent/Sprite";
	public const string DEFAULT_SPRITE_SHADER_PREMULTIPLIED = "F2U/Transparent/Sprite/Alpha Premultiplied";
	public const string DYNAMIC_FONT_SHADER_PATH = "F2U/Transparent/Text/DynamicFont";

	/// <summary>
	/// Provides world position using current camera aknoledibg "Inverted Y" attribute in case the editor is open.
	/// </summary>
	public static Vector3 ScreenPointToWorldPoint(Vector2 screenPoint)
	{
		// The Vector2 widens to z = 0, which is the camera's depth plane only for an orthographic
		// camera. As in WorldPointToScreenPoint, y is not negated.
		return F2UCameraManager.Instance.Camera.ScreenToWorldPoint(screenPoint);
	}

	/// <summary>
	/// Provides screen position using current camera aknoledibg "Inverted Y" attribute in case the editor is open.
	/// </summary>
	public static Vector2 WorldPointToScreenPoint(Vector2 worldPoint)
	{
		return WorldPointToScreenPoint(worldPoint, F2UCameraManager.Instance.Camera);
	}

	/// <summary>
	/// Provides screen position using specific camera aknoledibg "Inverted Y" attribute in case the editor is open.
	/// </summary>
	/// <returns>The world point to screen point.</returns>
	/// <param name="worldPoint">World point.</param>
	/// <param name="camera">Camera.</param>
	public static Vector2 WorldPointToScreenPoint(Vector2 worldPoint, Camera camera)
	{
		// z is forced to 0. Every world-to-screen call in this class goes through here, and a round
		// trip through the screen-to-world helpers gives the point back.
		return camera.WorldToScreenPoint(new Vector3(worldPoint.x, worldPoint.y, 0));
	}

	public static Vector2 WorldSizeToScreenSize(Vector2 worldSize)
	{
		return WorldSizeToScreenSize(worldSize, F2UCameraManager.Instance.Camera);
	}

	public static Vector2 WorldSizeToScreenSize(Vector2 worldSize, Camera camera)
	{
		// The size is projected as if it were a point, so the result is measured from the screen
		// centre. It is a true pixel size only when world origin projects to the centre of the
		// screen.
		Vector3 worldScreenSize = camera.WorldToScreenPoint(worldSize);
		// Screen.width and Screen.height are ints, so the halving truncates. For example, a width
		// of 1025 gives 512, not 512.5.
		return new Vector2(worldScreenSize.x - Screen.width / 2, worldScreenSize.y - Screen.height / 2);
	}

	/// <summary>
	/// Gets the world position of the touch.
	/// </summary>
	/// <returns>The world position of the touch.</returns>
	public static Vector2 GetWorldTouchPosition(int touchId = 0)
	{
		// The z coordinate of the result is dropped by the Vector2 return.
		return F2UCameraManager.Instance.Camera.ScreenToWorldPoint(GetScreenTouchPosition(touchId));
	}

	/// <summary>
	/// Gets the screen position of the touch.
	/// </summary>
	/// <returns>The screen position of the touch.</returns>
	public static Vector3 GetScreenTouchPosition(int touchId = 0)
	{
		return F2UInputManager.Instance.ScreenInput.GetScreenTouchPosition(touchId);
	}

	public static bool IsScreenTouchPressed(int touchId = 0)
	{
		return F2UInputManager.Instance.ScreenInput.IsScreenTouchPressed(touchId);
	}

	public static bool IsHitAreaPressedAtTouchBegan(int touchId = 0)
	{
		return F2UInputManager.Instance.ScreenInput.IsScreenTouchPressedWithPhase(touchId, TouchPhase.Began);
	}

	/// <summary>
	/// Destroys immediately all transform childs.
	/// </summary>
	/// <param name="transform">Transform.</param>
	public static void DestroyAllChildren(Transform transform)
	{
		// DestroyImmediate removes the child at once, so childCount drops on every pass and index
		// 0 is always the next child. A deferred destroy would leave childCount unchanged and this
		// loop would never end.
		while (transform.childCount > 0)
		{
			// Passing true allows asset objects to be destroyed as well as scene instances.
			GameObject.DestroyImmediate(transform.GetChild(0).gameObject, true);
		}
	}

	/// <summary>
	/// Creates the material that will be assigned to default sprite.
	/// </summary>
	/// <returns>The default sprite material.</returns>
	/// <param name="texture">Texture.</param>
	public static Material CreateDefaultSpriteMaterial(Texture texture, bool premultiplied)
	{
		string shader = premultiplied ? DEFAULT_SPRITE_SHADER_PREMULTIPLIED : DEFAULT_SPRITE_SHADER;

		// Shader.Find returns null when the shader is not included in the build, so callers must
		// handle a null material.
		Shader foundShader = Shader.Find(shader);
		if (foundShader != null)
		{
			return new Material(foundShader)
			{
				name = texture.name, 
				mainTexture = texture
			};
		}
		F2ULogManager.F2ULog("Shader " + shader + " was not found.", F2ULogManager.Type.Error);
		return null;
	}

	/// <summary>
	/// Creates the material that will be assigned to a dynamic sprite.
	/// </summary>
	/// <returns>The material for dynamic font.</returns>
	/// <param name="texture">Texture.</param>
	public static Material CreateDynamicFontMaterial(Texture texture)
	{
		string shader = DYNAMIC_FONT_SHADER_PATH;
		Shader foundShader = Shader.Find(shader);
		if (foundShader != null)
		{
			return new Material(foundShader)
			{
				name = texture.name, 
				mainTexture = texture
			};
		}
		F2ULogManager.F2ULog("Shader " + shader + " was not found.", F2ULogManager.Type.Error);
		return null;
	}

	/// <summary>
	/// Replaces the current material of the sprite.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="materialName">Material name.</param>
	/// <param name="isTextureFromResources">If set to <c>true</c> material is loaded from resources, otherwise it's loaded from UnityAtlaser or lost.</param>
	public static void ChangeSpriteMaterial(F2USprite sprite, string materialName, bool isTextureFromResources)
	{
		// The ".mat" extension is appended, so materialName must be given without it.
		Material material = F2UAssetsUtils.LoadAssetAtPath<Material>(materialName + ".mat", false);
		if (material)
		{
			// The atlas index is reset to 0 before the new atlas is assigned.
			sprite.TextureAtlasIndex = 0;
			sprite.TextureAtlas = F2UTextureAtlasManager.Instance.GetTextureFromMaterial(material, isTextureFromResources);
		}
		else
		{
			F2ULogManager.F2ULog("Material wasn't found at " + materialName + ". Please check that the specified material exists.",
                                 F2ULogManager.Type.Error, sprite.gameObject);
		}
	}

	/// <summary>
	/// Changes the texture of a specific sprite.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="texture">Texture.</param>
	/// <param name="isTextureFromResources">If set to <c>true</c> texture is loaded from resources, otherwise it's loaded from UnityAtlaser or lost.</param>
	/// <param name="fitAxes">Fit axes.</param>
	/// <param name="fitMode">Fit mode.</param>
	/// <param name="premultiplied">If set to <c>true</c> sprite assigned will use a shader with premultiplied alpha.</param>
	public static void SetSpriteTexture(IF2USprite sprite, Texture2D texture, bool isTextureFromResources, FitAxes fitAxes = FitAxes.Both, FitMode fitMode = FitMode.FitIn, bool premultiplied = true)
	{
		//Save previous scale and reapply it later
		bool isScaled = sprite.TextureAtlas != null;

		// The size must be read before the new atlas is assigned below, because the assignment
		// changes what GetLocalSize reports.
		Vector2 previousSize = isScaled ? (Vector2)sprite.GetLocalSize() : Vector2.zero;

		Material material = CreateDefaultSpriteMaterial(texture, premultiplied);
		sprite.TextureAtlasIndex = 0;
		sprite.TextureAtlas = F2UTextureAtlasManager.Instance.GetTextureFromMaterial(material, isTextureFromResources);

		//Assigning the texture resets costum uv coordinates so we have to set the flag that prevents this update
		sprite.IsTextureIndexUpdateDisabled = true;

		// A sprite with no atlas before this call has no previous size to match, so its scale is
		// left as the sprite sets it.
		if (isScaled)
		{
			//Restore the scale
			float scale = GetFitScale(sprite.GetLocalSize(), previousSize, fitAxes, fitMode);
			Vector2 localScale = sprite.LocalScale;
			localScale.x *= scale;
			localScale.y *= scale;
			sprite.LocalScale = localScale;

			//Set flag to true and prevent scale to be reset by the sprite when going to be update
			sprite.IsScaleUpdateDisabled = true;
		}
	}

	/// <summary>
	/// Creates a new F2UAnimation instance.
	/// </summary>
	/// <returns>The F2UAnimation instance.</returns>
	public static F2UAnimation NewF2UAnimatedSprite()
	{
		GameObject go = NewGameObject("F2UAnimation");
		return go.AddComponent<F2UAnimation>();
	}

	/// <summary>
	/// Creates a new F2UAdvancedAnimation instance.
	/// </summary>
	/// <returns>The F2UAdvancedAnimation instance.</returns>
	public static F2UAdvancedAnimation NewF2UAdvancedAnimation()
	{
		GameObject go = NewGameObject("F2UAdvancedAnimation");
		return go.AddComponent<F2UAdvancedAnimation>();
	}

	/// <summary>
	/// Creates a new F2USprite instance with this name.
	/// </summary>
	/// <returns>The F2USprite instance.</returns>
	public static F2USprite NewF2USprite()
	{
		GameObject go = NewGameObject("F2USprite");
		return go.AddComponent<F2USprite>();
	}

	/// <summary>
	/// Creates a new F2USpriteRenderer instance with this name.
	/// </summary>
	/// <returns>The F2USpriteRenderer instance.</returns>
	public static F2USpriteRenderer NewF2USpriteRenderer()
	{
		GameObject go = NewGameObject("F2USpriteRenderer");
		F2USpriteRenderer f2uSpriteRenderer = go.AddComponent<F2USpriteRenderer>();
		// New renderers start with the shared default color instead of the component's own
		// default.
		f2uSpriteRenderer.SpriteRenderer.color = F2UAnimatedObject.DEFAULT_SPRITE_COLOR;
		return f2uSpriteRenderer;
	}

	/// <summary>
	/// Creates a new F2UText instance with this name.
	/// </summary>
	/// <returns>The F2UText instance.</returns>
	public static F2UText NewF2UText()
	{
		GameObject go = NewGameObject("F2UText");
		return go.AddComponent<F2UText>();
	}

	/// <summary>
	/// Creates a new F2USoundManager instance with this name.
	/// </summary>
	/// <returns>The F2USoundManager instance.</returns>
	public static F2USoundManager NewF2USoundManager()
	{
		GameObject go = new GameObject("F2USoundManager");
		return go.AddComponent<F2USoundManager>();
	}

	/// <summary>
	/// Creates a new 2D camera instance.
	/// </summary>
	/// <returns>Camera instance.</returns>
	public static Camera NewCamera2D()
	{
		GameObject camera = new GameObject("F2UCamera2D");
		Camera camera2d = camera.AddComponent<Camera>();

		//Attach F2UCameraManager to this camera if a F2UCameraManager wasn't found
		var f2uCameraManager = Find<F2UCameraManager>(false);
		if (f2uCameraManager == null)
		{
			// When no manager exists, the returned camera is taken from the new F2UCameraManager,
			// so the view settings below apply to that camera.
			camera2d = camera.AddComponent<F2UCameraManager>().Camera;
		}

		//Set view settings
		camera2d.transform.position = new Vector3(0, 0, -10);
		// The camera is orthographic with an orthographic size of 1, so the view is 2 world units
		// tall whatever the screen height.
		camera2d.isOrthoGraphic = true;
		camera2d.orthographicSize = 1.0f;
		camera2d.clearFlags = CameraClearFlags.SolidColor;
		return camera2d;
	}

	/// <summary>
	/// Creates a new game object instance.
	/// </summary>
	/// <returns>Game Object instance.</returns>
	/// <param name="name">Name.</param>
	public static GameObject NewGameObject(string name)
	{
		GameObject go = new GameObject(name);
		// The object is created at world origin. Any parent set later keeps this world position,
		// not a local zero.
		go.transform.position = Vector3.zero;
		return go;
	}


	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2USprite FindSprite(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2USprite>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UText FindText(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UText>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UAnimation FindAnimation(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UAnimation>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUIButton FindButton(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIButton>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUIAnimatedButton FindAnimatedButton(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIAnimatedButton>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUIAnchor FindAnchor(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIAnchor>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUIMultiGesture FindDraggable(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIMultiGesture>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUIAnimatedPopup FindPopup(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIAnimatedPopup>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUIProgressBar FindProgressBar(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIProgressBar>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUISlider FindSlider(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUISlider>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUITextInput FindTextField(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUITextInput>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUICheckBox FindCheckbox(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUICheckBox>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUICheckBoxGroup FindCheckboxGroup(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUICheckBoxGroup>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUITapGesture FindScrollItem(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUITapGesture>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUIScrollPanel FindScrollPanel(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIScrollPanel>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUITabPanel FindTabPanel(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUITabPanel>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUISwipeGesture FindSwipe(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUISwipeGesture>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUITapGesture FindTap(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUITapGesture>();
	}

	[Obsolete("Method is obsolete, use 'T Find<T>(string path, Transform parent)' instead.")]
	public static F2UUIRotateGesture FindRotate(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIRotateGesture>();
	}

	[Obsolete("Method is obsolete, use T Find<T>() instead.")]
	public static F2UUIScaleGesture FindScale(string path, Transform parent)
	{
		Transform transform = FindTransform(path, parent);
		return transform.GetComponent<F2UUIScaleGesture>();
	}

	/// <summary>
	/// Sets all UIComponents start paused status.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="isPausable">If set to <c>true</c> is pausable.</param>
	public static void SetAllComponentsIsPausableRecursively(Transform parent, bool isPausable)
	{
		// Every F2UUIComponent on the node is set, not just the first. The recursion then visits
		// the whole subtree.
		F2UUIComponent[] components = parent.GetComponents<F2UUIComponent>();
		for (int i = 0; i < components.Length; i++)
		{
			components[i].IsPausable = isPausable;
		}

		for (int i = 0; i < parent.childCount; i++)
		{
			SetAllComponentsIsPausableRecursively(parent.GetChild(i), isPausable);
		}
	}

	/// <summary>
	/// Sets all animation start paused status.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="isPausable">If set to <c>true</c> is pausable.</param>
	public static void SetAllAnimationsIsPausableRecursively(Transform parent, bool isPausable)
	{
		// Only the first F2UAnimation on each node is updated.
		F2UAnimation animation = parent.GetComponent<F2UAnimation>();
		if (animation)
		{
			animation.IsPausable = isPausable;
		}

		for (int i = 0; i < parent.childCount; i++)
		{
			SetAllAnimationsIsPausableRecursively(parent.GetChild(i), isPausable);
		}
	}

	/// <summary>
	/// Sets all animations reset when became visible status.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="reset">If set to <c>true</c> reset.</param>
	public static void SetAllAnimationsResetWhenBecameVisibleRecursively(Transform parent, bool reset)
	{
		F2UAnimation animation = parent.GetComponent<F2UAnimation>();
		if (animation)
		{
			animation.ResetWhenBecameVisible = reset;
		}

		for (int i = 0; i < parent.childCount; i++)
		{
			SetAllAnimationsResetWhenBecameVisibleRecursively(parent.GetChild(i), reset);
		}
	}

	/// <summary>
	/// Sets update hierarchy color status.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public static void SetUpdateHierarchyColorEnableRecursively(Transform parent, bool enable)
	{
		F2UAnimatedObject f2uAnimation = parent.GetComponent<F2UAnimatedObject>();
		if (f2uAnimation)
		{
			f2uAnimation.IsUpdateHierarchyColorEnabled = enable;
		}

		for (int i = 0; i < parent.childCount; i++)
		{
			SetUpdateHierarchyColorEnableRecursively(parent.GetChild(i), enable);
		}
	}

	/// <summary>
	/// Notifies a hierarchy attribute has changed.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="attribute">Attribute.</param>
	public static void UpdateHierarchyAttributeChangedRecursively(Transform parent, HierarchyAttribute attribute)
	{

		//Update childs
		if (parent.childCount > 0)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				// Only children are notified, never the transform passed in. Each child is
				// notified before its own subtree.
				F2UAnimatedObject iAnimation = child.GetComponent<F2UAnimatedObject>();
				if (iAnimation != null)
				{
					iAnimation.OnHierarchyAttributeChanged(attribute);
				}

				UpdateHierarchyAttributeChangedRecursively(child, attribute);
			}
		}
	}

	public enum FitAxes
	{
		Both,
		Horizontal,
		Vertical
	}

	public enum FitMode
	{
		FitOut,
		FitIn
	}

	/// <summary>
	/// Given the original size and the final size, calculates the fit scale.
	/// </summary>
	/// <returns>The fit scale.</returns>
	/// <param name="originalSize">Original size.</param>
	/// <param name="fitSize">Fit size.</param>
	public static float GetFitScale(Vector2 originalSize, Vector2 fitSize, FitAxes fitAxes = FitAxes.Both, FitMode fitMode = FitMode.FitIn)
	{
		// Either scale is infinite or NaN when the matching component of originalSize is 0. No
		// guard is applied here.
		float horizontalScale = fitSize.x / originalSize.x;
		float verticalScale = fitSize.y / originalSize.y;

		// The value 1 is returned only for an enum value outside the cases below.
		float scale = 1;
		switch (fitAxes)
		{
			case FitAxes.Both:
				switch (fitMode)
				{
					case FitMode.FitOut:
						// FitOut uses the larger ratio so both axes cover fitSize, and one axis
						// overflows. FitIn uses the smaller ratio so both axes fit inside. For
						// example, original 200x100 and fit 100x100 give horizontal 0.5 and
						// vertical 1, so FitOut returns 1 and FitIn returns 0.5.
						scale = Mathf.Max(horizontalScale, verticalScale);
						break;
					case FitMode.FitIn:
						scale = Mathf.Min(horizontalScale, verticalScale);
						break;
				}
				break;
			case FitAxes.Horizontal:
				scale = horizontalScale;
				break;
			case FitAxes.Vertical:
				scale = verticalScale;
				break;
		}
		return scale;
	}

	/// <summary>
	/// Blends two colors which do not follow the classic "max alpha 1" rule, but "max alpha 0.5".
	/// </summary>
	/// <returns>The f2 u colors.</returns>
	/// <param name="originalColor">Original color.</param>
	/// <param name="blendedColor">Blended color.</param>
	public static Color BlendF2UColors(Color originalColor, Color blendedColor)
	{
		// Each blended channel is doubled, so 0.5 leaves the original channel unchanged, 0 clears
		// it and 1 doubles it. Results above 1 are not clamped. For example, originalColor.r 0.8
		// with blendedColor.r 0.75 gives 1.5 * 0.8 = 1.2.
		float blendedAlpha = blendedColor.a / 0.5F;
		float blendedRed = blendedColor.r / 0.5F;
		float blendedGreen = blendedColor.g / 0.5F;
		float blendedBlue = blendedColor.b / 0.5F;
		return new Color(blendedRed * originalColor.r, blendedGreen * originalColor.g, blendedBlue * originalColor.b, blendedAlpha * originalColor.a);
	}

	public enum HierarchyAttribute
	{
		Color
	}

	/// <summary>
	/// Gets the hierarchy path from a specific transform instance.
	/// </summary>
	/// <returns>The hierarchy path.</returns>
	/// <param name="transform">Transform.</param>
	public static string GetHierarchyPath(Transform transform)
	{
		string hierarchyPath = string.Empty;
		while (transform != null)
		{
			// Names are prepended while walking up to the root, so the root comes first. For
			// example, a Button under Panel under Root gives "Root/Panel/Button".
			hierarchyPath = hierarchyPath == string.Empty ? transform.name : transform.name + CHILDREN_SEPARATOR + hierarchyPath;
			transform = transform.parent;
		}
		return hierarchyPath;
	}

	public static string GetHierarchyPath(IF2USprite sprite)
	{
		// The sprite's own name is appended after its parent's path, in the same separator format.
		return GetHierarchyPath(sprite.ParentTransform) + CHILDREN_SEPARATOR + ((IF2UAnimatedObject)sprite).Name;
	}
    
	/// <summary>
	/// Determines whether the sprite contains the world position or not.
	/// </summary>
	public static bool HitTest(IF2USprite sprite, Vector3 worldPosition)
	{
		Bounds spriteBounds = sprite.GetWorldBounds();
		// The point is moved to the depth of the bounds centre, so only x and y decide the hit,
		// whatever the point's z.
		worldPosition.z = spriteBounds.center.z;
		return spriteBounds.Contains(worldPosition);
	}
	
	/// <summary>
	/// Determines whether the two sprites intersect or not.
	/// </summary>
	public static bool HitTest(IF2USprite sprite, IF2USprite other)
	{
		Bounds spriteBounds = sprite.GetWorldBounds();
		Bounds otherBounds = other.GetWorldBounds();
        
		//Put both centers at same depth
		Vector3 spriteCenter = spriteBounds.center;
		// Only the copy of the first bounds is shifted in depth, so the test compares x and y
		// overlap only.
		spriteCenter.z = otherBounds.center.z;
		spriteBounds.center = spriteCenter;
        
		return spriteBounds.Intersects(otherBounds);
	}

	/// <summary>
	/// Finds the a IAnimatedObject from a specific transform.
	/// </summary>
	/// <returns>IAnimation instance.</returns>
	/// <param name="transform">Transform.</param>
	/// <param name="notifyErrorIfNotFound">If set to <c>true</c> notify error if not found.</param>
	public static IF2UAnimatedObject FindIAnimatedObject(Transform transform, bool notifyErrorIfNotFound = true)
	{
		F2UAnimatedObject iAnimation = transform.GetComponent<F2UAnimatedObject>();
		if (iAnimation != null)
		{
			return iAnimation;
		}
		
		if (notifyErrorIfNotFound)
		{
			F2ULogManager.F2ULog("Couldn't find animated object on transform = " + GetHierarchyPath(transform), F2ULogManager.Type.Error, transform);
		}
		return null;
	}

    /// <summary>
    /// Find a script of type T at path starting from parent.
    /// </summary>
    /// <returns>A script of type T at path starting from parent or null if not found.</returns>
    /// <param name="relativePath">Relative path.</param>
    /// <param name="parent">Parent.</param>
    /// <typeparam name="T">Script class.</typeparam>
    public static T Find<T>(string relativePath, Transform parent) where T : MonoBehaviour
    {
        return Find<T>(relativePath, parent, true);
    }

    /// <summary>
    /// Find a script of type T at path starting from parent.
    /// </summary>
    /// <returns>A script of type T at path starting from parent or null if not found.</returns>
    /// <param name="relativePath">Relative path.</param>
    /// <param name="parent">Parent.</param>
    /// <typeparam name="T">Script class.</typeparam>
    /// <param name="notifyErrorIfNotFound">If set to <c>true</c> notify error if not found.</param>
    public static T Find<T>(string relativePath, Transform parent, bool notifyErrorIfNotFound) where T : MonoBehaviour
    {
		Transform transform = FindTransform(relativePath, parent, notifyErrorIfNotFound);
		if (transform != null)
		{
			T script = transform.GetComponent<T>();
			// The error is logged with parent as context, not the transform that lacked the
			// script.
			if (script != null)
			{
				return script;
			}
			else
			{
				if (notifyErrorIfNotFound)
				{
					F2ULogManager.F2ULog("Couldn't find script of type = " + typeof(T) + " at path = " + relativePath, F2ULogManager.Type.Error, parent); 
				}
			}
		}
        return null;
    }

    /// <summary>
	/// Find a transform at path starting from parent.
    /// </summary>
    /// <returns>Transform at path starting from parent or null if not found.</returns>
    /// <param name="relativePath">Relative path.</param>
    /// <param name="parent">Parent.</param>
    public static Transform FindTransform(string relativePath, Transform parent)
    {
        return FindTransform(relativePath, parent, true);
    }

    /// <summary>
	/// Find a transform at path starting from parent.
    /// </summary>
    /// <returns>Transform at path starting from parent or null if not found.</returns>
    /// <param name="relativePath">Relative path.</param>
    /// <param name="parent">Parent.</param>
    /// <param name="notifyErrorIfNotFound">If set to <c>true</c> notify error if not found.</param>
	public static Transform FindTransform(string relativePath, Transform parent, bool notifyErrorIfNotFound)
    {
		// relativePath may name nested children using the '/' separator, searched below parent
		// only.
		Transform child = parent.FindChild(relativePath);
		if (child != null)
        {
			return child;
        }
		
		if (notifyErrorIfNotFound)
        {
			F2ULogManager.F2ULog("Transform was not found at path = " + GetHierarchyPath(parent) + F2UUIUtils.CHILDREN_SEPARATOR + relativePath, F2ULogManager.Type.Error, parent);
        }
		return null;
	}

	/// <summary>
	/// Find a script of type T at path starting from scene's root.
	/// </summary>
	/// <returns>A script of type T at path starting from scene's root or null if not found.</returns>
	/// <param name="absolutePath">Absolute path.</param>
	/// <typeparam name="T">Script class.</typeparam>
	public static T Find<T>(string absolutePath, bool notifyErrorIfNotFound = true) where T : MonoBehaviour
	{
		// GameObject.Find only returns active objects, so an inactive object at the path is
		// reported as missing.
		GameObject go = GameObject.Find(absolutePath);
		if (go != null)
		{
			T script = go.GetComponent<T>();
			if (script != null)
			{
				return script;
			}
		}
		
		if (notifyErrorIfNotFound)
		{
			F2ULogManager.F2ULog("Couldn't find script of type = " + typeof(T) + " at path = " + absolutePath, F2ULogManager.Type.Error);
		}
		return null;
	}
	
	/// <summary>
	/// Find a transform at path starting from scene's root.
	/// </summary>
	/// <returns>Transform at path starting from scene's root or null if not found.</returns>
	/// <param name="absolutePath">Absolute path.</param>
	public static Transform FindTransform(string absolutePath, bool notifyErrorIfNotFound = true)
	{
		GameObject go = GameObject.Find(absolutePath);
		if (go != null)
		{
			return go.transform;
		}
		
		if (notifyErrorIfNotFound)
		{
			F2ULogManager.F2ULog("Couldn't find Transform at path = " + absolutePath, F2ULogManager.Type.Error);
		}
		return null;
	}

    /// <summary>
    /// Find a script of type T attached to any object in the scene..
    /// </summary>
    /// <typeparam name="T">Script class.</typeparam>
    /// <param name="notifyErrorIfNotFound">If set to <c>true</c> notify error if not found.</param>
    public static T Find<T>(bool notifyErrorIfNotFound = true) where T : MonoBehaviour
    {
        return Find<T>(typeof(T), notifyErrorIfNotFound);
    }

    /// <summary>
    /// Find a script of type T attached to any object in the scene..
    /// </summary>
    /// <param name="objectType">Script type.</param>
    /// <typeparam name="T">Script class.</typeparam>
    /// <param name="notifyErrorIfNotFound">If set to <c>true</c> notify error if not found.</param>
    public static T Find<T>(Type objectType, bool notifyErrorIfNotFound = true) where T : MonoBehaviour
    {
        // FindObjectOfType searches by objectType. If that object is not a T, the cast yields null
        // and is reported as not found.
        T script = UnityEngine.Object.FindObjectOfType(objectType) as T;
        if (script != null)
        {
            return script;
        }
            
        if (notifyErrorIfNotFound)
        {
            F2ULogManager.F2ULog("Couldn't find script of type = " + objectType, F2ULogManager.Type.Error);
        }
        return null;
    }

	/// <summary>
	/// Loads the animation into the container.
	/// </summary>
	/// <param name="container">Container.</param>
	/// <param name="animationTextAsset">Animation text asset.</param>
	public static F2UAnimation LoadAnimation(Transform container, TextAsset animationTextAsset)
	{
		// Anything already in the container is destroyed immediately, so the container holds only
		// the new animation afterwards.
		F2UUIUtils.DestroyAllChildren(container);
		
		F2UAnimation animation = F2UUIUtils.NewF2UAnimatedSprite();
		// The parent is set before localPosition and localScale, so those values are relative to
		// the container.
		animation.transform.parent = container;
		animation.transform.localPosition = Vector3.zero;
        animation.transform.localScale = Vector3.one;
        
        //Must be assigned after it is attached to hierarchy: there is a scale update that needs the parent
		animation.AnimationBinary = animationTextAsset;
		return animation;
	}

	/// <summary>
	/// Loads the prefab animation.
	/// </summary>
	/// <param name="container">Container.</param>
	/// <param name="animationPrefabPath">Animation prefab name.</param>
	public static F2UAnimation LoadPrefabAnimation(Transform container, string animationPrefabPath)
	{
		F2UUIUtils.DestroyAllChildren(container);

		F2UAnimation animation =  F2UUIUtils.LoadComponentFromResources<F2UAnimation>(animationPrefabPath);
		// The instance is placed under the container with zero offset and unit scale, whatever
		// transform the prefab had.
		animation.transform.parent = container;
		animation.transform.localPosition = Vector3.zero;
		animation.transform.localScale = Vector3.one;
		return animation;
	}

	/// <summary>
	/// Loads the component from resources.
	/// </summary>
	/// <returns>Component of type T.</returns>
	/// <param name="prefabPath">Prefab path.</param>
	/// <typeparam name="T">Component type.</typeparam>
	public static T LoadComponentFromResources<T>(string prefabPath) where T : MonoBehaviour
	{
		// The ".prefab" extension is appended here, so prefabPath must be given without it.
		GameObject prefab = F2UAssetsUtils.LoadAssetAtPath<UnityEngine.GameObject>(prefabPath + ".prefab", true);
		if (prefab != null)
		{
			GameObject instantiatedGameObject = (GameObject) UnityEngine.Object.Instantiate(prefab);
			T component = instantiatedGameObject.GetComponent<T>();

			//Might be instantiated through gameObjectReference
			if (component == null)
			{
				// This falls back to the first T found anywhere below the instantiated root,
				// including the root itself.
				component = instantiatedGameObject.GetComponentInChildren<T>();
			}

			if (component != null)
			{
				// An inactive component object is activated before being returned. Only the object
				// holding T is activated, not its ancestors.
				if (!component.gameObject.activeSelf)
				{
					component.gameObject.SetActive(true);
				}

				return component;
			}
			else
			{
				// When no T is found, the instantiated object is not destroyed and stays in the
				// scene.
				F2ULogManager.F2ULog("Prefab at path = '" + prefabPath + "' does not have a " + typeof(T) +  " script",
					F2ULogManager.Type.Error);
				return null;
			}
		}

		F2ULogManager.F2ULog("Prefab was not found at path = " + prefabPath, F2ULogManager.Type.Error);

		return null;
	}
}
