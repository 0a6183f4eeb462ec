/*
 * A sprite-based clickable button whose look and click notification are driven by a five-state
 * machine: idle, rollover, pressed, notify-event and disabled. Initialize resolves the sprite,
 * builds the states and their transition conditions, prepares the text, then applies a style-sheet
 * entry. Each OnComponentUpdate call advances the machine one step. States read colors, scale and
 * sound settings from this component through its getters. A click travels from pressed to
 * notify-event, where the sound plays and OnClick listeners are called through NotifyEvent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class F2UUIButton : F2UUIBaseButton, IF2UStylizedObject
{
	/// <summary>
	/// Default tints are grey at half alpha. Pressed is 0.7 and disabled is a darker 0.3. Rollover
	/// sits between them at 0.57.
	/// </summary>
	public static readonly Color DEFAULT_PRESSED_COLOR = new Color(0.7f, 0.7f, 0.7f, 0.5f);
	public static readonly Color DEFAULT_DISABLED_COLOR = new Color(0.3f, 0.3f, 0.3f, 0.5f);
	public static readonly Color DEFAULT_ROLLOVER_COLOR = new Color(0.57f, 0.57f, 0.57f, 0.5f);

	// labels
	private const string SPRITE_NAME = "sprite";

	/// <summary>
	/// When true, InitializeText stops the text's own color updates, and the pressed, disabled and
	/// idle states set the text color. When false, text color is left alone.
	/// </summary>
	[SerializeField] private bool _enableTextTransformations; // forces a text transformation

	/// <summary>
	/// Resolved once in InitializeSprite. The idle, rollover, pressed and disabled states all write
	/// Sprite.Color.
	/// </summary>
	private IF2USprite _sprite;

	// sound
	[SerializeField] private string _soundGroupName = "DefaultSoundGroup";
	[SerializeField] private F2USoundChannel.Priorities _soundPriority = F2USoundChannel.Priorities.Normal;
	/// <summary>
	/// Passed with the group name and priority to F2USoundManager.PlaySound in the notify-event
	/// state. A null or empty value makes HasSound false, so no sound plays.
	/// </summary>
	[SerializeField] private string _onClickSound = string.Empty;
	// colors
	[SerializeField] private Color _pressedColor = DEFAULT_PRESSED_COLOR;
	[SerializeField] private Color _disableColor = DEFAULT_DISABLED_COLOR;
	[SerializeField] private Color _rolloverColor = DEFAULT_ROLLOVER_COLOR;
	// scales
	[SerializeField] private Vector3 _rolloverScale = new Vector3(1.1f, 1.1f, 1);
	[SerializeField] private Color _pressedTextColor = F2UAnimatedObject.DEFAULT_SPRITE_COLOR;
	[SerializeField] private Color _disableTextColor = F2UAnimatedObject.DEFAULT_SPRITE_COLOR;
	// other
	[SerializeField] private bool _waitForSound = true;

	public bool HasSound
	{
		get
		{
			return !string.IsNullOrEmpty(_onClickSound);
		}
	}

	public IF2USprite Sprite
	{
		get
		{
			return _sprite;
		}
	}

	public string SoundGroupName
	{
		get
		{
			return _soundGroupName;
		}
		set
		{
			_soundGroupName = value;
		}
	}

	public Color DisableColor
	{
		get
		{
			return _disableColor;
		}
	}

	public Color DisableTextColor
	{
		get
		{
			return _disableTextColor;
		}
	}

	public bool EnableTextTransformations
	{
		get
		{
			return _enableTextTransformations;
		}
	}

	public string OnClickSound
	{
		get
		{
			return _onClickSound;
		}
	}

	public F2USoundChannel.Priorities SoundPriority
	{
		get
		{
			return _soundPriority;
		}
	}

  /// <summary>
  /// Specifies if the F2UUIButton should wait for the sound complete event
  /// Only applicable if HasSound is true
  /// </summary>
	public bool WaitForSound
	{
		get
		{
			return _waitForSound;
		}
	}

	public Color PressedColor
	{
		get
		{
			return _pressedColor;
		}
	}

	public Color PressedTextColor
	{
		get
		{
			return _pressedTextColor;
		}
	}

	public Color RolloverColor
	{
		get
		{
			return _rolloverColor;
		}
	}

	public Vector3 RolloverScale
	{
		get
		{
			return _rolloverScale;
		}
	}

	/// <summary>
	/// Order matters. InitializeSprite must run before InitializeFSM, because the idle state's
	/// constructor reads Sprite.Color and keeps it as the released color.
	/// </summary>
	protected override void Initialize()
	{
		// needs to be initialized first since it has the collider
		base.Initialize();

		// setup the animated sprite
		InitializeSprite();

		// setup all the logic
		InitializeFSM();

		// setup text colors
		InitializeText();

		// Styling runs after the states exist. The pressed, rollover and disabled states read
		// their colors on each entry, so styled values still apply. The idle state keeps the
		// sprite and text colors it captured at construction.
		if (_styleKey != string.Empty)
		{
			F2UStyleSheetManager.Instance.ApplyStyle(this);
		}
	}

	private void InitializeText()
	{
		if (_enableTextTransformations)
		{
			if (_text != null)
			{
				_text.IsColorUpdateDisabled = true;
			}
			else
			{
				// Only logged, so initialization continues. The states skip text coloring when
				// Text is missing.
				F2ULogManager.F2ULog("enableTextTransformations is checked for " + GetType() + " and a text was not found, please add a text to the button in order to apply text transformations", F2ULogManager.Type.Error, gameObject);
			}
		}
	}

	/// <summary>
	/// Uses the child named by SPRITE_NAME inside the animation when there is one, otherwise the
	/// hit area itself. Color updates are turned off so only the states decide the tint.
	/// </summary>
	private void InitializeSprite()
	{
		// look for the sprite
		_sprite = _animation != null ? _animation.GetChildByName<IF2USprite>(SPRITE_NAME, false) : _hitArea;

		// check if it was found
		if (_sprite != null)
		{
			// disable color updates so they we can have more control
			_sprite.IsColorUpdateDisabled = true;
		}
		else
		{
			F2ULogManager.F2ULog("Sprite for " + GetType() + " was not found", F2ULogManager.Type.Error, gameObject);
		}
	}

	/// <summary>
	/// Builds the five states, each holding this button. For each state it registers the states it
	/// may move to, each paired with the condition method that allows the move. Disabled can be
	/// reached from every other state but leads back only to idle. Notify-event is reachable only
	/// from pressed. The machine starts in idle.
	/// </summary>
	private void InitializeFSM()
	{
		F2UUIButtonIdleState stateIdle = new F2UUIButtonIdleState(this);
		F2UUIButtonRolloverState stateRollover = new F2UUIButtonRolloverState(this);
		F2UUIButtonPressedState statePressed = new F2UUIButtonPressedState(this);
		F2UUIButtonNotifyEventState stateNotifyEvent = new F2UUIButtonNotifyEventState(this);
		F2UUIButtonDisabledState stateDisabled = new F2UUIButtonDisabledState(this);

		// idle
		stateIdle.AddTransition(stateDisabled, stateIdle.GoToDisabledState);
		stateIdle.AddTransition(statePressed, stateIdle.GoToPressedState);
		stateIdle.AddTransition(stateRollover, stateIdle.GoToRolloverState);

		// rollover
		stateRollover.AddTransition(stateDisabled, stateRollover.GoToDisabledState);
		stateRollover.AddTransition(statePressed, stateRollover.GoToPressedState);
		stateRollover.AddTransition(stateIdle, stateRollover.GoToIdleState);

		// pressed
		statePressed.AddTransition(stateDisabled, statePressed.GoToDisabledState);
		statePressed.AddTransition(stateNotifyEvent, statePressed.GoToNotifyEventState);
		statePressed.AddTransition(stateIdle, statePressed.GoToIdleState);
		statePressed.AddTransition(stateRollover, statePressed.GoToRolloverState);

		// notify event
		stateNotifyEvent.AddTransition(stateDisabled, stateNotifyEvent.GoToDisabledState);
		stateNotifyEvent.AddTransition(stateRollover, stateNotifyEvent.GoToRolloverState);
		stateNotifyEvent.AddTransition(stateIdle, stateNotifyEvent.GoToIdleState);

		// disable
		stateDisabled.AddTransition(stateIdle, stateDisabled.GoToIdleState);

		// push states
		_fsm.CurrentState = stateIdle;
	}

	public override void OnComponentUpdate()
	{
		base.OnComponentUpdate();

		// update the fsm
		_fsm.Update();
	}

	/// <summary>
	/// Each attribute is read with the current value passed as the fallback, so an attribute
	/// missing from the tag keeps its serialized value. ThrowEventOnPress and ShortCut live in the
	/// base class and are set through their properties.
	/// </summary>
	public void SetAttributesFromStyle(F2UXMLTag styleTag)
	{
		// F2UUIBaseButton
		ThrowEventOnPress = styleTag.GetBoolAttribute("throwEventOnPress", ThrowEventOnPress);
		ShortCut = (KeyCode)styleTag.GetEnumAttribute("shortcut", ShortCut);

		// F2UUIButton
		_soundGroupName = styleTag.GetStringAttribute("soundGroupName", _soundGroupName);
		_soundPriority = (F2USoundChannel.Priorities)styleTag.GetEnumAttribute("soundPriority", _soundPriority);
		_onClickSound = styleTag.GetStringAttribute("onClickSound", _onClickSound);

		_pressedColor = styleTag.GetColorAttribute("pressedColor", _pressedColor);
		_disableColor = styleTag.GetColorAttribute("disableColor", _disableColor);
		_rolloverColor = styleTag.GetColorAttribute("rolloverColor", _rolloverColor);
		_rolloverScale = styleTag.GetVectorAttribute("rolloverScale", _rolloverScale);

		_enableTextTransformations = styleTag.GetBoolAttribute("enableTextTransformations", _enableTextTransformations);
		_pressedTextColor = styleTag.GetColorAttribute("pressedTextColor", _pressedTextColor);
		_disableTextColor = styleTag.GetColorAttribute("disableTextColor", _disableTextColor);
		_waitForSound = styleTag.GetBoolAttribute("waitForSound", _waitForSound);
	}

	// explicit implementations because unity doesn't permit overwriting
	// of the 'transform' property
	Transform IF2UStylizedObject.transform
	{
		get
		{
			return transform;
		}
	}

	string IF2UStylizedObject.StyleKey
	{
		get
		{
			return StyleKey;
		}
	}
}
