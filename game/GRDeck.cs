/*
 * Holds the draw pile's card objects, stacks them as an offset pile under the slot guide for the
 * current screen orientation, and deals from its top. InitializeDeck must run first to fill the
 * list from the object pool. StartNewHand then activates and positions the cards. DealNewHand runs
 * a coroutine that gives cards to the seats in turn and then one to the discard pile, recording
 * each move in GinRummyLogic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GRDeck : MonoBehaviour
{
  public F2UUIBaseButton landscapeButton;
  public F2UUIBaseButton portraitButton;

  public Transform landscapeSlotGuide;
  public Transform portraitSlotGuide;

  public Action<GRCard> onLastCardTapped;

  private Action<GRCard> onDealingCompleted;

  private GRSeat currentSeat = null;

  /// <summary>
  /// Ordered from bottom to top: the last element is the top card, which GetTopCard takes and
  /// StartNewHand places highest.
  /// </summary>
  private List<GRCard> _cards = new List<GRCard>();

  private const float WAIT_DEAL_CARD_SECS = 0.1f;

  public void InitializeDeck()
  {
    _cards = new List<GRCard>(GRDeckData.DECK_SIZE);
      
    for (int i = 0; i < GRDeckData.DECK_SIZE; i++)
    {
      GRCard card = FPLObjectPoolManager.Instance.GetObjectFromPool<GRCard>();
      _cards.Add(card);
    }
  }

  public void StartNewHand()
  {
    float positionX = 0.0f;
    float positionY = 0.0f;
    float positionZ = 0.0f;

    for (int i = 0; i < _cards.Count; i++)
    {
      GRCard card = _cards[i];

      card.gameObject.SetActive(true);
      card.transform.parent = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeSlotGuide : portraitSlotGuide;
      
      card.transform.localPosition = new Vector3(positionX, positionY, positionZ);
      card.transform.localScale = Vector3.one;
      card.transform.rotation = Quaternion.identity;

      card.ClearDragEvents();

      // Each step moves the next card left, up and lower on Z, so card i sits at (-i*d, i*d,
      // -0.015*i), with d the deck offset; for i = 2 that is (-2d, 2d, -0.03).
      positionX -= GRConstants.OFFSET_DECK_DISTANCE;
      positionZ -= 0.015f;
      positionY += GRConstants.OFFSET_DECK_DISTANCE;

      // Only the card that ends up last gets the tap handler, and OnRotationChanged reruns this
      // loop, so the handler moves to whichever card is on top after dealing.
      if (i + 1 == _cards.Count && onLastCardTapped != null)
      {
        card.OnCardTapped = onLastCardTapped;
      }
    }
  }

  public void DealNewHand(Action<GRCard> onDealingCompleted)
  {
    this.onDealingCompleted = onDealingCompleted;
    // Dealing starts with the seat after the current one and goes round through nextSeat.
    currentSeat = GinRummyLogic.Instance.currentSeat.nextSeat.player.seat;
    StartCoroutine(DealInitialHand());
  }

  private IEnumerator DealInitialHand()
  {
    GRCard card = null;

    for (int i = 0; i < GinRummyLogic.INITIAL_DEAL_CARDS; i++)
    {
      // Waiting for animation to finish as we may be in pause mode
      while (F2UAnimationManager.Instance.IsPaused)
      {
        yield return new WaitForFixedUpdate();
      }
      
      card = GetTopCard(true);

      // The logic deal and the visual AddCard happen as a pair, so the seat's data and its card
      // objects stay in step.
      GinRummyLogic.Instance.DealDeckCardToSeat(currentSeat.Data);

      currentSeat.AddCard(card, null, true);
      currentSeat = currentSeat.Data.nextSeat.player.seat;

      yield return new WaitForSeconds(WAIT_DEAL_CARD_SECS);
    }

    // Waiting for animation to finish as we may be in pause mode
    while (F2UAnimationManager.Instance.IsPaused)
    {
      yield return new WaitForFixedUpdate();
    }

    // After the initial deal, one more card goes to the discard pile, and the end of its move
    // fires the caller's onDealingCompleted.
    card = GetTopCard(true);

    GinRummyLogic.Instance.DealDeckCardToDiscardPile();

    GinRummyController.Instance.discardPile.AddCard(card, onDealingCompleted, true);

    yield return new WaitForSeconds(WAIT_DEAL_CARD_SECS);
  }

  public void OnRotationChanged()
  {
    StartNewHand();
  }

  public GRCard GetTopCard(bool remove = true)
  {
    GRCard card = null;

    if (_cards.Count > 0)
    {
      card = _cards[_cards.Count - 1];

      if (remove)
      {
        _cards.Remove(card);
      }
    }

    return card;
  }

  public bool Contains(GRCard card)
  {
    if (_cards != null)
    {
      return _cards.Contains(card);
    }

    return false;
  }

  public void AddCard(GRCard card)
  {
    // The duplicate check also keeps Remove in GetTopCard correct, because Remove drops the first
    // equal entry.
    if (!_cards.Contains(card))
    {
      _cards.Add(card);
    }
  }
}
