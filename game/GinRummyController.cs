using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class GinRummyController.
/// </summary>
public class GinRummyController : MonoBehaviour {
    #region inspector
    /// <summary>
    /// Determines if log is enabled.
    /// </summary>
    public bool log;

    /// <summary>
    /// Reference to the deck.
    /// </summary>
    public GRDeck deck;

    /// <summary>
    /// The card prefab.
    /// </summary>
    public GRCard cardPrefab;

    /// <summary>
    /// The seats.
    /// </summary>
    public List<GRSeat> seats = new List<GRSeat>(2);

    /// <summary>
    /// The discard pile
    /// </summary>
    public GRDiscardPile discardPile;
    #endregion

    #region Singleton
    private static GinRummyController _instance = null;
    public static GinRummyController Instance {
        get {
            // Resolved lazily from the scene, and reset to null in OnDestroy so a reloaded scene
            // finds its new controller.
            if (_instance == null) {
                _instance = FindObjectOfType<GinRummyController>();
            }
            return _instance;
        }
    }
    #endregion

    #region Public members
    /// <summary>
    /// Reference to the finite state machine.
    /// </summary>
    public F2UFSM FSM {
        get {
            return _fsm;
        }
    }
    #endregion

    #region Private members
    /// <summary>
    /// Reference to the finite state machine.
    /// </summary>
    private F2UFSM _fsm;
    #endregion

    #region Unity Messages

    /// <summary>
    /// Intializes this instance.
    /// </summary>
    void Awake() {
        if (_instance == null) {
            _instance = this;
        }

        // Initialization runs in Awake so the pool, deck, seats and state machine exist before any
        // Start, including Start on other objects.
        Initialize();
    }

    /// <summary>
    /// Method called before the 1 frame update
    /// </summary>
    void Start() {
        AdManager.Instance.ShowBannerAds();
        AdManager.Instance.TryToShowInterstitial();
    }

    /// <summary>
    /// While the quit prompt is requested in a frame, the state machine is not advanced for that
    /// frame.
    /// </summary>
    void Update() {
        // Escape key asks to quit while the game is not paused
        if (Input.GetKeyDown(KeyCode.Escape) && !F2UAnimationManager.Instance.IsPaused) {
            F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
            GRPopupsController.Instance.ShowGameCloseAlertPopup(OnExitApplicationButtonClick);
        } else
            _fsm.Update();
    }

    void OnDestroy() {
        _instance = null;
    }
    #endregion
    #region Private methods
    /// <summary>
    /// Initialize this instance.
    /// </summary>
    private void Initialize() {
        // The card pool is filled before the deck is initialized, and the seats are set up before
        // the state machine.
        InitializeCardsPool();
        deck.InitializeDeck();
        InitializeSeats();

        InitializeFSM();
    }

    /// <summary>
    /// Initializes the cards pool.
    /// </summary>
    private void InitializeCardsPool() {
        F2UManagers.Instance.CreateNewManagerInstance<FPLObjectPoolManager>();
        // Exactly 52 pooled cards, one for each card in a standard deck.
        FPLObjectPoolManager.Instance.FillFromPrefab<GRCard>(cardPrefab, GRDeckData.DECK_SIZE);
    }

    /// <summary>
    /// Initializes the seats.
    /// </summary>
    private void InitializeSeats() {
        List<GRSeatData> seatsData = new List<GRSeatData>(2);

        for (int x = 0; x < seats.Count; x++) {
            GRSeat newSeat = seats[x];
            GRSeatData newSeatData = null;

            if (newSeat.isBot) {
                newSeatData = new GRSeatData(new GRBotPlayer(newSeat));
            } else {
                newSeatData = new GRSeatData(new GRPlayer(newSeat));
            }
            newSeat.Data = newSeatData;

            // Each seat is linked to the previous one, and the last seat wraps to the first,
            // forming a turn ring; with 2 seats each one points to the other.
            if (x > 0) {
                seats[x - 1].Data.nextSeat = newSeat.Data;
            }

            if (x + 1 == seats.Count) {
                newSeat.Data.nextSeat = seats[0].Data;
            }

            seatsData.Add(newSeatData);
        }

        // The logic receives the seat data in the same order as the seats list, which is the turn
        // order.
        GinRummyLogic.Instance.Initialize(seatsData);
    }

    /// <summary>
    /// Gets call when a card draw is complete. This card is the one that comes to player seat.
    /// </summary>
    /// <param name="card">Card reference.</param>
    public void OnCardDrawComplete(GRCard card) {
        GinRummyLogic.Instance.currentSeat.player.seat.AddCard(card);
    }

    /// <summary>
    /// Starts the new hand.
    /// </summary>
    public void StartNewHand() {
        GinRummyLogic.Instance.StartNewHand();
        Instance.deck.StartNewHand();
        // The view's data is taken only after the logic has started the hand, so it shows the new
        // pile.
        discardPile.Data = GinRummyLogic.Instance.discardPile;
        SetDealerAnimation();
    }

    /// <summary>
    /// Starts the new game.
    /// </summary>
    public void StartNewGame() {
        ClearMeldsAndDeadwood();
    }

    /// <summary>
    /// Clears the melds and deadwood.
    /// </summary>
    public void ClearMeldsAndDeadwood() {
        for (int i = 0; i < seats.Count; i++) {
            seats[i].ClearMeldsAndDeadwood();
        }
    }

    private void SetDealerAnimation() {
        for (int i = 0; i < seats.Count; i++) {
            seats[i].portraitDealerAnimation.GotoAndPlay("hidden");
            seats[i].landscapeDealerAnimation.GotoAndPlay("hidden");
        }

        // All dealer markers are hidden first, then only the current seat's marker is shown.
        GinRummyLogic.Instance.currentSeat.player.seat.portraitDealerAnimation.GotoAndPlay("shown");
        GinRummyLogic.Instance.currentSeat.player.seat.landscapeDealerAnimation.GotoAndPlay("shown");
    }

    /// <summary>
    /// Called when the exit aplication buttons was clicked.
    /// </summary>
    /// <param name="sender">Reference to the object that invoked the delegate.</param>
    private void OnExitApplicationButtonClick(F2UUIBaseButton sender) {
        Application.Quit();
    }

    /// <summary>
    /// Initializes the finite state machine
    /// </summary>
    private void InitializeFSM() {
        _fsm = new F2UFSM();

        GRDealUnstartedState unstarted = new GRDealUnstartedState();
        GRDealingInitialCardsState dealing = new GRDealingInitialCardsState();
        GRDrawingACardState drawing = new GRDrawingACardState();
        GRDiscardingCardState discarding = new GRDiscardingCardState();
        GRKnockState knock = new GRKnockState();
        GRRoundResultsState roundResults = new GRRoundResultsState();

        unstarted.AddTransition(dealing, unstarted.GotoDealingInitialCardsState);
        dealing.AddTransition(drawing, dealing.GotoDrawingACardState);
        drawing.AddTransition(discarding, drawing.GotoDiscardingState);
        discarding.AddTransition(drawing, discarding.GotoDrawingState);
        discarding.AddTransition(knock, discarding.GotoKnockState);
        discarding.AddTransition(roundResults, discarding.GotoEndOfHandState);
        knock.AddTransition(roundResults, knock.GotoNextState);
        roundResults.AddTransition(unstarted, roundResults.GotoNextState);

        _fsm.AddState(unstarted);
        _fsm.AddState(dealing);
        _fsm.AddState(drawing);
        _fsm.AddState(discarding);
        _fsm.AddState(knock);
        _fsm.AddState(roundResults);

        // Every state must be added before the current state is set; the flow is unstarted,
        // dealing, drawing and discarding in a loop, then knock or results, then back to
        // unstarted.
        _fsm.CurrentState = unstarted;
    }

    /// <summary>
    /// Called when the orientation changed.
    /// </summary>
    public void OnOrientationChanged() {
        for (int i = 0; i < seats.Count; i++) {
            seats[i].OnRotationChanged();
        }
        deck.OnRotationChanged();
        discardPile.OnRotationChanged();
        GRPopupsController.Instance.OnRotationChanged();
        GRMessageController.Instance.OnRotationChanged();
    }

    public void ActiveDeckButtons(bool active = true) {
        Instance.deck.landscapeButton.IsDisabled = !active;
        Instance.deck.portraitButton.IsDisabled = !active;
    }

    public void ResetCardsToDeck() {
        for (int i = 0; i < seats.Count; i++) {
            GRSeat seat = seats[i];

            for (int j = 0; j < seat.cards.Count; j++) {
                GRCard card = seat.cards[j];
                card.ShowFaceDown();
                card.gameObject.SetActive(false);
                deck.AddCard(card);
            }
            // Seats are reset only after all their cards have been returned, so nothing is lost
            // from the deck.
            seat.Reset();
        }

        for (int i = 0; i < discardPile.cards.Count; i++) {
            GRCard card = discardPile.cards[i];
            card.ShowFaceDown();
            card.gameObject.SetActive(false);
            deck.AddCard(card);
        }

        // The discard pile is reset after its cards have been returned, for the same reason.
        discardPile.Reset();
    }

    public void HideKnockDialog() {
        for (int i = 0; i < this.seats.Count; i++) {
            var seat = this.seats[i];
            if (seat.IsKnockDialogOpen()) {
                seat.HideKnockDialog(true);
            }
            seat.ResetKnockButton();
        }
    }

    public GRSeat GetPlayerSeat() {
        // Assumes two seats: if seat 0 is not the human player, the next seat is taken to be.
        return (this.seats[0].Data.player is GRPlayer) ? this.seats[0].Data.player.seat : this.seats[0].Data.nextSeat.player.seat;
    }
    #endregion
}
