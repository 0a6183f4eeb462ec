/*
 * A text-only button that opens a URL when clicked. It uses the same five-state machine as
 * F2UUIButton but hit-tests and tints its text instead of a sprite. Initialize finds the child
 * text by name, builds the states, then applies a style. The notify-event state calls OpenURL,
 * which validates the address, opens it and marks the link visited. From then on the idle state
 * shows the visited color.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class F2UUIHyperlinkButton : F2UUIBaseButton , IF2UStylizedObject
{
	/// <summary>
	/// All defaults are at half alpha and are used only as text colors.
	/// </summary>
	public static readonly Color DEFAULT_PRESSED_COLOR = new Color(0.03f, 0.37f, 0.007f, 0.5f);
	public static readonly Color DEFAULT_DISABLED_COLOR = new Color(0.3f, 0.3f, 0.3f, 0.5f);
	public static readonly Color DEFAULT_ROLLOVER_COLOR = new Color(0.67f, 0.67f, 0.67f, 0.5f);
	public static readonly Color DEFAULT_VISITED_COLOR = new Color(0.42f, 0.42f, 0.42f, 0.5f);

	// url
	[SerializeField] private string _url;

	// labels
	private const string SPRITE_NAME = "sprite";
	/// <summary>
	/// Name of the child text found in Initialize. That text is both the tinted element and the hit
	/// target.
	/// </summary>
	private const string TEXT_NAME = "text";

	// sound
	[SerializeField] private string _soundGroupName = "DefaultSoundGroup";
	[SerializeField] private F2USoundChannel.Priorities _soundPriority = F2USoundChannel.Priorities.Normal;
	[SerializeField] private string _onClickSound = string.Empty;
	private bool _isWaitingForSound;
	/// <summary>
	/// Set by OpenURL and read by the idle state on each entry. Only the IsVisited setter clears
	/// it.
	/// </summary>
	private bool _isVisited;

	// colors
	[SerializeField] private Color _rolloverTextColor = DEFAULT_ROLLOVER_COLOR;
	private Color _previousColor;
	[SerializeField] private Color _pressedTextColor = DEFAULT_PRESSED_COLOR;
	[SerializeField] private Color _disableTextColor = DEFAULT_DISABLED_COLOR;
	[SerializeField] private Color _visitedTextColor = DEFAULT_VISITED_COLOR;
	private Color _previousTextColor;
	[SerializeField] private bool _waitForSound = true;

	public bool HasSound
	{
		get
		{
			return !string.IsNullOrEmpty(_onClickSound);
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

	public Color DisableTextColor
	{
		get
		{
			return _disableTextColor;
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

	public Color RolloverTextColor
	{
		get
		{
			return _rolloverTextColor;
		}
	}

	public Color PressedTextColor
	{
		get
		{
			return _pressedTextColor;
		}
	}

	public Color VisitedTextColor
	{
		get
		{
			return _visitedTextColor;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="F2UUIHyperlinkButton"/> is visited.
	/// </summary>
	/// <value><c>true</c> if is visited; otherwise, <c>false</c>.</value>
	public bool IsVisited
	{
		get
		{
			return _isVisited;
		}

		set
		{
			_isVisited = value;
		}
	}

	/// <summary>
	/// Gets or sets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public String URL
	{
		get
		{
			return _url;
		}

		// Not validated when set. OpenURL checks the address before opening it.
		set
		{
			_url = value;
		}
	}

	/// <summary>
	/// Text is replaced by the child found by name, overriding any serialized text. This must
	/// happen before InitializeFSM, because the idle state's constructor reads Text.Color.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();

		// Find the text
		Text = F2UUIUtils.Find<F2UText>(TEXT_NAME, transform);

		// setup all the logic
		InitializeFSM();

		// Styling comes after the states are built. The pressed, rollover and disabled text colors
		// are read on each state entry, so styled values apply.
		if (_styleKey != string.Empty)
		{
			F2UStyleSheetManager.Instance.ApplyStyle(this);
		}
	}

	private void InitializeFSM()
	{
		F2UUIHyperlinkButtonIdleState stateIdle = new F2UUIHyperlinkButtonIdleState(this);
		F2UUIHyperlinkButtonRolloverState stateRollover = new F2UUIHyperlinkButtonRolloverState(this);
		F2UUIHyperlinkButtonPressedState statePressed = new F2UUIHyperlinkButtonPressedState(this);
		F2UUIHyperlinkButtonNotifyEventState stateNotifyEvent = new F2UUIHyperlinkButtonNotifyEventState(this);
		F2UUIHyperlinkButtonDisabledState stateDisabled = new F2UUIHyperlinkButtonDisabledState(this);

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
	/// Sets the attributes from style.
	/// </summary>
	/// <param name="styleTag">Style tag.</param>
	public void SetAttributesFromStyle(F2UXMLTag styleTag)
	{
		// Missing attributes keep their current values. Unlike F2UUIButton, throwEventOnPress is
		// not read from the style here.
		_url = styleTag.GetStringAttribute("url" , _url);

		// F2UUIBaseButton
		ShortCut = (KeyCode)styleTag.GetEnumAttribute("shortcut", ShortCut);

		// F2UUIHyperlinkButton
		_soundGroupName = styleTag.GetStringAttribute("soundGroupName", _soundGroupName);
		_soundPriority = (F2USoundChannel.Priorities)styleTag.GetEnumAttribute("soundPriority", _soundPriority);
		_onClickSound = styleTag.GetStringAttribute("onClickSound", _onClickSound);
		_rolloverTextColor = styleTag.GetColorAttribute("rolloverTextColor", _rolloverTextColor);
		_pressedTextColor = styleTag.GetColorAttribute("pressedTextColor", _pressedTextColor);
		_visitedTextColor = styleTag.GetColorAttribute("visitedTextColor", _visitedTextColor);
		_disableTextColor = styleTag.GetColorAttribute("disableTextColor", _disableTextColor);
		_waitForSound = styleTag.GetBoolAttribute("waitForSound", _waitForSound);
	}

	/// <summary>
	/// Opens the URL.
	/// </summary>
	public void OpenURL()
	{
		// Opens only a non-empty, well-formed address. The macOS editor and player use the open
		// command through F2UCommandUtils, and other platforms use Application.OpenURL. The link
		// is marked visited only when an address was actually opened.
		if(_url != string.Empty && ValidateURL())
		{
			if(Application.platform == RuntimePlatform.OSXEditor ||
			   Application.platform == RuntimePlatform.OSXPlayer)
			{
				// Single quotes become %27, so the URL cannot end the single-quoted argument
				// passed to the command.
				F2UCommandUtils.RunCommand("open", "-a Safari '" + _url.Replace("'", "%27") + "'", true);
			}
			else
			{
				Application.OpenURL(_url);
			}

			_isVisited = true;
		}
	}
	
	/// <summary>
	/// Validate the URL.
	/// </summary>
	private bool ValidateURL()
	{
		// RelativeOrAbsolute accepts relative references as well, so both "page.html" and a full
		// http address pass, while a string containing a space fails.
		return Uri.IsWellFormedUriString(_url, UriKind.RelativeOrAbsolute);
	}
	
	/// <summary>
	/// Constructs the URL.
	/// </summary>
	private void ConstructURL()
	{
		if(_url != string.Empty)
		{
			UriBuilder builder = new UriBuilder(_url);
			_url = builder.Uri.AbsolutePath;
		}
	}

	/// <summary>
	/// Gets the world bounds.
	/// </summary>
	/// <returns>The world bounds.</returns>
	public override Bounds GetWorldBounds()
	{
		// Bounds come from the text, matching its role as the hit target.
		return _text.GetWorldBounds();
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
