using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Discard pile view. The card at each index takes the card data at the same index of Data, so
/// cards must be added in the same order the logic adds them.
/// </summary>
public class GRDiscardPile : MonoBehaviour
{
  public Transform landscapeSlotGuide;
  public Transform portraitSlotGuide;

  private GRCardsPileData _data;
  public GRCardsPileData Data
  {
    get
    {
      return _data;
    }
    set
    {
      _data = value;
    }
  }

  public List<GRCard> cards = new List<GRCard>();
  /// <summary>
  /// Z depth of the next card. It decreases so each new card sits in front of the previous one.
  /// </summary>
  private float currentZPosition = -1.0f;

  public void AddCard(GRCard card, Action<GRCard> onMoveCompleted = null, bool fromDeck = false)
  {
    card.ClearDragEvents();
    
    F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/dealing_cards", F2USoundChannel.Priorities.Normal, null);
    
    // Add the card to the list
    cards.Add(card);

    // Get the corresponding data to ensure we are coherent with the logic
    GRCardData data = _data.cards[cards.Count - 1];

    // Update the card
    card.Data = data;

    Transform slotGuide = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeSlotGuide : portraitSlotGuide;
    card.transform.parent = slotGuide;
    card.transform.localScale = Vector3.one;

    Vector3 position = new Vector3(0.0f, 0.0f, currentZPosition);

    card.newScale = card.transform.localScale;
    card.transform.rotation = slotGuide.rotation;

    // Cards dealt from the deck or discarded by the bot are shown with the flag set to true. Cards
    // discarded by the player are shown with it false.
    if (GinRummyLogic.Instance.currentSeat.player is GRBotPlayer || fromDeck == true)
    {
      card.ShowFaceUp(null, true);
    }
    else if (GinRummyLogic.Instance.currentSeat.player is GRPlayer)
    {
      card.ShowFaceUp(null, false);
    }

    card.MoveToPosition(position, slotGuide.rotation, onMoveCompleted);

    // Cards added one by one are 0.025 apart in Z. The rotation rebuild spaces them 0.05 apart.
    currentZPosition -= 0.025f;
  }

  public void OnRotationChanged()
  {
    Transform slotGuide = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeSlotGuide : portraitSlotGuide;
    currentZPosition = -1.0f;

    for (int i = 0; i < cards.Count; i++)
    {
      GRCard card = cards[i];

      card.transform.parent = slotGuide;
      card.transform.localScale = Vector3.one;

      // This can happen if we are in a middle of a animation
      // In that case we want to move the card to the correct
      // position and also call the animation end callback
      if (card.OnMoveCompleted != null)
      {
        card.transform.localPosition = new Vector3(0.0f, 0.0f, currentZPosition);
        card.OnMoveCompleted(card);
        card.OnMoveCompleted = null;
      }
      else
      {
        card.transform.localPosition = new Vector3(0.0f, 0.0f, currentZPosition);
      }

      currentZPosition -= 0.05f;
    }
  }

  /// <summary>
  /// Returns null when the pile is empty. Pass false to peek.
  /// </summary>
  public GRCard GetTopCard(bool remove = true)
  {
    GRCard card = null;

    if (cards.Count > 0)
    {
      card = cards[cards.Count - 1];

      if (remove)
      {
        cards.Remove(card);
      }
    }

    return card;
  }

  /// <summary>
  /// Starts Z at -0.5, while the rotation rebuild starts at -1.0.
  /// </summary>
  public void Reset()
  {
    currentZPosition = -0.5f;
    cards.Clear();
  }
}
