using UnityEngine;

/// <summary>
/// Class GRCardSymbol used to display a symbol on a card.
/// </summary>
public class GRCardSymbol : MonoBehaviour {
    #region Inspector properties
    /// <summary>
    /// Reference to the animation displaying the symbol.
    /// </summary>
    [SerializeField]
    private F2UAnimation _animation;
    #endregion

    #region Private members
    /// <summary>
    /// Reference to the card data.
    /// </summary>
    private GRCardData _data;
    #endregion

    #region Public methods
    /// <summary>
    /// Update Card on the screen
    /// </summary>
    /// <param name="data">Data reference to update the card.</param>
    public void UpdateCard(GRCardData data) {
        _data = data;

        // Suit labels are looked up by the lowercase suit name, so the animation needs a label for
        // each suit; the frame is computed as in GRCard.
        int suitLabel = _animation.Labels[_data.Suit.ToString().ToLower()];
        int frame = suitLabel;

        if (_data.Rank != GRCardData.CardRank.Ace) {
            frame = suitLabel - 1 + (int)_data.Rank;
        }

        _animation.GotoAndPlay(frame);
    }
    #endregion

}
