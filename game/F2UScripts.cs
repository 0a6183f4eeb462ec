/*
 * Provides the runtime plumbing for a 2D toolkit: lazily created manager singletons, a fixed-rate
 * animation ticker, keyframe and tween data, a state machine host, and controller and touch input.
 * The animation manager adds up frame time from either Update or FixedUpdate and steps every
 * registered animation at the configured animation rate, while keyframes carry transform data that
 * blends between poses. The input manager ticks one button state machine per controller button
 * each frame; each button reads its pressed flag from the swappable controller input and reports
 * changes back to the manager, which passes them on to listeners before touches are snapshotted.
 * The animation and input managers are created through F2UManagers.Instance and run their own
 * Initialize right after creation.
 */
using System;
using UnityEngine;

public class F2UAnimationManager : MonoBehaviour
{
    public enum UpdateMethod
    {
        FixedUpdate,
        Update
    }

	/// <summary>
	/// Created on first access through F2UManagers and initialized at once, so build settings are
	/// applied before any caller sees the instance; if F2UManagers.Instance is null the getter
	/// returns null and tries again on the next access.
	/// </summary>
	private static F2UAnimationManager _instance = null;
	public static F2UAnimationManager Instance {
		get{
			if( _instance != null )
			{
				return _instance;
			}
			
			if( F2UManagers.Instance != null )
			{
				_instance = F2UManagers.Instance.CreateNewManagerInstance<F2UAnimationManager>();
                _instance.Initialize();
			}
			
			
			return _instance;
			
		}
	}

    /// <summary>
    /// Time carried over between animation steps; a remainder below one step stays here so the
    /// average step rate matches AnimationsFPS.
    /// </summary>
    private float _deltaTimeSinceLastAnimationsUpdate = 0;
    /// <summary>
    /// Seconds per animation step, kept equal to 1 / AnimationsFPS by that property's setter.
    /// </summary>
    private float _requiredUpdateAnimationsDeltaTime = 0;
    private UpdateMethod _updateAnimationsMethod = UpdateMethod.FixedUpdate;

    private bool _isPaused = false;

    private System.Collections.Generic.List<F2UAnimation> _animations = new System.Collections.Generic.List<F2UAnimation>();

    private float _animationsFPS = 30.0f;
    public UpdateMethod UpdateAnimationsMethod { get { return _updateAnimationsMethod; } }

    /// <summary>
    /// Setting the rate also recomputes the step length, e.g. 30 gives about 0.0333 seconds per
    /// step; zero gives positive infinity, so the accumulator never reaches it and animations stop
    /// advancing.
    /// </summary>
    public float AnimationsFPS
    {
        get { return _animationsFPS; }
        set
        {
            _animationsFPS = value;
            _requiredUpdateAnimationsDeltaTime = 1.0f / value;
        }
    }

    public int TargetFrameRate
    {
        get { return Application.targetFrameRate; }
        set { Application.targetFrameRate = value; }
    }

    /// <summary>
    /// Expressed as steps per second: 50 stores a Time.fixedDeltaTime of 0.02 seconds, and reading
    /// converts back.
    /// </summary>
    public float FixedUpdateFPS
    {
        get { return 1.0f / Time.fixedDeltaTime; }
        set { Time.fixedDeltaTime = 1.0f / value; }
    }

    public bool IsPaused { get { return _isPaused; } }

    /// <summary>
    /// Frame rate and fixed step rate are only overridden when the build settings carry them, while
    /// the animation rate and update method are always copied.
    /// </summary>
    private void Initialize()
    {
        if (F2UBuildSettings.Instance.HasTargetFPSSetting) {
            TargetFrameRate = F2UBuildSettings.Instance.TargetFPS;
        }

        if (F2UBuildSettings.Instance.HasFixedUpdateFPSSetting) { 
            FixedUpdateFPS = F2UBuildSettings.Instance.FixedUpdateFPS;
        }

        AnimationsFPS = F2UBuildSettings.Instance.AnimationsFPS;
        _updateAnimationsMethod = F2UBuildSettings.Instance.UpdateAnimationsMethod;
    }
    
    public void AddAnimation(F2UAnimation animation)
    {
        _animations.Add(animation);
    }

    public void RemoveAnimation(F2UAnimation animation)
    {
        _animations.Remove(animation);
    }

    /// <summary>
    /// Sets the pause flag only on animations that are not F2UAdvancedAnimation, while ResumeAll
    /// clears it on every animation, advanced ones included.
    /// </summary>
    public void PauseAll()
    {
        for (int i = 0; i < _animations.Count; i++)
        {
            F2UAdvancedAnimation advancedAnimation = _animations[i] as F2UAdvancedAnimation;

            if (advancedAnimation == null)
            {
                _animations[i].IsPaused = true;
            }
        }

        _isPaused = true;
    }

    public void ResumeAll()
    {
        for (int i = 0; i < _animations.Count; i++)
        {
            _animations[i].IsPaused = false;
        }

        _isPaused = false;
    }

    /// <summary>
    /// Only one of FixedUpdate and Update drives the animations, chosen by the update method;
    /// inside FixedUpdate Unity reports Time.deltaTime as the fixed step, so the accumulator still
    /// sees real step lengths.
    /// </summary>
    private void FixedUpdate()
    {
        if (_updateAnimationsMethod == UpdateMethod.FixedUpdate)
        {
            CheckForUpdateAnimations();
        }
    }

    private void Update()
    {
        if (_updateAnimationsMethod == UpdateMethod.Update)
        {
            CheckForUpdateAnimations();
        }
    }

    /// <summary>
    /// Runs as many animation steps as the accumulated time covers: at 30 animation FPS and a 60
    /// FPS Update, every second frame steps once; a 0.1 second hitch steps three times in one call
    /// and keeps the small remainder.
    /// </summary>
    private void CheckForUpdateAnimations()
    {
        _deltaTimeSinceLastAnimationsUpdate += Time.deltaTime;

        while (_deltaTimeSinceLastAnimationsUpdate >= _requiredUpdateAnimationsDeltaTime)
        {
            UpdateAnimations();
            _deltaTimeSinceLastAnimationsUpdate -= _requiredUpdateAnimationsDeltaTime;
        }
    }
        
    /// <summary>
    /// Advanced animations that use their own frame rate are skipped, as is any animation whose
    /// GameObject is inactive in the hierarchy; Count is read on every pass, so entries added
    /// during an update are reached in the same loop.
    /// </summary>
    private void UpdateAnimations()
    {
        for (int i = 0; i < _animations.Count; i++)
        {
            F2UAnimation currentAnimation = _animations[i];

            F2UAdvancedAnimation advancedAnimation = currentAnimation as F2UAdvancedAnimation;

            if (advancedAnimation != null)
            {
                if (advancedAnimation.gameObject.activeInHierarchy && !advancedAnimation.UseCustomFrameRate)
                {
                    advancedAnimation.UpdateAnimation();
                }
            }
            else
            {
                if (currentAnimation.gameObject.activeInHierarchy && advancedAnimation == null)
                {
                    currentAnimation.UpdateAnimation();
                }
            }
        }
    }
}

public sealed class F2UKeyFrame
{
    public enum LoopTypes
    {
        None = 0,
		Loop = 1,
		PlayOnce = 2,
        SingleFrame = 3
    }

	public int frame = 0;
	public int textureIndex = 0;
	public LoopTypes loopType;
    public int length = 0;
	public bool tween = false;

	public F2UTransformData transformData = null;

	public F2UKeyFrame (int frame, int textureIndex, LoopTypes loopType, int length, bool tween, F2UTransformData transformData)
	{

		this.frame = frame;
		this.textureIndex = textureIndex;
		this.loopType = loopType;
		this.length = length;
		this.tween = tween;

		this.transformData = transformData;
	}
}

public sealed class F2UKeyFrameAction
{
    public enum ActionTypes
    {
        Stop,
        GotoAndPlay,
        GotoAndStop
    }

	public ActionTypes type;
	public int goToFrame;

	public F2UKeyFrameAction(ActionTypes type, int goToFrame)
	{
		this.type = type;
		this.goToFrame = goToFrame;
	}

}

/// <summary>
/// The quaternion caches the z rotation and is filled only by the eight-argument constructor, which
/// the four-argument one forwards to; rotation blending reads it rather than the rotation field.
/// </summary>
public sealed class F2UTransformData
{
	public Vector2 position;
	public Vector2 scale;
	public float rotation;
	public Color color;
	public bool ease;
	public Vector2 bezierP1;
	public Vector2 bezierP2;
	public Vector2 pivot;
    public Quaternion quaternion;

    public F2UTransformData()
    { 
    
    }

    /// <summary>
    /// Forwards with easing off and zero Bezier control points and pivot.
    /// </summary>
    public F2UTransformData(Vector2 position, Vector2 scale, float rotation, Color color):this(position,scale,rotation,color,false,Vector2.zero,Vector2.zero,Vector2.zero)
    {
              
    }

    public F2UTransformData(Vector2 position, Vector2 scale, float rotation, Color color, bool ease, Vector2 bezierP1, Vector2 bezierP2, Vector2 pivot)
    {

        this.position = position;
        this.scale = scale;
        this.rotation = rotation;
        this.color = color;
        this.ease = ease;
        this.bezierP1 = bezierP1;
        this.bezierP2 = bezierP2;
        this.pivot = pivot;
        this.quaternion = Quaternion.Euler(new Vector3(0, 0, rotation));
    }

    /// <summary>
    /// Writes the blend between this pose and to into resultData, leaving this object unchanged;
    /// time 0 yields this pose and 1 yields to, with easing applied first when this pose's ease
    /// flag is set. Only position, rotation, scale and colour are written; resultData's other
    /// fields keep their values.
    /// </summary>
    public void Interpolate(F2UTransformData to, float time, F2UTransformData resultData)
    {
        if (ease)
        {
            time = EaseTime(time);
        }

        Vector2 position = CalculateNewPosition(to, time);
        float rotation = CalculateNewRotation(to, time);
        Vector2 scale = Vector2.Lerp(this.scale, to.scale, time);
        Color color = Color.Lerp(this.color, to.color, time);

        resultData.position = position;
        resultData.rotation = rotation;
        resultData.scale = scale;
        resultData.color = color;
    }

    /// <summary>
    /// Same blend as the overload above but stores the result in this object, so repeated calls
    /// move position, scale and colour step by step toward to; the quaternion field is not updated
    /// here.
    /// </summary>
    public void Interpolate(F2UTransformData to, float time)
    {
        if (ease)
        {
            time = EaseTime(time);
        }

        Vector2 position = CalculateNewPosition(to, time);
        float rotation = CalculateNewRotation(to, time);
        Vector2 scale = Vector2.Lerp(this.scale, to.scale, time);
        Color color = Color.Lerp(this.color, to.color, time);

        this.position = position;
        this.rotation = rotation;
        this.scale = scale;
        this.color = color;

    }

    /// <summary>
    /// Blends the cached quaternions and reads back the Euler z angle, which Unity reports in the 0
    /// to 360 range; Quaternion.Lerp clamps time to 0..1.
    /// </summary>
    private float CalculateNewRotation(F2UTransformData to, float time)
    {
            return Quaternion.Lerp(this.quaternion, to.quaternion, time).eulerAngles.z;
    }

    private Vector2 CalculateNewPosition(F2UTransformData other, float time)
    {
        return Vector2.Lerp(position, other.position, time);
    }

    private float EaseTime(float time)
    {
        return Bezier(time);
    }

    /// <summary>
    /// Evaluates only the y of a cubic Bezier from (0,0) to (1,1) with control points bezierP1 and
    /// bezierP2, using t directly as the curve parameter, so the x coordinates play no part.
    /// Example: P1.y = 0 and P2.y = 1 give ay = 0, by = 3, cy = -2, i.e. 3t² - 2t³, so t = 0.5 maps
    /// to 0.5 and t = 0.25 maps to 0.15625.
    /// </summary>
    private float Bezier(float t)
    {
        float ay = 3.0f * bezierP1.y;
        float by = 3.0f * (bezierP2.y - bezierP1.y) - ay;
        float cy = 1.0f - ay - by;

        return (cy * t * t * t + by * t * t + ay * t);
    }

}

//Globally executed scripts
public class F2UManagers : F2UBaseManager
{
	/// <summary>
	/// Created by InstantiateSingleton on first access and cached; the animation and input managers
	/// create their instances through it with CreateNewManagerInstance.
	/// </summary>
	private static F2UManagers _instance = null;
	public static F2UManagers Instance {
		get{
			if( _instance != null )
			{
				return _instance;
			}
			
			_instance = InstantiateSingleton<F2UManagers>();
			
			return _instance;
			
		}
	}
}

/// <summary>
/// Base component with a paired initialize and uninitialize: _isInitialized guards both, so
/// Initialize runs once however often Init is called, and Uninitialize runs only after Initialize
/// has run.
/// </summary>
public class F2UScript : MonoBehaviour
{
	
	protected bool _isInitialized = false;
	
	protected virtual void Awake()
	{
		Init();
	}
	
	/// <summary>
	/// Public so callers can initialize before Awake; it does nothing while the component is
	/// disabled, and since Unity still calls Awake on a disabled component, such a component stays
	/// uninitialized until Init is called while enabled. It activates its own GameObject before
	/// initializing.
	/// </summary>
	public void Init()
	{
		if (base.enabled)
		{
			if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
			}

			if(!_isInitialized)
			{
				Initialize();
				_isInitialized = true;
			}
		}
	}
		
	protected virtual void Initialize()
	{
		
	}
	
	protected virtual void OnDestroy()
	{
		Release();
	}
	
	/// <summary>
	/// After this runs _isInitialized is false, so a later Init initializes again.
	/// </summary>
	public void Release()
	{
		if(_isInitialized)
		{
			Uninitialize();
			_isInitialized = false;
		}
	}
	
	protected virtual void Uninitialize()
	{
	}
	
}
		

//Base Scripts
[RequireComponent(typeof (Camera))]
public class F2UCameraManager : MonoBehaviour
{

    public static F2UCameraManager _instance = null;

    /// <summary>
    /// Searches the scene when nothing is cached and logs an error if the search fails, returning
    /// null then; the search repeats on every access while no instance exists.
    /// </summary>
    public static F2UCameraManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            FindInstance();

            if (_instance == null)
            {
                F2ULogManager.F2ULog("Can't find F2UCamera in the scene, F2UCamera must be orthographic and have a size of 1, please create the 2D camera from F2U menu.", F2ULogManager.Type.Error, null);
            }

            return _instance;

        }
    }

    /// <summary>
    /// Unlike Instance, this always searches again and overwrites the cached instance, and it may
    /// add a component to the main camera as a side effect.
    /// </summary>
    public static bool HasInstance
    {
        get
        {
            FindInstance();
            return _instance != null;
        }
    }

    public Camera Camera { get { return camera; } }

    /// <summary>
    /// A second instance only logs an error and still replaces the registered one, so the last to
    /// wake becomes Instance; the orthographic check likewise only logs.
    /// </summary>
    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            F2ULogManager.F2ULog("There 2 F2UCamera in the scene (" + _instance + " and " + this + "), please avoid having more than one " + GetType() + ".", F2ULogManager.Type.Error, gameObject);
        }

        if (!camera.isOrthoGraphic)
        {
            F2ULogManager.F2ULog("F2UCamera doesn't have the correct 2D settings. F2UCamera must be orthographic and have a size of 1, please create the 2D camera from F2U menu.", F2ULogManager.Type.Error, gameObject);
        }

        _instance = this;
    }

    /// <summary>
    /// Falls back to adding the component to Camera.main, but only when that camera is
    /// orthographic; otherwise _instance stays null.
    /// </summary>
    private static void FindInstance()
    {
        _instance = F2UUIUtils.Find<F2UCameraManager>(false);

        if (_instance == null &&  Camera.main != null && Camera.main.isOrthoGraphic)
        {
            _instance = Camera.main.gameObject.AddComponent<F2UCameraManager>();
        }
    }

    private void OnDestroy()
    {
        // Clears the shared instance only when this object is the registered one.
        if (_instance == this)
        {
            _instance = null; 
        }
    }
}

/// <summary>
/// Hosts an F2UFSM that subclasses assign to _fsm and ticks it from Update or FixedUpdate by the
/// update method; the default is Update, the enum's first value, and None stops ticking without
/// releasing the machine.
/// </summary>
public class F2UFSMBehaviour : MonoBehaviour {

    public enum FSMUpdateMethod {
        Update,
        FixedUpdate,
        None
    }

	protected F2UFSM _fsm;
	protected FSMUpdateMethod _updateMethod;

	public F2UFSM FSM {get{return _fsm;}}
		
	public FSMUpdateMethod UpdateMethod {
        get { return _updateMethod; }
        set { _updateMethod = value; }
			}
	
    protected virtual void Update()
    {
		if(_updateMethod == FSMUpdateMethod.Update)
		{
			InternalUpdate();
		}
    }
    
    protected virtual void FixedUpdate()
    {
		if(_updateMethod == FSMUpdateMethod.FixedUpdate)
		{
			InternalUpdate();
		}
    }

	protected virtual void InternalUpdate()
	{
        if (_fsm != null)
        {
            _fsm.Update();
        }
	}

    /// <summary>
    /// Releases the machine and drops the reference, so a subclass overriding this must call the
    /// base to keep the release.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (_fsm != null)
        {
            _fsm.Release();
            _fsm = null;
        }
    }
}

public sealed class F2UFSMTransition {

    public delegate bool OnTransitionDelegate();

    private OnTransitionDelegate _delegate;
    private F2UFSMState _toState;

	public F2UFSMTransition(F2UFSMState toState, OnTransitionDelegate delegateFunction)
	{
		_toState = toState;
		_delegate = delegateFunction;
    }
    
    public F2UFSMState ToState
    {
        get { return _toState; }
    }
    
    /// <summary>
    /// Runs the stored condition; a transition built with a null delegate throws here.
    /// </summary>
    public bool Check()
    {
        return _delegate();
    }
}

/// <summary>
/// Button state machine stepped once per frame: while pressed it goes from Idle or Up to Down, then
/// from Down to Hold; once released it goes from Down or Hold to Up, then from Up to Idle. Hold is
/// re-sent every held frame, while Idle with no press sends nothing. Example: pressed for three
/// frames then released gives Down, Hold, Hold, Up, Idle.
/// </summary>
public class F2UControllerButton
{
    public enum State
    {
        Idle, Down, Hold, Up
    }
    
    private F2UControllerInput.ButtonType _buttonType;
    private State _buttonState;
    private IF2UControllerButtonListener _listener;
    
    public F2UControllerButton(F2UControllerInput.ButtonType buttonType, IF2UControllerButtonListener listener=null)
    {
        _buttonType = buttonType;
        _listener = listener;
    }

    public F2UControllerInput.ButtonType ButtonType { get { return _buttonType; } }
    public State ButtonState { get { return _buttonState; } }
    public IF2UControllerButtonListener Listener { get { return _listener; } set { _listener = value; } }

    /// <summary>
    /// Reads the pressed flag from whatever controller input the input manager holds at that
    /// moment, so swapping ControllerInput changes every button's source from the next frame; it
    /// also creates the input manager if none exists.
    /// </summary>
    public void Update()
    {
        bool isPressed = F2UInputManager.Instance.ControllerInput.IsButtonPressed(_buttonType);

        if (isPressed)
        {
            switch (_buttonState)
            {
                case State.Idle:
                case State.Up:
                    ChangeButtonState(State.Down);
                    break;
                case State.Down:
                case State.Hold:
                    ChangeButtonState(State.Hold);
                    break;
            }
        }
        else
        {
            switch (_buttonState)
            {
                case State.Down:
                case State.Hold:
                    ChangeButtonState(State.Up);
                    break;
                case State.Up:
                    ChangeButtonState(State.Idle);
                    break;
            }
        }
    }

    private void ChangeButtonState(State newState)
    {
        _buttonState = newState;

        if (_listener != null)
        {
            _listener.OnControllerButtonStateChanged(this);
        }
    }
}

/// <summary>
/// The base reports nothing as pressed; subclasses override IsButtonPressed, and the protected
/// keyboard mapping is there for them to use.
/// </summary>
public class F2UControllerInput
{
    public enum ButtonType
    {
        None=0, Left, Right, Up, Down, Enter, Back, Count
    }
    
    public virtual bool IsButtonPressed(ButtonType buttonType)
    {
        return false;
    }

    protected virtual bool IsKeyboardButtonPressed(ButtonType buttonType)
    {
        switch (buttonType)
        {
            case ButtonType.Left:
               return Input.GetKey(KeyCode.LeftArrow);
            case ButtonType.Right:
                return Input.GetKey(KeyCode.RightArrow);
            case ButtonType.Up:
                return Input.GetKey(KeyCode.UpArrow);
            case ButtonType.Down:
				return Input.GetKey(KeyCode.DownArrow);
            case ButtonType.Enter:
			{
				// Enter accepts three keys and Back two; any one of them counts as pressed.
				return Input.GetKey (KeyCode.KeypadEnter) ||  Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Space);
			}
            case ButtonType.Back:
			{
				return Input.GetKey(KeyCode.Backspace) || Input.GetKey(KeyCode.Escape); 

			}
			default:
                return false;
        }
    }
    
}

public class F2UPS3ControllerInput : F2UControllerInput
{

    public override bool IsButtonPressed(ButtonType buttonType)
    {
        return false;
    }

    /// <summary>
    /// Maps each button type to one or more joystick buttons by Unity's named input; None and Count
    /// fall to the default and return false.
    /// </summary>
    private bool IsPS3ButtonPressed(ButtonType buttonType)
    {
        switch (buttonType)
        {
            case ButtonType.Left:
                return Input.GetKey("joystick button 7");
            case ButtonType.Right:
                return Input.GetKey("joystick button 5");
            case ButtonType.Up:
                return Input.GetKey("joystick button 4");
            case ButtonType.Down:
                return Input.GetKey("joystick button 6");
            case ButtonType.Back:
                return Input.GetKey("joystick button 12") || Input.GetKey("joystick button 13");
            case ButtonType.Enter:
                return Input.GetKey("joystick button 3") || Input.GetKey("joystick button 14") || Input.GetKey("joystick button 15");
            default:
                return false;
        }
    }
}

/// <summary>
/// Registers itself as listener of every button it creates and forwards their changes to
/// ControllerInputListeners.
/// </summary>
public class F2UInputManager : MonoBehaviour, IF2UControllerButtonListener
{
    private F2UScreenInput _screenInput = new F2UScreenInput();
    private F2UControllerInput _controllerInput = new F2UControllerInput();

    private System.Collections.Generic.List<F2UControllerButton> _controllerButtons = new System.Collections.Generic.List<F2UControllerButton>();
    private System.Collections.Generic.List<IF2UControllerButtonListener> _controllerInputListeners = new System.Collections.Generic.List<IF2UControllerButtonListener>();

	private static F2UInputManager _instance = null;
	public static F2UInputManager Instance 
    {
		get{
			if( _instance != null )
			{
				return _instance;
			}
			
			if( F2UManagers.Instance != null )
			{
				_instance = F2UManagers.Instance.CreateNewManagerInstance<F2UInputManager>();
                _instance.Initialize();
            }
			
			return _instance;
			
		}
	}

    /// <summary>
    /// Creates one button per type from Left up to but not including Count, which leaves out None:
    /// six buttons in enum order.
    /// </summary>
    private void Initialize()
    {
        for (int i=(int)F2UControllerInput.ButtonType.Left; i<(int)F2UControllerInput.ButtonType.Count; i++)
        {
            F2UControllerInput.ButtonType buttonType = (F2UControllerInput.ButtonType)i;
            _controllerButtons.Add(new F2UControllerButton(buttonType, this));
        }
    }

    public F2UScreenInput ScreenInput
    {
        set { _screenInput = value; }
        get { return _screenInput; }
    }

    public F2UControllerInput ControllerInput
    {
        set { _controllerInput = value; }
        get { return _controllerInput; }
    }
    
    public System.Collections.Generic.List<IF2UControllerButtonListener> ControllerInputListeners
    {
        set { _controllerInputListeners = value; }
        get { return _controllerInputListeners; }
    }

    /// <summary>
    /// Buttons are ticked before touches are refreshed each frame.
    /// </summary>
    private void Update()
    {
        for (int i=0; i<_controllerButtons.Count; i++)
        {
            _controllerButtons[i].Update();
        }

        _screenInput.UpdateTouches();
    }
    
    /// <summary>
    /// Iterates over a copy of the listener list, so a listener may add or remove listeners during
    /// its callback without disturbing this loop; such changes apply from the next notification.
    /// </summary>
    public virtual void OnControllerButtonStateChanged(F2UControllerButton sender)
    {
        System.Collections.Generic.List<IF2UControllerButtonListener> listenerList = new System.Collections.Generic.List<IF2UControllerButtonListener>(_controllerInputListeners);

        for (int i = 0; i < listenerList.Count; i++)
        {
            listenerList[i].OnControllerButtonStateChanged(sender);
        }
    }
}


/// <summary>
/// Holds a snapshot of the current touches keyed by Unity finger id; every query between two
/// UpdateTouches calls sees the same frame's data.
/// </summary>
public class F2UScreenInput
{
    public const int MOUSE_TOUCH_ID = 0;
    public const int NONE_TOUCH_ID = -1;

    private System.Collections.Generic.List<int> _touchIds = new System.Collections.Generic.List<int>();
    private System.Collections.Generic.Dictionary<int, Touch> _touchesPerId = new System.Collections.Generic.Dictionary<int, Touch>();

    public virtual System.Collections.Generic.List<int> TouchIds { get { return _touchIds; } }

    /// <summary>
    /// Needs calling each frame, which the input manager does, for queries to reflect new touches;
    /// it clears both collections first, so ids from the previous frame drop out.
    /// </summary>
    public virtual void UpdateTouches()
    {
        _touchIds.Clear();
        _touchesPerId.Clear();

        for (int i=0; i<Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            _touchIds.Add(touch.fingerId);
            _touchesPerId.Add(touch.fingerId, touch);
        }
    }

    /// <summary>
    /// An unknown id gives Vector3.zero, the same value as a touch at the screen origin; z is
    /// always 0.
    /// </summary>
    public virtual Vector3 GetScreenTouchPosition(int touchId)
    {
        if (_touchesPerId.ContainsKey(touchId))
        {
            Touch touch = _touchesPerId[touchId];
            return new Vector3(touch.position.x, touch.position.y, 0);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// True for any phase other than Ended or Canceled, that is Began, Moved or Stationary; false
    /// for ids not in the snapshot.
    /// </summary>
    public virtual bool IsScreenTouchPressed(int touchId)
    {
        if (_touchesPerId.ContainsKey(touchId))
        {
            Touch touch = _touchesPerId[touchId];
            return !(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
        }

        return false;
    }

    public virtual bool IsScreenTouchPressedWithPhase(int touchId, TouchPhase phase)
    {
        if (_touchesPerId.ContainsKey(touchId))
        {
            Touch touch = _touchesPerId[touchId];
            return touch.phase == phase;
        }

        return false;
    }
}
