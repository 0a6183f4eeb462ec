/*
 * Tap-selected text field edited through the touch screen keyboard. Selecting opens the keyboard
 * and tints the sprite; each update while selected copies the keyboard text back, cuts it to the
 * length limit, raises OnTextChanged on a change and retints by validity; deselecting hides the
 * keyboard and restores the saved colour. Assigning Text pushes the value to an open keyboard and
 * the display without raising events. The display shows the text as typed, or masked for password
 * fields.
 */
using UnityEngine;
using System;

/// <summary>
/// Tap-activated text field that edits through the mobile keyboard and tints its sprite when the
/// text fails validation for the keyboard type.
/// </summary>
public class F2UUITextInput : F2UUITapGesture, IF2UStylizedObject
{
    /// <summary>
    /// Decides how SetDisplayText shows the text: both field types use FadeOut overflow, and
    /// passwords show only mask characters.
    /// </summary>
    public enum Type
    {
        InputField,
        MultilineInputField,
        PasswordField
    };

    public const int SPACES_PER_TAB = 3;
    public const char BACK_SPACE_CHAR = '\b';
    public const char NEW_LINE_CHAR = '\n';
    public const char TAB_CHAR = '\t';

    private const char UNITY_INPUT_NEWLINE_CHAR = '\r';
    private const char UNITY_LEFT_ARROW_CHAR = (char)63234;
    private const char UNITY_UP_ARROW_CHAR = (char)63232;
    private const char UNITY_RIGHT_ARROW_CHAR = (char)63235;
    private const char UNITY_DOWN_ARROW_CHAR = (char)63233;
    private const char ESCAPE_CHAR = (char)27;

    private const string SPRITE_NAME = "sprite";
    private const string TEXT_NAME = "text";    

    private const float TEXT_CURSOR_WIDTH = 0.0043f;
    public const float MAX_TIME_TO_UPDATE_CURSOR = 0.55f;

    [SerializeField]
    private string _styleKey;

    [SerializeField]
    protected Type _inputType;

    /// <summary>
    /// Cast straight to TouchScreenKeyboardType when opening, so its values must match that enum;
    /// it also chooses the validation rule.
    /// </summary>
    [SerializeField]
    private F2UTextInputUtils.InputType _keyboardType;

    /// <summary>
    /// Written to the static TouchScreenKeyboard.hideInput on each open, so it affects the whole
    /// keyboard, not just this field.
    /// </summary>
    [SerializeField]
    private bool _keyboardHideInput;

    [SerializeField]
    private bool _keyboardAutoCorrection;

    [SerializeField]
    private bool _keyboardSecure;

    [SerializeField]
    private bool _keyboardAlert;

    [SerializeField]
    private string _keyboardPlaceHolderText;

    /// <summary>
    /// The child named "text"; SetDisplayText uses it without a null check.
    /// </summary>
    protected F2UText _displayText;

    [Multiline]
    [SerializeField]
    protected string _text = "Text";

    /// <summary>
    /// Enforced only on keyboard input; the Text setter and style text are not cut.
    /// </summary>
    [SerializeField]
    private int _maxTextLength = int.MaxValue;
    
    [SerializeField]
    private string _passwordMask = "*";

    /// <summary>
    /// Tint while selected with valid text.
    /// </summary>
    [SerializeField]
    private Color _selectedColor = new Color(0.75f, 0.75f, 0.75f, 0.5f);
    /// <summary>
    /// Colour saved on selection and put back on deselection.
    /// </summary>
    private Color _onSelectedSpriteColor = Color.clear;
    public static readonly Color INVALID_COLOR = new Color(0.9f, 0.4f, 0.4f, 0.5f);

    public Action<F2UUITextInput> OnTextChanged;
    public Action<F2UUITextInput> OnSelectedCallback;
    public Action<F2UUITextInput> OnUnSelectedCallback;
    public Action<F2UUITextInput> OnKeyboardDoneClicked;

    /// <summary>
    /// Set by OpenMobileKeyboard and cleared by HideMobileKeyboard, including when the keyboard
    /// reports done.
    /// </summary>
    private TouchScreenKeyboard _openedKeyboard;
    private IF2USprite _sprite;    

    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            // No length limit, validity tint or OnTextChanged here, unlike keyboard input.
            _text = value;            
            if (_openedKeyboard != null)
                _openedKeyboard.text = _text;

            SetDisplayText(_text);
        }
    }

    public F2UText DisplayText
    {
        get
        {
            return _displayText;
        }
    }

    public string StyleKey
    {
        get
        {
            return _styleKey;
        }
    }

    protected virtual Type InputType
    {
        get
        {
            return _inputType;
        }
    }

    protected override void Initialize()
    {
        base.Initialize();        
        if (_displayText == null && _animation != null) {
            _displayText = _animation.GetChildByName<F2UText>(TEXT_NAME);
        }        
        // Without an animation the hit area is tinted instead of a child sprite.
        _sprite = _animation != null ? _animation.GetChildByName<IF2USprite>(SPRITE_NAME) : _hitArea;

        // The display is only written in play mode.
        if (Application.isPlaying) {
            if (_displayText != null)
                SetDisplayText(_text);
        }

        if (_styleKey != string.Empty) {
            F2UStyleSheetManager.Instance.ApplyStyle(this);
        }       
    }

    /// <summary>
    /// Controller buttons are ignored here.
    /// </summary>
    public override void OnControllerButtonStateChanged(F2UControllerButton sender){}

    public override void OnSelected()
    {
        // The keyboard opens with the current text, so editing goes on from it.
        OpenMobileKeyboard();
        if (_animation != null && _animation.Labels.ContainsKey(ON_SELECTED_LABEL_NAME)) {
            // Saves the label playing now so OnDeselected can return to it.
            _onSelectedLabel = _animation.GetCurrentLabel();
            _onSelectedSpriteColor = _sprite.Color;
            _animation.GotoAndPlay(ON_SELECTED_LABEL_NAME);
        } else {
            // Stores the colour so that OnDeselected can restore it, with or without a selection
            // label.
            _onSelectedSpriteColor = _sprite.Color;
            _sprite.Color = _selectedColor;
        }

        if (!F2UTextInputUtils.IsValid(_keyboardType, _text)) {
            // Validation runs after the highlight so that an invalid colour overrides it.
            _sprite.Color = INVALID_COLOR;
        }

        if (OnSelectedCallback != null)
            OnSelectedCallback(this);

        // Turns off controller navigation while typing; OnDeselected turns it back on.
        F2UUISelectionManager.Instance.IsControllerInputEnabled = false;
    }

    public override void OnDeselected()
    {        
        HideMobileKeyboard();
        // A null label means the colour path was taken in OnSelected.
        if (_onSelectedLabel == null) {
            _sprite.Color = _onSelectedSpriteColor;
        }        
        else {
            _animation.GotoAndPlay(_onSelectedLabel);
            // The tint set while typing is taken off too.
            _sprite.Color = _onSelectedSpriteColor;
        }

        if (OnUnSelectedCallback != null)
            OnUnSelectedCallback(this);

        F2UUISelectionManager.Instance.IsControllerInputEnabled = true;
    }   

    protected override void NotifyEvent()
    {
        base.NotifyEvent();
        if (!IsSelected) {
            // A tap selects the field through the selection manager, which leads to OnSelected and
            // the keyboard.
            F2UUISelectionManager.Instance.SelectComponent(this, false);
        }
    }

    public override void OnComponentUpdate()
    {
        base.OnComponentUpdate();
        // The keyboard is polled only while selected and when a display text exists.
        if (_displayText != null && IsSelected) {                            
            UpdateMobileKeyBoardInput();
        }
    }

    private void OpenMobileKeyboard()
    {
        TouchScreenKeyboard.hideInput = _keyboardHideInput;
        _openedKeyboard = TouchScreenKeyboard.Open(_text, (TouchScreenKeyboardType)_keyboardType, _keyboardAutoCorrection, false, _keyboardSecure, _keyboardAlert, _keyboardPlaceHolderText);
    }

    private void HideMobileKeyboard()
    {
        if (_openedKeyboard != null) {
            // Deactivating closes the keyboard; dropping the reference stops polling.
            _openedKeyboard.active = false;
            _openedKeyboard = null;                        
        }
    }

    private void UpdateMobileKeyBoardInput()
    {
        if (_openedKeyboard != null) {        
            var currentText = _openedKeyboard.text;
            // Cuts the text back to the limit at once, a longer paste included.
            if (currentText.Length > _maxTextLength) {
                // Example: with a limit of 5, pasting "abcdefg" gives "abcde", which is also
                // written back to the keyboard.
                currentText = currentText.Substring(0, _maxTextLength);
                _openedKeyboard.text = currentText;
            }
            SetCurrentText(currentText);

            if (_openedKeyboard.done) {
                if (OnKeyboardDoneClicked != null)
                    OnKeyboardDoneClicked(this);
                // The finished keyboard is let go, so done is told once.
                HideMobileKeyboard();
            }
        }
    }

    private void SetCurrentText(string currentText)
    {        
        // Events fire only on a real change, so unchanged frames raise nothing.
        if (_text != currentText) {
            _text = currentText;
            SetDisplayText(currentText);

            if (OnTextChanged != null)
                OnTextChanged(this);
        }

        // Refreshes the tint every frame, not just on change, so it tracks validity as the user
        // types.
        if (IsSelected) {
            if (F2UTextInputUtils.IsValid(_keyboardType, _text)) {
                _sprite.Color = _selectedColor;
            } else {
                _sprite.Color = INVALID_COLOR;
            }
        }
    }

    private void SetDisplayText(string text)
    {        
        switch (InputType) {
            case Type.InputField:                
                _displayText.Overflow = F2UText.OverflowType.FadeOut;
                _displayText.Text = text;            
                break;
            case Type.MultilineInputField:                
                _displayText.Overflow = F2UText.OverflowType.FadeOut;
                _displayText.Text = text;           
                break;
            case Type.PasswordField:
                string newText = string.Empty;
                // Example: "abc" with the mask "*" shows "***".
                for (int i = 0; i < text.Length; i++) {
                    // Uses only the first mask character; an empty mask throws here.
                    newText += _passwordMask[0];
                }
                _displayText.Text = newText;
                break;
        }
    }

    public void SetAttributesFromStyle(F2UXMLTag styleTag)
    {
        // Style text bypasses the length limit and reaches the display only if Initialize writes
        // it later.
        _text = styleTag.GetStringAttribute(TEXT_NAME, _text);
        _maxTextLength = styleTag.GetIntAttribute("maxTextLength", _maxTextLength);
        _inputType = (Type)styleTag.GetEnumAttribute("type", _inputType);
        _selectedColor = styleTag.GetColorAttribute("selectedColor", _selectedColor);
        _keyboardHideInput = styleTag.GetBoolAttribute("keyboardHideInput", _keyboardHideInput);
        _keyboardAutoCorrection = styleTag.GetBoolAttribute("keyboardAutoCorrection", _keyboardAutoCorrection);
        _keyboardSecure = styleTag.GetBoolAttribute("keyboardSecure", _keyboardSecure);
        // The attribute key is spelt "keyboarAlert"; style sheets must use that spelling.
        _keyboardAlert = styleTag.GetBoolAttribute("keyboarAlert", _keyboardAlert);
        _keyboardPlaceHolderText = styleTag.GetStringAttribute("keyboardPlaceHolderText", _keyboardPlaceHolderText);
    }

    #region IF2UStylizedObject implementation

    Transform IF2UStylizedObject.transform
    {
        get { return transform; }
    }

    #endregion
}
