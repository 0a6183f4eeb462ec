/*
 * Drives every popup in the game screen: round and final scores, a paged how-to-play guide,
 * settings, a shared message box used for update and exit prompts, and the two-step ad-removal
 * purchase. Each popup exists as a landscape and a portrait copy, and most calls update or hide
 * both so either layout is correct after a rotation. OnRotationChanged copies each popup's shown
 * or hidden state from the layout being left to the one being entered. Start must run before the
 * how-to-play guide is shown, because it builds the page texts and wires the buttons. Other
 * classes reach this object through the static Instance.
 */
using System;
using UnityEngine;

public class GRPopupsController : MonoBehaviour
{
    /// <summary>
    /// Size of the how-to-play text array; SetHowToPlayText fills indices 0 to 8, so every page has
    /// text.
    /// </summary>
    private const int HTP_PAGES = 9;

    public F2UUIAnimatedPopup landscapeRoundScorePopup;
    public F2UUIAnimatedPopup portraitRoundScorePopup;
    public GRScorePopup landscapeRoundScore;
    public GRScorePopup portraitRoundScore;
    public F2UUIAnimatedPopup landscapeFinalScorePopup;
    public F2UUIAnimatedPopup portraitFinalScorePopup;
    public GRScorePopup landscapeFinalScore;
    public GRScorePopup portraitFinalScore;
    public GRHowToPlayPopup landscapeHowToPlayPopup;
    public GRHowToPlayPopup portraitHowToPlayPopup;
    public F2UUIAnimatedPopup landscapeSettingsPopup;
    public F2UUIAnimatedPopup portraitSettingsPopup;
    public GRMessagePopup landscapeMessagePopup;
    public GRMessagePopup portraitMessagePopup;
    public GRMessagePopup landscapeConfirmPurchasePopup;
    public GRMessagePopup portraitConfirmPurchasePopup;
    public F2UUIAnimatedPopup landscapeCompletePurchasePopup;
    public F2UUIAnimatedPopup portraitCompletePurchasePopup;
    public F2UUIBaseButton landscapeCompletePurchaseButton;
    public F2UUIBaseButton portraitCompletePurchaseButton;
    /// <summary>
    /// Built once in Start; null until then, so any page update before Start would fail.
    /// </summary>
    private string[] _howToPlayTexts;
    /// <summary>
    /// Zero-based page shown in both how-to-play popups, kept between 0 and _howToPlayTexts.Length
    /// - 1 by the page handlers.
    /// </summary>
    private int _currentPageIndex;
    private static GRPopupsController _instance;
    /// <summary>
    /// Set by ShowUpdatePopup and read later by OnUpdateAcceptClick, since the button callback gets
    /// only the sender.
    /// </summary>
    private string _updateUrl = string.Empty;

    /// <summary>
    /// Returns the object registered in Awake, or finds one in the scene when asked before Awake
    /// has run, so early callers still get a reference.
    /// </summary>
    public static GRPopupsController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<GRPopupsController>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // Keeps the first registered controller; a later one does not replace it.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void Start()
    {
        InitializeHowToPlayPopups();
        // Both layouts share one handler, so finishing the purchase behaves the same in either
        // orientation.
        landscapeCompletePurchaseButton.OnClick = OnPurchaseCompleteButtonTap;
        portraitCompletePurchaseButton.OnClick = OnPurchaseCompleteButtonTap;
        // The confirm popups get their buttons and text once here, unlike the message popups,
        // which are refilled each time they are shown.
        landscapeConfirmPurchasePopup.UpdatePopup(OnRemoveAdsConfirmPurchaseButton, OnRemoveAdsCancelButton, "BUY", "CANCEL", "CONFIRM YOUR PURCHASE", "Do you want to buy one Gin Rummy Ad-Free \n for $1.99?");
        portraitConfirmPurchasePopup.UpdatePopup(OnRemoveAdsConfirmPurchaseButton, OnRemoveAdsCancelButton, "BUY", "CANCEL", "CONFIRM YOUR PURCHASE", "Do you want to buy one Gin Rummy Ad-Free \n for $1.99?");
    }

    void Update()
    {
        // Handles the Escape key, which Unity also reports for the Android back button.
        if (UnityEngine.Input.GetKeyUp(KeyCode.Escape))
            OnBackButtonPressed();
    }

    /// <summary>
    /// Closes at most one popup per press, checked in a fixed priority: settings first, then
    /// how-to-play, then purchase complete. Score, message and confirm popups are not closed here.
    /// </summary>
    void OnBackButtonPressed()
    {
        if (portraitSettingsPopup.State == F2UUIAnimatedPopup.PopupState.Shown || landscapeSettingsPopup.State == F2UUIAnimatedPopup.PopupState.Shown)
        {
            HideSettingsPopup();
        }
        else if (portraitHowToPlayPopup.State == F2UUIAnimatedPopup.PopupState.Shown || landscapeHowToPlayPopup.State == F2UUIAnimatedPopup.PopupState.Shown)
        {
            HideHowToPlayPopup();
        }
        else if (portraitCompletePurchasePopup.State == F2UUIAnimatedPopup.PopupState.Shown || landscapeCompletePurchasePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
        {
            HideCompletePurchasePopup();
        }
    }

    /// <summary>
    /// Mirrors each popup pair onto the orientation now in use. Example: rotating to landscape
    /// while the portrait settings popup is Shown calls GotoShown on the landscape one; a Hidden
    /// portrait popup makes the landscape one jump to hidden. A state that is neither Shown nor
    /// Hidden, such as a popup mid-animation, is not copied.
    /// </summary>
    public void OnRotationChanged()
    {
        // The layout controller reports the new orientation here, so the side being left is the
        // source of each state.
        if (GRScreenLayoutController.Instance.IsScreenLandscape())
        {
            if (portraitRoundScorePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                landscapeRoundScorePopup.GotoShown();
            }
            if (portraitRoundScorePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                landscapeRoundScorePopup.GotoHidden();
            }
            if (portraitHowToPlayPopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                landscapeHowToPlayPopup.GotoShown();
            }
            if (portraitSettingsPopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                landscapeSettingsPopup.GotoShown();
            }
            if (portraitHowToPlayPopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                landscapeHowToPlayPopup.GotoHidden();
            }
            if (portraitSettingsPopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                landscapeSettingsPopup.GotoHidden();
            }
            if (portraitMessagePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                landscapeMessagePopup.GotoShown();
            }
            if (portraitMessagePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                landscapeMessagePopup.GotoHidden();
            }
            if (portraitFinalScorePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                landscapeFinalScorePopup.GotoShown();
            }
            if (portraitFinalScorePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                landscapeFinalScorePopup.GotoHidden();
            }
            if (portraitConfirmPurchasePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                landscapeConfirmPurchasePopup.GotoShown();
            }
            if (portraitConfirmPurchasePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                landscapeConfirmPurchasePopup.GotoHidden();
            }
            if (portraitCompletePurchasePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                landscapeCompletePurchasePopup.GotoShown();
            }
            if (portraitCompletePurchasePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                landscapeCompletePurchasePopup.GotoHidden();
            }
        }
        else
        {
            if (landscapeRoundScorePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                portraitRoundScorePopup.GotoShown();
            }
            if (landscapeRoundScorePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                portraitRoundScorePopup.GotoHidden();
            }
            if (landscapeHowToPlayPopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                portraitHowToPlayPopup.GotoShown();
            }
            if (landscapeSettingsPopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                portraitSettingsPopup.GotoShown();
            }
            if (landscapeHowToPlayPopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                portraitHowToPlayPopup.GotoHidden();
            }
            if (landscapeSettingsPopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                portraitSettingsPopup.GotoHidden();
            }
            if (landscapeMessagePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                portraitMessagePopup.GotoShown();
            }
            if (landscapeMessagePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                portraitMessagePopup.GotoHidden();
            }
            if (landscapeFinalScorePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                portraitFinalScorePopup.GotoShown();
            }
            if (landscapeFinalScorePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                portraitFinalScorePopup.GotoHidden();
            }
            if (landscapeConfirmPurchasePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                portraitConfirmPurchasePopup.GotoShown();
            }
            if (landscapeConfirmPurchasePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                portraitConfirmPurchasePopup.GotoHidden();
            }
            if (landscapeCompletePurchasePopup.State == F2UUIAnimatedPopup.PopupState.Shown)
            {
                portraitCompletePurchasePopup.GotoShown();
            }
            if (landscapeCompletePurchasePopup.State == F2UUIAnimatedPopup.PopupState.Hidden)
            {
                portraitCompletePurchasePopup.GotoHidden();
            }
        }
    }

    public void ShowRoundResultsPopUp(System.Action<F2UUIBaseButton> newGameAction, Action<F2UUIBaseButton> playNextRoundAction)
    {
        // Banners are hidden while the score popup covers the table; HideResultPopUp shows them
        // again.
        AdManager.Instance.HideBanners();
        // Both orientations are shown at once, so a rotation while the scores are up needs no
        // state copy to display them.
        landscapeRoundScorePopup.Show();
        portraitRoundScorePopup.Show();
        // The caller's callbacks are rebound on every call, so each round can pass different
        // actions.
        portraitRoundScore.UpdateButtonActions(newGameAction, playNextRoundAction);
        landscapeRoundScore.UpdateButtonActions(newGameAction, playNextRoundAction);
        portraitRoundScore.UpdateData();
        landscapeRoundScore.UpdateData();
    }

    public void ShowFinalResultsPopUp(System.Action<F2UUIBaseButton> newGameAction)
    {
        AdManager.Instance.HideBanners();
        landscapeFinalScorePopup.Show();
        portraitFinalScorePopup.Show();
        // Passing null for the second action leaves the final score popup with no next-round
        // choice.
        portraitFinalScore.UpdateButtonActions(newGameAction, null);
        landscapeFinalScore.UpdateButtonActions(newGameAction, null);
        portraitFinalScore.UpdateData();
        landscapeFinalScore.UpdateData();
    }

    public void HideFinalResultPopUp()
    {
        landscapeFinalScorePopup.Hide();
        portraitFinalScorePopup.Hide();
        AdManager.Instance.ShowBannerAds();
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
    }

    public void HideResultPopUp()
    {
        landscapeRoundScorePopup.Hide();
        portraitRoundScorePopup.Hide();
        AdManager.Instance.ShowBannerAds();
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
    }

    /// <summary>
    /// Always opens on the first page. onlyAnimation true uses GotoShow on both copies, false uses
    /// Show.
    /// </summary>
    public void ShowHowToPlayPopup(bool onlyAnimation = false)
    {
        _currentPageIndex = 0;
        // With the index already 0, Max(0, -1) keeps it at 0, and the handler then enables Next
        // and disables Back, resetting both buttons; it also plays the tap sound.
        OnBackPageButtonClick(null);
        UpdateHowToPlayPopup();

        if (onlyAnimation)
        {
            landscapeHowToPlayPopup.GotoShow();
            portraitHowToPlayPopup.GotoShow();
        }
        else
        {
            landscapeHowToPlayPopup.Show();
            portraitHowToPlayPopup.Show();
        }
    }

    public void HideHowToPlayPopup()
    {
        landscapeHowToPlayPopup.Hide();
        portraitHowToPlayPopup.Hide();
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
    }

    /// <summary>
    /// Refreshes the settings screen's buy options before closing, so they reflect the finished
    /// purchase.
    /// </summary>
    private void OnPurchaseCompleteButtonTap(F2UUIBaseButton sender)
    {
        GRSettingsController.Instance.UpdateBuyOptions();
        HideCompletePurchasePopup();
    }

    /// <summary>
    /// Shows only the copy for the current orientation; the other copy follows through
    /// OnRotationChanged if the screen turns.
    /// </summary>
    public void ShowCompletePurchasePopup(bool onlyAnimation = false)
    {
        if (onlyAnimation)
        {
            if (GRScreenLayoutController.Instance.IsScreenLandscape())
            {
                landscapeCompletePurchasePopup.GotoShow();
            }
            else
            {
                portraitCompletePurchasePopup.GotoShow();
            }
        }
        else
        {
            if (GRScreenLayoutController.Instance.IsScreenLandscape())
            {
                landscapeCompletePurchasePopup.Show();
            }
            else
            {
                portraitCompletePurchasePopup.Show();
            }
        }
    }

    public void ShowConfirmAdsPurchasePopup(bool onlyAnimation = false)
    {
        if (onlyAnimation)
        {
            if (GRScreenLayoutController.Instance.IsScreenLandscape())
            {
                landscapeConfirmPurchasePopup.GotoShow();
            }
            else
            {
                portraitConfirmPurchasePopup.GotoShow();
            }
        }
        else
        {
            if (GRScreenLayoutController.Instance.IsScreenLandscape())
            {
                landscapeConfirmPurchasePopup.Show();
            }
            else
            {
                portraitConfirmPurchasePopup.Show();
            }
        }
    }

    /// <summary>
    /// Hides both copies, since after a rotation either one may be the visible one.
    /// </summary>
    public void HideCompletePurchasePopup(bool onlyAnimation = false)
    {
        if (onlyAnimation)
        {
            landscapeCompletePurchasePopup.GotoHide();
            portraitCompletePurchasePopup.GotoHide();
        }
        else
        {
            landscapeCompletePurchasePopup.Hide();
            portraitCompletePurchasePopup.Hide();
        }
    }

    public void HideConfirmPurchasePopup(bool onlyAnimation = false)
    {
        if (onlyAnimation)
        {
            landscapeConfirmPurchasePopup.GotoHide();
            portraitConfirmPurchasePopup.GotoHide();
        }
        else
        {
            landscapeConfirmPurchasePopup.Hide();
            portraitConfirmPurchasePopup.Hide();
        }
    }

    /// <summary>
    /// Unlike the score popups, only the current orientation's settings popup is shown; banners are
    /// hidden here and shown again in HideSettingsPopup.
    /// </summary>
    public void ShowSettingsPopup()
    {
        AdManager.Instance.HideBanners();

        if (GRScreenLayoutController.Instance.IsScreenLandscape())
        {
            landscapeSettingsPopup.Show();
        }
        else
        {
            portraitSettingsPopup.Show();
        }
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
    }

    /// <summary>
    /// The message popups are shared with the exit alert, so both copies get fresh text and
    /// callbacks before one is shown.
    /// </summary>
    public void ShowUpdatePopup(string url)
    {
        _updateUrl = url;
        string message = "A NEW VERSION OF THE GAME IS \nAVAILABLE. DO YOU WANT TO\n DOWNLOAD IT?";

        landscapeMessagePopup.UpdatePopup(OnUpdateAcceptClick, OnMessagePopupCloseButtonClick, "ACCEPT", "CANCEL", "UPDATE", message);
        portraitMessagePopup.UpdatePopup(OnUpdateAcceptClick, OnMessagePopupCloseButtonClick, "ACCEPT", "CANCEL", "UPDATE", message);
        if (GRScreenLayoutController.Instance.IsScreenLandscape())
        {
            landscapeMessagePopup.Show();
        }
        else
        {
            portraitMessagePopup.Show();
        }
    }

    /// <summary>
    /// Reuses the message popup with the caller's accept action; choosing NO only closes it.
    /// </summary>
    public void ShowGameCloseAlertPopup(Action<F2UUIBaseButton> onAcceptButtonClick)
    {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");

        landscapeMessagePopup.UpdatePopup(onAcceptButtonClick, OnMessagePopupCloseButtonClick, "YES", "NO", "EXIT", "ARE YOU SURE TO QUIT THE GAME?");
        portraitMessagePopup.UpdatePopup(onAcceptButtonClick, OnMessagePopupCloseButtonClick, "YES", "NO", "EXIT", "ARE YOU SURE TO QUIT THE GAME?");
        if (GRScreenLayoutController.Instance.IsScreenLandscape())
        {
            landscapeMessagePopup.Show();
        }
        else
        {
            portraitMessagePopup.Show();
        }
    }

    private void OnUpdateAcceptClick(F2UUIBaseButton sender)
    {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        // Opens the URL stored by ShowUpdatePopup, which stays empty until that method has been
        // called.
        Application.OpenURL(_updateUrl);
        CloseMessagePopup();
    }

    private void OnMessagePopupCloseButtonClick(F2UUIBaseButton sender)
    {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        CloseMessagePopup();
    }

    /// <summary>
    /// Hides only the copy for the current orientation, matching the one that ShowUpdatePopup or
    /// ShowGameCloseAlertPopup opened unless the screen has turned since.
    /// </summary>
    private void CloseMessagePopup()
    {
        if (GRScreenLayoutController.Instance.IsScreenLandscape())
        {
            landscapeMessagePopup.Hide();
        }
        else
        {
            portraitMessagePopup.Hide();
        }
    }

    /// <summary>
    /// Banners are restored before hiding, whichever way the popups are hidden.
    /// </summary>
    public void HideSettingsPopup(bool onlyAnimation = false)
    {
        AdManager.Instance.ShowBannerAds();

        if (onlyAnimation)
        {
            landscapeSettingsPopup.GotoHide();
            portraitSettingsPopup.GotoHide();
        }
        else
        {
            landscapeSettingsPopup.Hide();
            portraitSettingsPopup.Hide();
        }
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
    }

    private void OnNextPageButtonClick(F2UUIBaseButton sender)
    {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        // Advances one page but never past the last. Example: on index 7, Min(8, 8) gives 8, which
        // equals Length - 1, so Next is disabled below.
        _currentPageIndex = Mathf.Min(_currentPageIndex + 1, _howToPlayTexts.Length - 1);

        // Only the landscape button is checked; both copies' buttons are always set together, so
        // it stands for the pair.
        if (landscapeHowToPlayPopup.backButton.IsDisabled)
        {
            landscapeHowToPlayPopup.backButton.IsDisabled = false;
            portraitHowToPlayPopup.backButton.IsDisabled = false;
        }

        if (_currentPageIndex == _howToPlayTexts.Length - 1)
        {
            landscapeHowToPlayPopup.nextButton.IsDisabled = true;
            portraitHowToPlayPopup.nextButton.IsDisabled = true;
        }
        UpdateHowToPlayPopup();
    }

    private void OnBackPageButtonClick(F2UUIBaseButton sender)
    {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        // Steps back one page but never below 0, so pressing Back on the first page leaves the
        // index unchanged.
        _currentPageIndex = Mathf.Max(0, _currentPageIndex - 1);

        if (landscapeHowToPlayPopup.nextButton.IsDisabled)
        {
            landscapeHowToPlayPopup.nextButton.IsDisabled = false;
            portraitHowToPlayPopup.nextButton.IsDisabled = false;
        }

        // Reaching the first page disables Back in both layouts; Next was re-enabled just above.
        if (_currentPageIndex == 0)
        {
            landscapeHowToPlayPopup.backButton.IsDisabled = true;
            portraitHowToPlayPopup.backButton.IsDisabled = true;
        }
        UpdateHowToPlayPopup();
    }

    /// <summary>
    /// Must run before any page update: it fills the texts that UpdateHowToPlayPopup indexes and
    /// sets the first-page button state, with Back disabled because the index starts at 0.
    /// </summary>
    private void InitializeHowToPlayPopups()
    {
        SetHowToPlayText();
        landscapeHowToPlayPopup.nextButton.OnClick = OnNextPageButtonClick;
        portraitHowToPlayPopup.nextButton.OnClick = OnNextPageButtonClick;
        landscapeHowToPlayPopup.backButton.OnClick = OnBackPageButtonClick;
        portraitHowToPlayPopup.backButton.OnClick = OnBackPageButtonClick;
        landscapeHowToPlayPopup.closeButton.OnClick = OnHowToPlayCloseButtonClick;
        portraitHowToPlayPopup.closeButton.OnClick = OnHowToPlayCloseButtonClick;
        landscapeHowToPlayPopup.backButton.IsDisabled = true;
        portraitHowToPlayPopup.backButton.IsDisabled = true;
        UpdateHowToPlayPopup();
    }

    private void SetHowToPlayText()
    {
        _howToPlayTexts = new string[HTP_PAGES];
        _howToPlayTexts[0] = " Your goal in Gin Rummy is to form melds and reach 100 points before the computer does.\n\n To begin, the game will deal 10 cards to each player.\n\n On your turn, you can choose to take the top card of the discard pile or the top card of the stock pile.";
        _howToPlayTexts[1] = " Then, you'll discard a card from your hand to the top of the discard pile. \n\n To score, you'll form melds that are 3-of-a-kind, 4-of-a-kind or a run/straight of at least 3 cards.\n\n NOTE: Aces are always low and equal to 1. They cannot be included with a King in a run or straight.";
        _howToPlayTexts[2] = " Deadwood cards are not part of a meld. These cards have deadwood points equivalent to their number.\n\n NOTE: Aces are 1 deadwood point and face cards are 10 deadwood points each.";
        _howToPlayTexts[3] = " On your turn, if the card you will discard will leave you with less than 10 deadwood points, you can knock. \n\n Knocking means no more drawing or discarding for this round.\n\n If all 10 of the knocker's cards are in melds, that's Gin. Big Gin includes the 11th card that's normally discarded.";
        _howToPlayTexts[4] = " If the knocker has Gin or Big Gin, the round ends here, otherwise... \n\n The player who didn't knock can lay off their own deadwood cards by adding them to the knocker's melds.";
        _howToPlayTexts[5] = " Cards that the non-knocking player lays off do not count as deadwood points. \n\n Now, the round ends.";
        _howToPlayTexts[6] = " Scoring: \n\n * Opponent's deadwood points - Knocker's deadwood points = Knock points.\n\n * If the opponent has fewer deadwood points than the knocker, they get 25 bonus points.";
        _howToPlayTexts[7] = " * Gin = 25 bonus points | Big Gin = 31 bonus points. \n\n* Reach 100 points, get 100 bonus points.\n\n * At the end of the game, get 25 bonus points for each round won.";
        _howToPlayTexts[8] = " The first player to reach 100 points wins the game. \n\n Start knocking! ";
    }

    private string GetQuotedText(string text)
    {
        return '"'.ToString() + text + '"'.ToString();
    }

    private void OnHowToPlayCloseButtonClick(F2UUIBaseButton sender)
    {
        HideHowToPlayPopup();
    }

    /// <summary>
    /// Writes the current page into both copies so either orientation is up to date. Example: index
    /// 2 with 9 texts shows the third text and the counter "3/9".
    /// </summary>
    private void UpdateHowToPlayPopup()
    {
        landscapeHowToPlayPopup.messageText.Text = _howToPlayTexts[_currentPageIndex];
        portraitHowToPlayPopup.messageText.Text = _howToPlayTexts[_currentPageIndex];
        landscapeHowToPlayPopup.pagesText.Text = string.Format("{0}/{1}", _currentPageIndex + 1, _howToPlayTexts.Length);
        portraitHowToPlayPopup.pagesText.Text = string.Format("{0}/{1}", _currentPageIndex + 1, _howToPlayTexts.Length);
    }

    private void OnRemoveAdsConfirmPurchaseButton(F2UUIBaseButton sender)
    {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        // The purchase result comes back asynchronously through OnPurchaseItemComplete.
        GRPurchaseManager.Instance.PurchaseItem(OnPurchaseItemComplete);
    }

    private void OnRemoveAdsCancelButton(F2UUIBaseButton sender)
    {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        HideConfirmPurchasePopup();
    }

    /// <summary>
    /// On success ads are removed, buy options refreshed, the confirm popup closed by animation
    /// only, and the completion popup shown. On failure only a log line is written and the confirm
    /// popup stays open.
    /// </summary>
    private void OnPurchaseItemComplete(bool success)
    {
        if (success)
        {
            UnityEngine.Debug.Log("Purchasing Item Success.");
            AdManager.Instance.RemoveAds();

            GRSettingsController.Instance.UpdateBuyOptions();
            HideConfirmPurchasePopup(true);
            ShowCompletePurchasePopup();
        }
        else
        {
            UnityEngine.Debug.Log("Purchasing Item Failed.");
        }
    }
}
