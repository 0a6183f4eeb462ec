/*
 * Shows the completed melds as a row of small card symbols, taken from this object's children and
 * placed under the slot guide for the current orientation. UpdateData swaps in new meld data and
 * redraws everything. OnRotationChanged redraws with the same cards and only moves the symbols.
 */
using System.Collections.Generic;
using UnityEngine;

public class GRMelds : MonoBehaviour
{
  public Transform portraitSlotGuide;
  public Transform landscapeSlotGuide;

  private List<GRMeldData> _melds = new List<GRMeldData>();
  private List<GRCardSymbol> _cardsSymbols;

  private bool isInitialized = false;

  private void Start()
  {
    // Inactive symbols are included because Reset hides them all. Reset does nothing until this
    // has run.
    _cardsSymbols = new List<GRCardSymbol>(GetComponentsInChildren<GRCardSymbol>(true));
    isInitialized = true;
  }

  public void UpdateData(List<GRMeldData> data)
  {
    _melds = data;

    Reset();
    UpdateMelds();
  }

  private void UpdateMelds(bool updateCards = true)
  {
    float offsetX = 0.0f;
    int listPosition = 0;
    Transform slotGuide = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeSlotGuide : portraitSlotGuide;

    int cardsCount = GetMeldsCardsCount();
    // The spacing depends on the card count of all melds, completed or not: above 14 it is very
    // compressed, 12 to 14 compressed, otherwise normal.
    float inBetweenCardsOffset = cardsCount > 11 ? GRConstants.MELDS_SYMBOLS_X_DISTANCE_COMPRESSED : GRConstants.MELDS_SYMBOLS_X_DISTANCE;
    if (cardsCount > 14)
    {
      inBetweenCardsOffset = GRConstants.MELDS_SYMBOLS_X_DISTANCE_VERY_COMPRESSED;
    }

    for (int i = 0; i < _melds.Count; i++)
    {
      GRMeldData meldData = _melds[i];

      if (meldData.IsCompleted)
      {
        for (int j = 0; j < meldData.Cards.Count; j++)
        {
          GRCardData card = meldData.Cards[j];

          // Symbols are used in child order, so there must be at least as many of them as there
          // are cards in completed melds.
          GRCardSymbol symbol = _cardsSymbols[listPosition];
          symbol.gameObject.SetActive(true);

          if (updateCards)
          {
            symbol.UpdateCard(card);
          }

          symbol.transform.parent = slotGuide;
          symbol.transform.localScale = Vector3.one;
          symbol.transform.localPosition = new Vector3(offsetX, 0.0f, -1.0f);

          if (j + 1 < meldData.Cards.Count)
          {
            offsetX += inBetweenCardsOffset;
          }

          listPosition++;
        }

        // Cards within a meld are d apart, and the next meld starts 2d after the last card; two
        // 3-card melds sit at 0, d, 2d and 4d, 5d, 6d.
        offsetX += (inBetweenCardsOffset * 2);
      }
    }
  }

  private int GetMeldsCardsCount()
  {
    int count = 0;

    for (int i = 0; i < _melds.Count; i++)
    {
      count += _melds[i].Cards.Count;
    }

    return count;
  }

  public void OnRotationChanged()
  {
    Reset();
    UpdateMelds(false);
  }

  public void Reset()
  {
    if (isInitialized)
    {
      for (int i = 0; i < _cardsSymbols.Count; i++)
      {
        _cardsSymbols[i].gameObject.SetActive(false);
      }
    }
  }
}
