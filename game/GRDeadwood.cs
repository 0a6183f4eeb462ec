using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class GRDeadwood.
/// </summary>
public class GRDeadwood : MonoBehaviour {
    #region Inspector properties

    /// <summary>
    /// The text used to display the points on portrait mode.
    /// </summary>
    public F2UText portraitPointsText;

    /// <summary>
    /// Tha text used to display the points on landscape mode.
    /// </summary>
    public F2UText landscapePointsText;

    /// <summary>
    /// Reference to the pointer used for the cards on portrait mode.
    /// </summary>
    public Transform portraitGuide;

    /// <summary>
    /// Reference to the pointer used for the cards on landscape mode.
    /// </summary>
    public Transform landscapeGuide;
    #endregion

    #region Private properties
    /// <summary>
    /// Reference to the deadwood data.
    /// </summary>
    private GRDeadwoodData _data;

    /// <summary>
    /// Cards icon.
    /// </summary>
    private List<GRCardSymbol> _cardsSymbols = new List<GRCardSymbol>();
    #endregion

    #region Unity Messages
    /// <summary>
    /// Method called in the startup of the application.
    /// </summary>
    void Start() {
        // Saves a reference to all the graphic card cards.
        _cardsSymbols = new List<GRCardSymbol>(GetComponentsInChildren<GRCardSymbol>(true));
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Updates the deadwood.
    /// </summary>
    /// <param name="data">Data.</param>
    public void UpdateData(GRDeadwoodData data) {
        _data = data;

        // The data is sorted in place, so the caller's deadwood order changes too.
        _data.Sort();

        // Reset hides every symbol and blanks the points before the current cards are shown again.
        Reset();

        UpdatePoints();

        UpdateDeadwood();
    }

    /// <summary>
    /// Gets called when the rotation orientation has changed.
    /// </summary>
    public void OnRotationChanged() {
        Reset();
        if (_data != null) {
            UpdatePoints();
        }
        // After rotation the symbols keep their frames and are moved under the other orientation's
        // guide.
        UpdateDeadwood(false);
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Updates the deadwood data.
    /// </summary>
    /// <param name="updateCards">if set to <c>true</c> update cards.</param>
    private void UpdateDeadwood(bool updateCards = true) {
        if (_data != null) {
            int cardIndex = 0;
            float cardOffset = 0;
            Transform parent = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeGuide : portraitGuide;
            for (int i = 0; i < _data.Cards.Count; i++) {
                GRCardData cardData = _data.Cards[i];
                // One symbol child is needed per deadwood card; with more cards than children this
                // index goes past the end of the list.
                GRCardSymbol card = _cardsSymbols[cardIndex];
                card.gameObject.SetActive(true);

                if (updateCards) {
                    card.UpdateCard(cardData);
                }

                card.transform.parent = parent;
                card.transform.localScale = Vector3.one;
                card.transform.localPosition = new Vector3(cardOffset, 0, -1);
                // Cards are spaced 0.075 apart along x, so 4 cards sit at 0, 0.075, 0.15 and
                // 0.225.
                cardOffset += GRConstants.DEADWOOD_SYMBOLS_X_DISTANCE;
                cardIndex++;
            }

        }
    }

    /// <summary>
    /// Updates the points.
    /// </summary>
    private void UpdatePoints() {
        // With no data the display shows "(0)", while Reset shows "(00)".
        var points = (_data != null) ? _data.GetPoints() : 0;
        string pText = "(" + points.ToString() + ")";
        portraitPointsText.Text = pText;
        landscapePointsText.Text = pText;
    }

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public void Reset() {
        string blankPoints = "(00)";

        portraitPointsText.Text = blankPoints;
        landscapePointsText.Text = blankPoints;

        for (int i = 0; i < _cardsSymbols.Count; i++) {
            _cardsSymbols[i].gameObject.SetActive(false);
        }
    }
    #endregion
}
