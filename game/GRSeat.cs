/*
 * Manages one player's hand on the table. It keeps the GRCard objects, lays them out under a
 * portrait or landscape guide transform, and drives that seat's knock dialog, sort button and meld
 * and deadwood displays. Card order always comes from Data.cardsPile.cards. Each layout pass
 * resets a cursor (_currentXPosition, _currentZ) and walks that list, moving x right by one
 * increment and lowering z by CARD_Z_INCREMENT per card. Dragging reorders the pile by on-screen x
 * and snaps cards back into slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class GRSeat : MonoBehaviour
{
	public enum Orientation
	{
		Vertical,
		Horizontal
	}

	public bool isBot;
	public Transform portraitCardsGuide;
	public Transform landscapeCardsGuide;
	public F2UText portraitPlayerNameText;
	public F2UText landscapePlayerNameText;
	public F2UAnimation portraitDealerAnimation;
	public F2UAnimation landscapeDealerAnimation;
	public F2UAdvancedAnimation landscapeDialogAnimation;
	public F2UAdvancedAnimation portraitDialogAnimation;
	public F2UUIBaseButton landscapeKnockButton;
	public F2UUIBaseButton portraitKnockButton;
	public F2UUIBaseButton landscapeSortButton;
	public F2UUIBaseButton portraitSortButton;
	public GRDeadwood deadwood;
	public GRMelds melds;
	public string playerName = string.Empty;
	public List<GRCard> cards = new List<GRCard>();

	/// <summary>
	/// This is the normal gap between neighbouring cards; the meld view switches to the compressed
	/// values above 11 and 14 cards.
	/// </summary>
	public const float X_POSITION_INCREMENT = 0.11f;
	public const float X_POSITION_COMPRESSED_INCREMENT = 0.07f;
	public const float X_POSITION_VERY_COMPRESSED_INCREMENT = 0.062f;
	public const float CARD_Z_INCREMENT = 0.6f;
	public const float DISCARD_CARD_Z_INCREMENT = 0.05f;

	private GRSeatData _data;
	/// <summary>
	/// This is the cursor for the next slot: GetCardPositionForSeat reads it and advances it, and
	/// each layout method resets it before walking the pile.
	/// </summary>
	private float _currentXPosition;
	private float _currentZ = -1;
	private float _cardXIncrement;
	/// <summary>
	/// Spacing for the meld and deadwood view only, recomputed from the card count each time that
	/// view is built.
	/// </summary>
	private float _xIncrementForMelds = X_POSITION_INCREMENT;
	private bool _isDialogOpen;
	/// <summary>
	/// Set once the meld view has been laid out, so a rotation change lays out that view again
	/// instead of the plain row; Reset clears it.
	/// </summary>
	private bool _isShowingMelds;
	private bool _sortByMelds;
	/// <summary>
	/// A dragged card that comes within this x distance of a neighbour, or passes it, pushes that
	/// neighbour one slot away.
	/// </summary>
	private float minClosest = 0.04f;

	public GRSeatData Data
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

	void Start()
	{
		portraitPlayerNameText.Text = playerName;
		landscapePlayerNameText.Text = playerName;
		
		// Example: with 0.11 the first slot is -(0.11*20/2)/2 + 0.055 = -0.495.
		_cardXIncrement = X_POSITION_INCREMENT;
		_currentXPosition = -(_cardXIncrement * 20f / 2f) / 2f;
		_currentXPosition += _cardXIncrement / 2f;
		
		if (portraitPlayerNameText != null)
		{
			portraitPlayerNameText.Text = playerName.ToUpper();
			landscapePlayerNameText.Text = playerName.ToUpper();
		}
	}

	/// <summary>
	/// Appends a card and links it to the pile entry at index cards.Count - 1, so the pile must
	/// already hold that data in the same order. A GRPlayer's card becomes draggable and turns face
	/// up when the player draws from the deck or isFromDeck is set. Any other player's card loses
	/// its drag events and is shown face down. The card then moves to the next cursor slot, and the
	/// melds and deadwood are refreshed.
	/// </summary>
	public void AddCard(GRCard card, Action<GRCard> onMoveCompleted = null, bool isFromDeck = false)
	{
		F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/dealing_cards");

		card.OnCardTapped = null;
		cards.Add(card);
		
		var cardData = _data.cardsPile.cards[cards.Count - 1];
		card.Data = cardData;
		card.transform.parent = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeCardsGuide : portraitCardsGuide;
		card.transform.localScale = Vector3.one;

		if (_data.player is GRPlayer)
		{
			card.ActivateDrag(true);

			if(_data.player.drawFromDeck || isFromDeck)
			{
				card.ShowFaceUp();
			}
		}
		else
		{
			card.ClearDragEvents();
			card.ActivateDrag(false);
			card.ShowFaceDown();
		}
		// The cursor advances here, so consecutive AddCard calls fill consecutive slots; the
		// rotation is always taken from the landscape guide.
		card.MoveToPosition(GetCardPositionForSeat(card), landscapeCardsGuide.transform.localRotation, onMoveCompleted);
		// The seat data is recomputed first, so the displays read the current melds and deadwood.
		_data.UpdateMeldsAndDeadwood();
		UpdateMeldsAndDeadwood();
	}
	
	/// <summary>
	/// Centres the row on one slot more than the hand holds and leaves the cursor on the free last
	/// slot. Example: with 10 cards the start is -(0.11*11)/2 + 0.055 = -0.55, the cards span -0.55
	/// to 0.44, and the cursor ends at 0.55.
	/// </summary>
	public void AdjustCardsForDrawing()
	{		
		_currentXPosition = -(_cardXIncrement * (cards.Count + 1)) / 2f;
		_currentXPosition += _cardXIncrement / 2f;
		_currentZ = -1f;

		var position = new Vector3(_currentXPosition, 0, _currentZ);
		for (int i = 0; i < _data.cardsPile.cards.Count; i++)
		{
			var cardData = _data.cardsPile.cards[i];
			var card = _data.player.GetCardByData(cardData);
			
			position = new Vector3(_currentXPosition, 0, _currentZ);
			card.MoveToPosition(position, Quaternion.identity);
			
			_currentXPosition += _cardXIncrement;
			_currentZ -= CARD_Z_INCREMENT;
		}
	}
	
	/// <summary>
	/// Centres the row on exactly cards.Count slots; with 11 cards the start is again -0.55,
	/// closing the extra gap left by AdjustCardsForDrawing.
	/// </summary>
	public void AdjustCardsForDiscarding()
	{		
		_currentXPosition = -(_cardXIncrement * cards.Count) / 2f;
		_currentXPosition += _cardXIncrement / 2f;
		_currentZ = -1f;

		var position = new Vector3(_currentXPosition, 0, _currentZ);
		for (int i = 0; i < _data.cardsPile.cards.Count; i++)
		{
			var cardData = _data.cardsPile.cards[i];
			var card = _data.player.GetCardByData(cardData);
			
			position = new Vector3(_currentXPosition, 0, _currentZ);
			card.MoveToPosition(position, Quaternion.identity);
			
			_currentXPosition += _cardXIncrement;
			_currentZ -= CARD_Z_INCREMENT;
		}
	}
	
	/// <summary>
	/// Reorders the pile either meld-first or by the pile's own Sort, then moves every card to its
	/// centred slot; on-screen order follows the pile list, not the cards list.
	/// </summary>
	public void SortCards(bool sortByMelds = false)
	{
		//sort the cards
		if (sortByMelds)
		{
			SortByMelds();
		}
		else
		{
			_data.cardsPile.Sort();
		}
		
		//adjust the position of the cards
		_currentXPosition = -(_cardXIncrement * cards.Count) / 2f;
		_currentXPosition += _cardXIncrement / 2f;
		_currentZ = -1f;
		
		var position = new Vector3(_currentXPosition, 0, _currentZ);
		for (int i = 0; i < _data.cardsPile.cards.Count; i++)
		{
			var cardData = _data.cardsPile.cards[i];
			var card = _data.player.GetCardByData(cardData);
			
			position = new Vector3(_currentXPosition, 0, _currentZ);
			card.MoveToPosition(position, Quaternion.identity);
			
			_currentXPosition += _cardXIncrement;
			_currentZ -= CARD_Z_INCREMENT;
		}
	}
	
	/// <summary>
	/// The new order is each meld's cards in meld order, then the sorted deadwood. The pile ends up
	/// holding exactly these cards, so the seat's melds and deadwood must be current before this
	/// runs.
	/// </summary>
	void SortByMelds()
	{
		var cardsDataSorted = new List<GRCardData>(_data.cardsPile.cards.Count);
		for (int i = 0; i < _data.melds.Count; i++)
		{
			var meldData = _data.melds[i];
			for (int j = 0; j < meldData.Cards.Count; j++)
			{
				var meldCardData = meldData.Cards[j];
				cardsDataSorted.Add(meldCardData);
			}
		}
		_data.allDeadWood.Sort();
		for (int i = 0; i < _data.allDeadWood.Cards.Count; i++)
		{
			cardsDataSorted.Add(_data.allDeadWood.Cards[i]);
		}
		_data.cardsPile.cards = cardsDataSorted;
	}
	
	/// <summary>
	/// Reparents the laid-off card to this seat and adds its data to the meld, not to cardsPile. It
	/// then refreshes the displays and lays out the meld view again without flipping any bot cards.
	/// </summary>
	public void AddLayoffCardToMeld(GRCard layoffCard, GRMeldData meldData, Action<GRCard> onMoveCompleted = null)
	{
		layoffCard.transform.parent = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeCardsGuide : portraitCardsGuide;
		layoffCard.transform.localScale = Vector3.one;
		cards.Add(layoffCard);
		
		meldData.AddCard(layoffCard.Data);
		UpdateMeldsAndDeadwood();
		ShowMeldsAndDeadwoodCards(false);
	}
	
	/// <summary>
	/// Returns the cursor slot, then advances it by one card, so each call yields the next slot to
	/// the right.
	/// </summary>
	public Vector3 GetCardPositionForSeat(GRCard card)
	{
		var position = new Vector3(_currentXPosition, 0, _currentZ);
		
		_currentXPosition += _cardXIncrement;
		_currentZ -= CARD_Z_INCREMENT;
		
		return position;
	}
	
	/// <summary>
	/// Writes the text into both orientations' text_guide, so the dialog stays correct after a
	/// rotation, which re-shows it with empty text. Only the current orientation animates;
	/// gotoShown jumps to the end frame.
	/// </summary>
	public void ShowKnockDialog(string dialog = "", bool gotoShown = false)
	{
		if (!string.IsNullOrEmpty(dialog))
		{
			var guideText = F2UUIUtils.Find<F2UText>("text_guide", landscapeDialogAnimation.transform);
			guideText.Text = dialog;
			
			guideText = F2UUIUtils.Find<F2UText>("text_guide", portraitDialogAnimation.transform);
			guideText.Text = dialog;
		}
		
		if (GRScreenLayoutController.Instance.IsScreenLandscape())
		{
			if (gotoShown)
			{
				landscapeDialogAnimation.GotoAndPlay("shown");
			}
			else
			{
				landscapeDialogAnimation.GotoAndPlay("show");
			}
		}
		else
		{
			if (gotoShown)
			{
				portraitDialogAnimation.GotoAndPlay("shown");
			}
			else
			{
				portraitDialogAnimation.GotoAndPlay("show");
			}
		}
		_isDialogOpen = true;
	}

	public bool IsKnockDialogOpen()
	{
		return _isDialogOpen;
	}
	
	/// <summary>
	/// Clears the open flag, then plays hide, or jumps to hidden when gotoHidden is set, on the
	/// current orientation only.
	/// </summary>
	public void HideKnockDialog(bool gotoHidden = false)
	{
		_isDialogOpen = false;
		if (GRScreenLayoutController.Instance.IsScreenLandscape())
		{
			if (gotoHidden)
			{
				landscapeDialogAnimation.GotoAndPlay("hidden");
			}
			else
			{
				landscapeDialogAnimation.GotoAndPlay("hide");
			}
		}
		else
		{
			if (gotoHidden)
			{
				portraitDialogAnimation.GotoAndPlay("hidden");
			}
			else
			{
				portraitDialogAnimation.GotoAndPlay("hide");
			}
		}
	}

	/// <summary>
	/// Restores the KNOCK label and disables each knock button that is assigned.
	/// </summary>
	public void ResetKnockButton()
	{
		if (this.portraitKnockButton != null)
		{
			this.portraitKnockButton.Text.Text = "KNOCK";
			this.portraitKnockButton.IsDisabled = true;
		}
		if (this.landscapeKnockButton != null)
		{
			this.landscapeKnockButton.Text.Text = "KNOCK";
			this.landscapeKnockButton.IsDisabled = true;
		}
	}

	/// <summary>
	/// Only a GRPlayer seat refreshes its meld and deadwood displays; for other players this and
	/// ClearMeldsAndDeadwood do nothing.
	/// </summary>
	public void UpdateMeldsAndDeadwood()
	{
		if (_data.player is GRPlayer)
		{
			melds.UpdateData(_data.melds);
			deadwood.UpdateData(_data.allDeadWood);
		}
	}
	
	public void ClearMeldsAndDeadwood()
	{
		if (_data.player is GRPlayer)
		{
			melds.Reset();
			deadwood.Reset();
		}
	}
	
	/// <summary>
	/// Leaves the meld view, resets the cursor for a ten-card row and empties the card list; Data
	/// is left as it is.
	/// </summary>
	public void Reset()
	{
		_isShowingMelds = false;
		ResetPositions();
		cards.Clear();
	}
	
	/// <summary>
	/// Restores normal spacing and puts the cursor on the first slot of a centred 10-card row, or
	/// the current hand size when dragging. For 10 cards that is -(0.11*10)/2 + 0.055 = -0.495.
	/// </summary>
	void ResetPositions(bool forDragging = false)
	{
		_cardXIncrement = X_POSITION_INCREMENT;
		
		var cardNumber = 10;
		if (forDragging)
		{
			cardNumber = cards.Count;
		}
		
		_currentXPosition = -(_cardXIncrement * cardNumber) / 2f;
		_currentXPosition += _cardXIncrement / 2f;
		_currentZ = -1f;
	}
	
	/// <summary>
	/// Rebuilds the seat for the new orientation without animation. The dialog jumps to its end
	/// frame, the displays update, and the cards snap into either the meld view or the plain row.
	/// </summary>
	public void OnRotationChanged()
	{
		if (_isDialogOpen)
		{
			ShowKnockDialog(string.Empty, true);
		}
		else
		{
			HideKnockDialog(true);
		}
		
		if (deadwood != null && melds != null)
		{
			deadwood.OnRotationChanged();
			melds.OnRotationChanged();
		}
		
		//adjust card positions
		if (_isShowingMelds)
		{
			ShowMeldsAndDeadwoodCards(false, true);
		}
		else
		{
			AdjustPositions();
		}
		UpdateMeldsAndDeadwood();
	}
	
	/// <summary>
	/// Reparents each card to the current guide and snaps it to its slot in pile order without
	/// animating. Any pending OnMoveCompleted fires once and is cleared, so code waiting on a move
	/// still gets its callback. Pile entries with no GRCard are skipped and take no slot.
	/// </summary>
	void AdjustPositions(GRCard card = null, bool forDragging = false)
	{
		ResetPositions(forDragging);
		var cardsGuide = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeCardsGuide : portraitCardsGuide;
		var position = new Vector3(_currentXPosition, 0, _currentZ);
		for (int i = 0; i < _data.cardsPile.cards.Count; i++)
		{
			var cardData = _data.cardsPile.cards[i];
			var cardi = _data.player.GetCardByData(cardData);
			if (cardi != null)
			{
				cardi.transform.parent = cardsGuide;
				cardi.transform.localScale = Vector3.one;

				position = new Vector3(_currentXPosition, 0, _currentZ);
				if (card != null)
				{
					if (!cardi.Data.IsSameOf(cardi.Data))
					{
						cardi.transform.localPosition = position;
					}
				}
				else
				{
					cardi.transform.localPosition = position;
				}

				if (cardi.OnMoveCompleted != null)
				{
					cardi.OnMoveCompleted(cardi);
					cardi.OnMoveCompleted = null;
				}

				_currentXPosition += _cardXIncrement;
				_currentZ -= CARD_Z_INCREMENT;
			}
		}
	}

	/// <summary>
	/// Lays out completed melds left to right with a gap after each, then the deadwood, centred on
	/// the width from GetMeldsAndDeadwoodWidthSize. Bot cards flip face up only when faceUp is set,
	/// and meld cards also show their effect. onShowComplete goes on the last deadwood card, or on
	/// the last meld card when there is no deadwood. When isForOrientationChanged is set, cards
	/// snap into place, pending callbacks fire and onShowComplete is not called.
	/// </summary>
	public void ShowMeldsAndDeadwoodCards(bool faceUp = true, bool isForOrientationChanged = false, Action onShowComplete = null)
	{
		_isShowingMelds = true;

		var width = GetMeldsAndDeadwoodWidthSize();
		var currentX = -(width / 2f);
		var totalCards = _data.cardsPile.cards.Count;
		
		_xIncrementForMelds = X_POSITION_INCREMENT;
		
		if (totalCards > 11)
		{
			_xIncrementForMelds = X_POSITION_COMPRESSED_INCREMENT;
		}
		
		// Up to 11 cards use 0.11 spacing with a gap of 0.11*2.5 = 0.275; 12 to 14 cards use 0.07
		// with 0.07*4 = 0.28; above 14 cards use 0.062 with 0.248.
		var separator = totalCards > 11 ? _xIncrementForMelds * 2 * 2 : _xIncrementForMelds * 2 + _xIncrementForMelds / 2f;

		if (totalCards > 14)
		{
			_xIncrementForMelds = X_POSITION_VERY_COMPRESSED_INCREMENT;
			separator = _xIncrementForMelds * 2 * 2;
		}
		
		// Shifts the start right by a quarter increment, for example 0.11/4 = 0.0275.
		currentX += _xIncrementForMelds / 2 / 2;
		var position = Vector3.zero;
		var currentZ = -1f;

		var cardsGuide = GRScreenLayoutController.Instance.IsScreenLandscape() ? landscapeCardsGuide : portraitCardsGuide;

		//melds
		var ignoreRotation = _data.allDeadWood.Cards.Count > 0;//dont wait for completion, wait until deadwood is also visible
		for (int i = 0; i < _data.melds.Count; i++)
		{
			var meldData = _data.melds[i];
			// Melds that are not completed are skipped here, so their cards get no position.
			if (meldData.IsCompleted)
			{
				for (int j = 0; j < meldData.Cards.Count; j++)
				{
					var meldCardData = meldData.Cards[j];
					var card = _data.player.GetCardByData(meldCardData);

					if (_data.player is GRBotPlayer && faceUp)
					{
						card.ShowFaceUp();
					}
					card.ShowVfx();

					position = new Vector3(currentX, 0, currentZ);

					card.transform.parent = cardsGuide;
					card.transform.localScale = Vector3.one;

					if (isForOrientationChanged)
					{
						card.transform.localPosition = position;

						if (card.OnMoveCompleted != null)
						{
							card.OnMoveCompleted(card);
							card.OnMoveCompleted = null;
						}
					}
					else if (j + 1 == meldData.Cards.Count && i + 1 == _data.melds.Count && !ignoreRotation)
					{
						card.MoveToPosition(position, Quaternion.identity, delegate(GRCard a) {
							if (onShowComplete != null)
							{
								onShowComplete();
							}
						});
					}
					else
					{
						card.MoveToPosition(position, Quaternion.identity);
					}

					// Within a meld x steps only between cards, so the last card of one meld and
					// the first card of the next group are exactly one separator apart.
					if (j + 1 < meldData.Cards.Count)
						currentX += _xIncrementForMelds;

					currentZ -= CARD_Z_INCREMENT;
				}
				
				currentX += separator;
			}
		}

		//deadwood
		for (int i = 0; i < _data.allDeadWood.Cards.Count; i++)
		{
			var cardData = _data.allDeadWood.Cards[i];
			var card = _data.player.GetCardByData(cardData);
			
			if (_data.player is GRBotPlayer && faceUp)
			{
				card.ShowFaceUp();
			}
			
			position = new Vector3(currentX, 0, currentZ);
			
			card.transform.parent = cardsGuide;
			card.transform.localScale = Vector3.one;
			
			if (isForOrientationChanged)
			{
				card.transform.localPosition = position;

				if (card.OnMoveCompleted != null)
				{
					card.OnMoveCompleted(card);
					card.OnMoveCompleted = null;
				}
			}
			else if (i + 1 == _data.allDeadWood.Cards.Count)
			{
				card.MoveToPosition(position, Quaternion.identity, delegate(GRCard a) {
					if (onShowComplete != null)
					{
						onShowComplete();
					}
				});
			}
			else
			{
				card.MoveToPosition(position, Quaternion.identity);
			}
			
			currentZ -= CARD_Z_INCREMENT;
			currentX += _xIncrementForMelds;
		}
	}
	
	/// <summary>
	/// Applies the same spacing rules and sums each meld's card count minus one in increments, plus
	/// one separator, then one increment per deadwood card. Example: 10 cards, melds of 3 and 4,
	/// and 3 deadwood give 0.22+0.275 + 0.33+0.275 + 0.33 = 1.43.
	/// </summary>
	float GetMeldsAndDeadwoodWidthSize()
	{
		var totalCards = _data.cardsPile.cards.Count;
		
		_xIncrementForMelds = X_POSITION_INCREMENT;
		
		if (totalCards > 11)
		{
			_xIncrementForMelds = X_POSITION_COMPRESSED_INCREMENT;
		}
		var separatorLength = totalCards > 11 ? _xIncrementForMelds * 2 * 2 : _xIncrementForMelds * 2 + _xIncrementForMelds / 2f;

		if (totalCards > 14)
		{
			_xIncrementForMelds = X_POSITION_VERY_COMPRESSED_INCREMENT;
			separatorLength = _xIncrementForMelds * 2 * 2;
		}
		
		var currentX = 0f;

		for (int i = 0; i < _data.melds.Count; i++)
		{
			var meldData = _data.melds[i];
			for (int j = 0; j < meldData.Cards.Count; j++)
			{
				if (j + 1 < meldData.Cards.Count)
					currentX += _xIncrementForMelds;
			}
			
			currentX += separatorLength;
		}
		
		for (int i = 0; i < _data.allDeadWood.Cards.Count; i++)
		{
			currentX += _xIncrementForMelds;
		}
		return currentX;
	}
	
	/// <summary>
	/// Passing false leaves both sort buttons with no click handler, so taps do nothing.
	/// </summary>
	public void ActivateSortButton(bool active = true)
	{
		if (active)
		{
			landscapeSortButton.OnClick = OnSortButtonTapped;
			portraitSortButton.OnClick = OnSortButtonTapped;
		}
		else
		{
			landscapeSortButton.OnClick = null;
			portraitSortButton.OnClick = null;
		}
	}
	
	void OnSortButtonTapped(F2UUIBaseButton sender)
	{
		F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");

		// Since _sortByMelds starts false, the first tap uses the pile's own Sort and later taps
		// alternate between the two modes.
		if (_sortByMelds)
		{
			SortCards(true);
			_sortByMelds = false;
		}
		else
		{
			SortCards(false);
			_sortByMelds = true;
		}
	}
	
	#region card position adjustment
	// check if the left or right side cards are close to this card
	// if it is, move those cards further away from this card
	public void AdjustFixedPosition(GRCard card)
	{
		// Neighbours are found by current x among the seat's cards. A left neighbour within
		// minClosest is pushed one increment right and one depth step down, and the dragged card's
		// z rises a step. The pile is then reordered by x and every card is snapped to slots for
		// the current hand size. The right side mirrors this.
		var leftSideCard = GetLeftSideCard(card);
		var rightSideCard = GetRightSideCard(card);
		
		if (leftSideCard != null)
		{
			var leftCard = leftSideCard.transform.localPosition;
			if (card.transform.localPosition.x - minClosest < leftCard.x)
			{
				var x = leftCard.x + X_POSITION_INCREMENT;
				var z = leftCard.z - CARD_Z_INCREMENT;
				var newPosition = new Vector3(x, 0, z);
				leftSideCard.transform.localPosition = newPosition;
				
				x = card.transform.localPosition.x;
				z = card.transform.localPosition.z + CARD_Z_INCREMENT;
				card.transform.localPosition = new Vector3(x, 0, z);
				AdjustCardsForDragging();
				AdjustPositions(null, true);
			}
		}
		
		if (rightSideCard != null)
		{
			var rightCard = rightSideCard.transform.localPosition;
			if (card.transform.localPosition.x + minClosest > rightCard.x)
			{
				var x = rightCard.x - X_POSITION_INCREMENT;
				var z = rightCard.z + CARD_Z_INCREMENT;
				var newPosition = new Vector3(x, 0, z);
				rightSideCard.transform.localPosition = newPosition;
				
				x = card.transform.localPosition.x;
				z = card.transform.localPosition.z - CARD_Z_INCREMENT;
				card.transform.localPosition = new Vector3(x, 0, z);
				AdjustCardsForDragging();
				AdjustPositions(null, true);
			}
		}
		
		//if still on the right...
		if (rightSideCard == null)
		{
			var position = GetCardPosition(card);
			if (card.transform.localPosition.x > position.x)
			{
				card.transform.localPosition = position;
			}
			
			AdjustCardsForDragging();
		}
		if (leftSideCard == null)
		{
			var position = GetCardPosition(card);
			
			if (card.transform.localPosition.x <= position.x)
			{
				card.transform.localPosition = position;
			}
			
			AdjustCardsForDragging();
		}
	}
	
	void AdjustCardsForDragging()
	{
		// Reorders the pile by each card's current x, so the data order follows where cards were
		// dragged; every pile entry must resolve to a GRCard.
		_data.cardsPile.cards = _data.cardsPile.cards.OrderBy(c => { return _data.player.GetCardByData(c).transform.localPosition.x; }).ToList();
	}
	
	/// <summary>
	/// Returns the slot of the card's data in the current pile order at the normal 0.11 spacing
	/// centred on cards.Count, or Vector3.zero when the data is not in the pile.
	/// </summary>
	Vector3 GetCardPosition(GRCard card)
	{
		var currentX = -(X_POSITION_INCREMENT * cards.Count) / 2f;
		currentX += _cardXIncrement / 2f;
		var currentZ = -1f;
		for (int i = 0; i < _data.cardsPile.cards.Count; i++)
		{
			if (_data.cardsPile.cards[i] == card.Data)
			{
				return new Vector3(currentX, 0, currentZ);
			}
			
			currentX += X_POSITION_INCREMENT;
			currentZ -= CARD_Z_INCREMENT;
		}
		
		return Vector3.zero;
	}
	
	GRCard GetRightSideCard(GRCard card)
	{
		// Finds the nearest card strictly to the right by x; a card at the same x is ignored, and
		// null means the card is rightmost.
		var sortedCards = cards.OrderBy( c => { return c.transform.localPosition.x; }).ToList();
		for (int i = 0; i < sortedCards.Count; i++)
		{
			var cardToCheck = sortedCards[i];
			if (cardToCheck != card)
			{
				if (cardToCheck.transform.localPosition.x > card.transform.localPosition.x)
				{
					return cardToCheck;
				}
			}
		}
		
		return null;
	}
	
	GRCard GetLeftSideCard(GRCard card)
	{
		// Mirror of GetRightSideCard: the nearest card strictly to the left, or null when the card
		// is leftmost.
		var sortedCards = cards.OrderByDescending( c => { return c.transform.localPosition.x; }).ToList();
		for (int i = 0; i < sortedCards.Count; i++)
		{
			var cardToCheck = sortedCards[i];
			if (cardToCheck != card)
			{
				if (cardToCheck.transform.localPosition.x < card.transform.localPosition.x)
				{
					return cardToCheck;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Reorders and snaps the row, then places the dropped card one slot right of its left
	/// neighbour's slot. When it has a right neighbour, one slot left of that neighbour's slot is
	/// applied last and wins. The row is then reordered and snapped again.
	/// </summary>
	public void OnDragComplete(GRCard card)
	{
		AdjustCardsForDragging();
		AdjustPositions(null, true);
		
		var leftSideCard = GetLeftSideCard(card);
		var rightSideCard = GetRightSideCard(card);
		
		if (leftSideCard != null)
		{
			var position = GetCardPosition(leftSideCard);
			var x = position.x + X_POSITION_INCREMENT;
			var z = position.z - CARD_Z_INCREMENT;
			var newPosition = new Vector3(x, 0, z);
			card.transform.localPosition = newPosition;
		}
		
		if (rightSideCard != null)
		{
			var position = GetCardPosition(rightSideCard);
			var x = position.x - X_POSITION_INCREMENT;
			var z = position.z + CARD_Z_INCREMENT;
			var newPosition = new Vector3(x, 0, z);
			card.transform.localPosition = newPosition;
		}
		
		AdjustCardsForDragging();
		AdjustPositions(null, true);
	}
	#endregion
	
	/// <summary>
	/// Links each GRCard to pile data by index, so cards[i] shows cardsPile.cards[i]; the cards
	/// list must be at least as long as the pile.
	/// </summary>
	public void UpdateSeatCards()
	{
		var cardIndex = 0;
		for (int i = 0; i < _data.cardsPile.cards.Count; i++)
		{
			var card = cards[i];
			card.Data = _data.cardsPile.cards[cardIndex];
			cardIndex++;
		}
	}
}
