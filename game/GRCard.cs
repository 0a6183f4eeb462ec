using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Card.
/// </summary>
public class GRCard : MonoBehaviour {
    private const float CARD_FAST_MOVE_SPEED = 0.2f;

    #region inspector
    /// <summary>
    /// Main animation of the card.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _cardAnimation;

    /// <summary>
    /// Animation used to display the flip of the cards.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _cardFlipAnimation;

    /// <summary>
    /// Animation used to display the hold card.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _cardHoldAnimation;

    /// <summary>
    /// Animation used to display the vfx card.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _cardVfxAnimation;

    /// <summary>
    /// Animation used to display the denied card.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _deniedAnimation;

    /// <summary>
    /// Animation used to display the symbols in the hold card.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _cardHoldSymbolsAnimation;

    /// <summary>
    /// Animation used to display the symbols in the flipped card.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _cardFlipSymbolsAnimation;

    /// <summary>
    /// Animation used to display the symbols in the vfx card.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _cardVfxSymbolsAnimation;

    /// <summary>
    /// Animation used to display the symbols in the denied card.
    /// </summary>
    [SerializeField]
    private F2UAdvancedAnimation _cardDeniedSymbolsAnimation;

    /// <summary>
    /// Gesture used to detect tap events.
    /// </summary>
    [SerializeField]
    private F2UUITapGesture _tapGesture;

    /// <summary>
    /// Gesture used to detect drag events.
    /// </summary>
    [SerializeField]
    private F2UUIMultiGesture _dragGesture;
    #endregion

    #region public members
    /// <summary>
    /// Determines if the card is currently flipped.
    /// </summary>
    public bool isFlipped = false;

    /// <summary>
    /// Action triggered when tap detected.
    /// </summary>
    public Action<GRCard> OnCardTapped;
    #endregion

    #region private members
    /// <summary>
    /// Reference to the animation to use to display the symbols on the cards.
    /// </summary>
    private F2UAdvancedAnimation _currentCardSymbolsAnimation;

    /// <summary>
    /// The data.
    /// </summary>
    private GRCardData _data;

    /// <summary>
    /// Final position the card moves to.
    /// </summary>
    private Vector3 newPosition;

    /// <summary>
    /// Final quaternion the card moves to.
    /// </summary>
    private Quaternion newQuaternion;

    /// <summary>
    /// Action called when the move finish.
    /// </summary>
    public Action<GRCard> OnMoveCompleted;

    /// <summary>
    /// Trigger when the drag is completed and the user removes the finger from the device.
    /// </summary>
    public Action<GRCard> OnDragComplete;

    /// <summary>
    /// Trigger when the drag detects the first finger touch on the device.
    /// </summary>
    public Action<GRCard> OnDragStarted;

    /// <summary>
    /// Trigger when the finger moves while it hold on the device.
    /// </summary>
    public Action<GRCard> OnDragging;

    /// <summary>
    /// Trigger when the fixed position wants to be defined.
    /// </summary>
    public Action<GRCard> AdjustFixedPosition;
    #endregion

    #region Public methods
    public GRCardData Data {
        get {
            return _data;
        }
        set {
            this._data = value;
            this.UpdateData();
        }
    }

    public Vector3 newScale = Vector3.one;
    public Vector3 lastPosition = Vector3.zero;

    public float movePercentage = 10.0f;
    #endregion

    #region Unity Messages
    void Awake() {
        _currentCardSymbolsAnimation = _cardFlipSymbolsAnimation;
    }

    void Start() {
        _dragGesture.OnTap = OnTapCard;
        _dragGesture.OnDragStarted = OnDragGestureStarted;
        _dragGesture.OnDragComplete = OnDragGestureComplete;
        _dragGesture.OnDragUpdated = OnDraggingGesture;

        ShowFaceDown();
    }
    #endregion

    /// <summary>
    /// Activate or deactivate the drag
    /// </summary>
    /// <param name="activate">If set to <c>true</c> activate.</param>
    public void ActivateDrag(bool activate = true) {
        _dragGesture.dragEnabled = activate;

        if (activate) {
            _dragGesture.DragConstraint = F2UUIMultiGesture.DragConstraints.Horizontal;
        }
        else {
            _dragGesture.DragConstraint = F2UUIMultiGesture.DragConstraints.Both;
        }
    }

    private void AdjustDragFixedPosition() {
        if (AdjustFixedPosition != null) {
            AdjustFixedPosition(this);
        }
    }

    private void OnDragGestureStarted(F2UUIMultiGesture sender) {
        if (OnDragStarted != null) {
            OnDragStarted(this);
        }
    }

    private void OnDragGestureComplete(F2UUIMultiGesture sender) {
        if (OnDragComplete != null) {
            OnDragComplete(this);
        }
    }

    private void OnDraggingGesture(F2UUIMultiGesture sender) {
        if (OnDragging != null) {
            OnDragging(this);
        }
    }

    private void OnTapCard(F2UUIMultiGesture sender) {
        if (OnCardTapped != null) {
            OnCardTapped(this);
        }
    }

    private void OnTapCardTap(F2UUITapGesture sender) {
        if (OnCardTapped != null) {
            OnCardTapped(this);
        }
    }

    /// <summary>
    /// Moves to position.
    /// </summary>
    /// <param name="position">The new position.</param>
    /// <param name="quaternion">The quaternion.</param>
    public void MoveToPosition(Vector3 position, Quaternion quaternion, Action<GRCard> onMoveCompleted = null) {
        newPosition = position;
        newQuaternion = quaternion;

        // A move that brings no callback of its own keeps the one of the move it takes over.
        if (onMoveCompleted != null) {
            OnMoveCompleted = onMoveCompleted;
        }

        // Only depth is applied at once, so the card's layering is right for the whole move; x and
        // y are animated.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, position.z);

        // An inactive object cannot start coroutines, so an inactive card keeps its target without
        // moving and OnMoveCompleted is not called. A move still under way stops for this one.
        if (gameObject.activeSelf) {
            StopAllCoroutines();
            StartCoroutine(MoveCardToEaseOut());
        }
    }

    /// <summary>Resumes the coroutine.</summary>
    public void ResumeCoroutine() {
        if (gameObject.activeSelf) {
            StartCoroutine(MovingToPosition());
        }
    }

    /// <summary>
    /// Gets triggered when a card has to be moved.
    /// </summary>
    /// <returns>The corutine enumerator.</returns>
    IEnumerator MovingToPosition() {
        float distance = Vector3.Distance(transform.localPosition, newPosition);
        // Total distance, angle and scale change are captured once, so each step covers a fixed
        // share of them: with movePercentage 10, a move takes about 10 steps.
        float angle = Quaternion.Angle(transform.rotation, newQuaternion);
        float dScale = Vector3.Distance(transform.localScale, newScale);

        // Wait until the game is not paused!
        while (F2UAnimationManager.Instance.IsPaused) {
            yield return new WaitForFixedUpdate();
        }

        // Ends only when the position matches exactly; MoveTowards reaches the target exactly, so
        // the loop finishes.
        while (transform.localPosition != newPosition) {
            yield return new WaitForEndOfFrame();
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, newPosition, distance / movePercentage);
            if (transform.rotation != newQuaternion) {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, newQuaternion, angle / movePercentage);
            }
            if (transform.localScale != newScale) {
                transform.localScale = Vector3.MoveTowards(transform.localScale, newScale, dScale / movePercentage);
            }
        }

        // The callback is cleared after it runs so it fires at most once per move.
        if (transform.localPosition == newPosition && OnMoveCompleted != null) {
            OnMoveCompleted(this);
            OnMoveCompleted = null;
        }
    }

    IEnumerator MoveCardToEaseOut(Action<GRCard> onMoveCompleted = null) {
        Vector3 initialPosition = transform.localPosition;
        Vector3 targetPosition = newPosition;

        // Takes 21 steps of 10 out of 200, each after a 0.01 second wait, so about 0.2 seconds at
        // best and longer at low frame rates.
        float duration = 200f;
        float time = 0f;
        float percent = 0f;

        // Wait until the game is not paused!
        while (F2UAnimationManager.Instance.IsPaused) {
            yield return new WaitForFixedUpdate();
        }

        while (time <= duration) {
            percent = GetQuadMovePercent(time, duration);
            // Only position eases; rotation and scale are left unchanged by this path.
            transform.localPosition = Vector3.Lerp(initialPosition, targetPosition, percent);
            time += 10f;

            yield return new WaitForSeconds(0.01f);
        }

        // Snaps to the stored target; a later MoveToPosition call stops this move before it ends.
        transform.localPosition = newPosition;

        if (transform.localPosition == newPosition && OnMoveCompleted != null) {
            OnMoveCompleted(this);
            OnMoveCompleted = null;
        }
    }

    private float GetQuadMovePercent(float t, float d) {
        t /= d;
        // Quadratic ease-out: t=0 gives 0, t=0.5 gives 0.75, t=1 gives 1.
        return -1f * t * (t - 2f);
    }

    public void UpdateData() {
        UpdateCardRank();
    }

    /// <summary>
    /// Shows the card face down.
    /// </summary>
    public void ShowFaceDown(Action<F2UAdvancedAnimation> onCardStopPlaying = null) {
        // The flip animation is reset to frame 0 before the main animation plays, so a face-down
        // card shows no face.
        _cardFlipAnimation.GotoAndStop(0);
        _cardAnimation.GotoAndPlay("flip", onCardStopPlaying);

        isFlipped = false;
    }

    public void ShowFaceUp(Action<F2UAdvancedAnimation> onCardStopPlaying = null, bool flip = true) {
        // Switching back to the flip symbols animation before UpdateCardRank ensures the face-up
        // symbols are the ones given the rank.
        _currentCardSymbolsAnimation = _cardFlipSymbolsAnimation;
        UpdateCardRank();

        _cardAnimation.GotoAndPlay("flip", onCardStopPlaying);

        if (flip) {
            _cardFlipAnimation.GotoAndPlay("flipping");
        } else {
            _cardFlipAnimation.GotoAndPlay("faced_up");
        }

        isFlipped = true;
    }

    public void ShowVfx(Action<F2UAdvancedAnimation> onLabelChanged = null) {
        _currentCardSymbolsAnimation = _cardVfxSymbolsAnimation;
        UpdateCardRank();

        _cardAnimation.GotoAndPlay("vfx");
        _cardVfxAnimation.GotoAndPlay(0, true);
    }

    public void ShowHold(Action<F2UAdvancedAnimation> onLabelChanged = null) {
        _currentCardSymbolsAnimation = _cardHoldSymbolsAnimation;
        UpdateCardRank();

        _cardAnimation.GotoAndPlay("hold");
        _cardHoldAnimation.GotoAndPlay(0, true);
    }

    public void ShowDenied(Action<F2UAdvancedAnimation> onStop = null) {
        _currentCardSymbolsAnimation = _cardDeniedSymbolsAnimation;
        UpdateCardRank();

        _cardAnimation.GotoAndPlay("denied");
        _deniedAnimation.GotoAndPlay(0, true);
    }

    private void UpdateCardRank() {
        // Each suit's label marks the ace frame, and ranks follow in order: with label 20 and rank
        // 5 the frame is 24. This assumes the Ace value is 1.
        int suitLabel = _currentCardSymbolsAnimation.Labels[_data.Suit.ToString().ToLower()];
        int frame = suitLabel;
        if (_data.Rank != GRCardData.CardRank.Ace) {
            frame = suitLabel - 1 + (int)_data.Rank;
        }
        _currentCardSymbolsAnimation.GotoAndStop(frame);
    }

    public void ClearDragEvents() {
        OnDragStarted = null;
        OnDragging = null;
        OnDragComplete = null;
        AdjustFixedPosition = null;

        // Along with clearing the handlers, dragging is turned off; the tap handler is kept.
        _dragGesture.dragEnabled = false;
    }
}
