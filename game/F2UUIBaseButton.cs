using System;
using UnityEngine;

public class F2UUIBaseButton : F2UUIComponent
{
  [SerializeField] protected bool _enableMultitouch;
  [SerializeField] protected string _styleKey;
  [SerializeField] protected F2UText _text;
  [SerializeField] protected bool _throwEventOnPress;
  [SerializeField] protected KeyCode _shortCut;

  /// <summary>
  /// Receives the button on each click; one assignment replaces previous listeners unless they use
  /// +=.
  /// </summary>
  public Action<F2UUIBaseButton> OnClick;

  protected F2UFSM _fsm = new F2UFSM();

  public F2UText Text
  {
    get
    {
      return _text;
    }

    set
    {
      _text = value;
    }
  }

  /// <summary>
  /// Return the control back to your code.
  /// For example: If the button has a click sounds or animations before calling your callback
  /// These animations or sounds will play and then the control will be passed back to you.
  /// By default the sound and animation will trigger your callback.
  /// </summary>
  /// <value><c>true</c> if throw event on press; otherwise, <c>false</c>.</value>
  public bool ThrowEventOnPress
  {
    get
    {
      return _throwEventOnPress;
    }

    set
    {
      _throwEventOnPress = value;
    }
  }

  /// <summary>
  /// Gets or sets the shortcut for the button.
  /// </summary>
  /// <value>The shortcut.</value>
  public KeyCode ShortCut
  {
    get { return _shortCut; }
    set { _shortCut = value; }
  }

  /// <summary>
  /// Gets the style key.
  /// </summary>
  /// <value>The style key.</value>
  public string StyleKey
  {
    get
    {
      return _styleKey;
    }
  }

  public F2UFSM FSM
  {
    get
    {
      return _fsm;
    }
  }

  public override bool EnableMultitouch
  {
    get { return _enableMultitouch; }
  }

  /// <summary>
  /// Notify the event to the observer.
  /// </summary>
  public void NotifyEvent()
  {
    if (OnClick != null)
    {
      OnClick(this);
    }
  }

  /// <summary>
  /// Initialize this instance.
  /// </summary>
  protected override void Initialize()
  {
    base.Initialize();
  }

  /// <summary>
  /// Uninitialize this instance.
  /// </summary>
  protected override void Uninitialize()
  {
    // The state machine is released and nulled, so update must not run after this.
    base.Uninitialize();

    // release Fsm
    if (_fsm != null)
    {
      _fsm.Release();
      _fsm = null;
    }
  }
}
