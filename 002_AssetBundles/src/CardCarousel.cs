/*
 * Builds and browses a shared list of card entries read from JsonRecordTable. LoadCards must run
 * first: it resets the cursor and direction, fills allCards with every entry allowed for the
 * current revision, and fills cards with the subset chosen by filter, card id or group. For each
 * entry it counts how often its id appears in Account.Instance2's SnapshotIds and AvailableIds.
 * Navigation methods move currentIndex, which GetCurrentCard wraps back into range, and record
 * navDirection. GetNeighbourCards and DeleteExcessAssets use that cursor to choose which card
 * assets to load next and which loaded ones to destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CardCarousel
{
	// Instance
	private static CardCarousel instance;

	private CardsFilter filterMode;
	/// <summary>
	/// Position in cards, not a card id. It can sit one step past either end after a move until
	/// GetCurrentCard wraps it.
	/// </summary>
	private int currentIndex;
	/// <summary>
	/// Set to 1 by MoveToNextCard and SelectCardById, to -1 by MovePrevCard, and to 0 by LoadCards,
	/// MoveToNextCardAlt and SelectCardByIdBis. GetNeighbourCards reads it to pick which side of
	/// the cursor to scan.
	/// </summary>
	private int navDirection;
	/// <summary>
	/// cards is the filtered list being browsed; allCards holds every revision-eligible entry. Both
	/// lists hold the same IncrementSettings objects, so a count changed through one is seen in the
	/// other.
	/// </summary>
	private List<IncrementSettings> cards = new List<IncrementSettings>();
	private List<IncrementSettings> allCards = new List<IncrementSettings>();

	// Public
	public static CardCarousel GetInstance()
	{
		// Created lazily on first access; GetInstance, GetSharedInstance and Instance all share
		// this one field, so they return the same object.
		if (null == instance)
			instance = new CardCarousel();
		return instance;
	}

	public static CardCarousel GetSharedInstance()
	{
		if (null == instance)
			instance = new CardCarousel();
		return instance;
	}

	public static CardCarousel Instance
	{
		get
		{
			if (null == instance)
				instance = new CardCarousel();
			return instance;
		}
	}
	
	// Panel
	public CardsFilter GetFilterMode()
	{
		return filterMode;
	}

	public CardsFilter GetFilterModeAlt()
	{
		return filterMode;
	}

	public CardsFilter GetFilterModeAlt2()
	{
		return filterMode;
	}

	public CardsFilter GetFilterModeRef()
	{
		return filterMode;
	}
	
	// Init
	public void LoadCards(
		CardsFilter filter,
		int cardId = -1,
		int groupId = -1)
	{
		filterMode = filter;
		
		// Index (not ID)
		currentIndex = 0;
		
		// InfoDir
		navDirection = 0;
		
		// List
		cards = new List<IncrementSettings>();
		allCards = new List<IncrementSettings>();
		
		// Row indexes from 0 to total-1 serve as card ids throughout; MinValue stores that index.
		int total = JsonRecordTable.Instance.CountWhenLoaded();
		
		List<int> groupIds = null;
		// A negative groupId leaves groupIds null, and the group branch below is then never taken.
		if (groupId >= 0)
			groupIds = RecordStore.Instance.GetAvcIds(groupId);
		
		for (int i = 0; i < total; i++)
		{
			// is this card available for this revision
			if(
				JsonRecordTable.Instance.IsRevisionWithin(i, AppManager.Instance.GetRevision())
				&& RecordStore.Instance.HasRevisionAtMost(JsonRecordTable.Instance.ReadVolume(i), AppManager.Instance.GetRevision() )
				)
			{
				
				IncrementSettings card = new IncrementSettings();
				// Label is Order plus one, so an entry with Order 0 gets the label "1".
				card.MinValue = i;
				card.Order = JsonRecordTable.Instance.ReadVolume(card.MinValue);
				card.StepCount = JsonRecordTable.Instance.ReadAntCount(card.MinValue);
				card.Label = (card.Order + 1).ToString();
				card.Index = JsonRecordTable.Instance.ReadRarityInt(card.MinValue);
				card.DisplayName = JsonRecordTable.Instance.LocalizedCardsTitle(card.MinValue);
				card.Description = JsonRecordTable.Instance.LocalizedCardsDesc(card.MinValue);
				
				// MaxValue counts occurrences of this id in SnapshotIds and Duration counts them
				// in AvailableIds. For example, an id listed twice in AvailableIds gets Duration
				// 2. Both start at zero on a fresh object.
				for (int j = 0; j < Account.Instance2.SnapshotIds.Count; j++)
				{
					if (Account.Instance2.SnapshotIds[j] == card.MinValue)
						card.MaxValue++;
				}
				for (int j = 0; j < Account.Instance2.AvailableIds.Count; j++)
				{
					if (Account.Instance2.AvailableIds[j] == card.MinValue)
						card.Duration++;
				}
				
				// default order
				if( cardId < 0 && ( null == groupIds ) ){
					
					if (filter == CardsFilter.cardsFilterCollected)
					{
						// collected
						if( card.Duration > 0 )
							cards.Add(card);
					}else{
						// uncollected
						if ( card.MaxValue > 0 || 
						    (JsonRecordTable.Instance.IsValidEntry(card.MinValue) && 
						    RecordStore.Instance.IsCbpEnabled(card.Order)))
							cards.Add(card);
					}
				}else
				if( cardId >= 0 ){
					// specific order
					if( card.MinValue == cardId )
						cards.Add(card);
				}else
				if( null != groupIds ){
					// custom order
					if( groupIds.Contains(card.MinValue) )
						cards.Add(card);
				}
				
				// keep all cards info in this list
				allCards.Add(card);
			}
		}
		
		// The cursor starts on the last card; with an empty list it stays 0.
		if ( cards.Count > 0 )
			currentIndex = cards.Count - 1;
	}
	
	/// <summary>
	/// Rebuilds both counts from Account.Instance2 from scratch. Because the lists share objects,
	/// entries in cards are counted again in the second loop and end up with the same values.
	/// </summary>
	public void RefreshAllCounts()
	{
		for (int i = 0; i < cards.Count; i++)
		{
			cards[i].Duration = 0;
			cards[i].MaxValue = 0;

			for (int j = 0; j < Account.Instance2.SnapshotIds.Count; j++)
			{
				if (Account.Instance2.SnapshotIds[j] == cards[i].MinValue)
					cards[i].MaxValue++;
			}
			for (int j = 0; j < Account.Instance2.AvailableIds.Count; j++)
			{
				if (Account.Instance2.AvailableIds[j] == cards[i].MinValue)
					cards[i].Duration++;
			}
		}
		for (int i = 0; i < allCards.Count; i++)
		{
			allCards[i].Duration = 0;
			allCards[i].MaxValue = 0;
			
			for (int j = 0; j < Account.Instance2.SnapshotIds.Count; j++)
			{
				if (Account.Instance2.SnapshotIds[j] == allCards[i].MinValue)
					allCards[i].MaxValue++;
			}
			for (int j = 0; j < Account.Instance2.AvailableIds.Count; j++)
			{
				if (Account.Instance2.AvailableIds[j] == allCards[i].MinValue)
					allCards[i].Duration++;
			}
		}
	}
	
	public void IncrementCardCount(int cardId)
	{
		// Only entries present in cards are bumped; the shared objects make the change visible
		// through allCards too.
		for (int i = 0; i < cards.Count; i++)
		{
			if (cards[i].MinValue == cardId)
				cards[i].Duration++;
		}
	}
	
	// GetAmount
	public int GetCardCount()
	{
		// These getters count the filtered list; GetAllCardCount and GetStatCount count allCards
		// instead.
		return cards.Count;
	}

	public int GetTotalCount()
	{
		return cards.Count;
	}
	
	public int GetVisibleCount()
	{
		return cards.Count;
	}

	public int GetAvailableCount()
	{
		return cards.Count;
	}

	public int GetCardCountVisible()
	{
		return cards.Count;
	}

	public int GetCardTotal()
	{
		return cards.Count;
	}

	public int GetAllCardCount()
	{
		return allCards.Count;
	}

	public int GetStatCount()
	{
		return allCards.Count;
	}

	// InfoDir
	public int GetNavDirection()
	{
		// Every direction getter below returns the same navDirection field.
		return navDirection;
	}

	public int GetNavDirectionRaw()
	{
		return navDirection;
	}

	public int GetDirectionState()
	{
		return navDirection;
	}
	
	public int GetNavFlag()
	{
		return navDirection;
	}

	public int GetDirectionAlt()
	{
		return navDirection;
	}

	public int GetNavMode()
	{
		return navDirection;
	}

	public int GetNavDirectionRef()
	{
		return navDirection;
	}

	public int GetNavIndex()
	{
		return navDirection;
	}

	public int GetNavState()
	{
		return navDirection;
	}

	public int GetNavDirectionAlt2()
	{
		return navDirection;
	}
	
	// GetIdForIndexDir
	public int GetCurrentCardSlot()
	{
		// These read cards[currentIndex] directly, without wrapping. They need a non-empty list
		// and an index already brought into range by GetCurrentCard.
		return JsonRecordTable.GetCachedInstance().ReadVolume(cards[currentIndex].MinValue);
	}
	
	public int GetCurrentCardAlternate()
	{
		return JsonRecordTable.GetDefaultInstance().ReadVolume(cards[currentIndex].MinValue);
	}
	
	public int GetCurrentCardSlotId()
	{
		return JsonRecordTable.GetInstance().ReadVolume(cards[currentIndex].MinValue);
	}
	
	public int GetCurrentSlot()
	{
		return JsonRecordTable.Instance.ReadVolume(cards[currentIndex].MinValue);
	}
	
	public int GetCurrentIndexFromLoad()
	{
		// Gives -1 for an empty list. The GetCurrentCard call also wraps currentIndex before it is
		// returned.
		if( GetCurrentCard() == null )
			return -1;
		
		return currentIndex;
	}
	
	// GetItemFromId
	public IncrementSettings FindStatById(int cardId)
	{
		// Find Info From Card Id
		for (int i = 0; i < allCards.Count; i++)
		{
			// Linear scan of the unfiltered allCards, so cards hidden by the filter are still
			// found. The first match is returned, and null if none matches.
			if (allCards[i].MinValue == cardId)
				return allCards[i];
		}
		
		return null;
	}

	public IncrementSettings FindStatByIdAlt(int cardId)
	{
		// Find Info From Card Id
		for (int i = 0; i < allCards.Count; i++)
		{
			if (allCards[i].MinValue == cardId)
				return allCards[i];
		}
		
		return null;
	}

	public IncrementSettings FindCardById(int cardId)
	{
		// Find Info From Card Id
		for (int i = 0; i < allCards.Count; i++)
		{
			if (allCards[i].MinValue == cardId)
				return allCards[i];
		}
		
		return null;
	}
	
	public IncrementSettings FindCardEntry(int cardId)
	{
		// Find Info From Card Id
		for (int i = 0; i < allCards.Count; i++)
		{
			if (allCards[i].MinValue == cardId)
				return allCards[i];
		}
		
		return null;
	}
	
	public IncrementSettings FindStatByIdBis(int cardId)
	{
		// Find Info From Card Id
		for (int i = 0; i < allCards.Count; i++)
		{
			if (allCards[i].MinValue == cardId)
				return allCards[i];
		}
		
		return null;
	}
	
	public bool IsCardCollected(int cardId)
	{
		IncrementSettings card = FindStatByIdBis(cardId);
		// Ids outside allCards give false. Otherwise the result comes from table validity and the
		// Cbp flag for the card's Order, not from the owned counts.
		if(card == null)
			return false;
		
		return ( JsonRecordTable.Instance.IsValidEntry(cardId) && 
		        RecordStore.Instance.IsCbpEnabled(card.Order));
	}
	
	public bool AllCardsOwned(List<int> cardIds)
	{
		// every card of the group is known and owned
		for (int i = 0; i < cardIds.Count; i++)
		{
			
			// Fails on the first id that is unknown or has Duration 0. An empty list returns true.
			if( FindStatByIdBis(cardIds[i])==null || (FindStatByIdBis(cardIds[i])!=null && FindStatByIdBis(cardIds[i]).Duration==0) )
				return false;
		}
		
		return true;
		
	}

	public bool HasMultipleCardsCheck()
	{
		return cards.Count>1;
	}
	
	public bool HasMultipleCardsAlt()
	{
		return cards.Count>1;
	}

	public bool HasMultipleCards()
	{
		return cards.Count>1;
	}
	
	public bool IsCurrentCardHidden()
	{
		IncrementSettings card = GetCurrentCard();
		// An empty list gives false here, while IsCurrentCardLocked gives true in the same case.
		if(card==null)
			return false;
		
		return AssetLookup.HasCollectableCard(card.MinValue);
	}
	
	public bool HasAnyCards()
	{
		return cards.Count>0;
	}

	public bool HasAnyCardsAlt()
	{
		return cards.Count>0;
	}
	
	public bool IsCurrentCardUnlocked()
	{
		IncrementSettings card = GetCurrentCard();
		if(card==null)
			return false;
		
		return AssetLookup.HasCollectableCard(card.MinValue);
	}

	public bool IsCurrentCardLocked()
	{
		IncrementSettings card = GetCurrentCard();
		if(card==null)
			return true;
		
		return AssetLookup.HasCollectableCard(card.MinValue);
	}
	
	// GetItem
	public IncrementSettings GetCurrentCard()
	{
		// Wraps only one step past an end. For example, with 5 cards an index of 5 becomes 0 and
		// -1 becomes 4. The wrapped value is stored back in currentIndex.
		if (cards.Count == 0)
			return null;
		
		if (currentIndex < 0)
			currentIndex = cards.Count - 1;
		else if (currentIndex > cards.Count - 1)
			currentIndex = 0;
		
		return cards[currentIndex];
	}
	
	// Set
	public void SelectCardById(int cardId)
	{
		// If several entries share the id, the last match wins. If none matches, the index is
		// unchanged but the direction is still set.
		navDirection = 1;
		
		for (int i = 0; i < cards.Count; i++)
		{
			if (cards[i].MinValue == cardId)
			{
				currentIndex = i;
			}
		}
	}
	
	public void SelectCardByIdBis(int cardId)
	{
		navDirection = 0;
		
		for (int i = 0; i < cards.Count; i++)
		{
			if (cards[i].MinValue == cardId)
			{
				currentIndex = i;
			}
		}
	}
	
	// Move
	public IncrementSettings MoveToNextCard()
	{
		// The increment happens first and GetCurrentCard then wraps it. An empty list returns
		// null.
		currentIndex++;
		
		navDirection = 1;
		
		return GetCurrentCard();
	}
	
	public IncrementSettings MoveToNextCardAlt()
	{
		currentIndex++;
		
		navDirection = 0;
		
		return GetCurrentCard();
	}

	public IncrementSettings MovePrevCard()
	{
		currentIndex--;
		
		navDirection = -1;
		
		return GetCurrentCard();
	}

	public List<IncrementSettings> GetCardList()
	{
		// These return the live cards list itself, so edits made by a caller change the carousel.
		return cards;
	}

	public List<IncrementSettings> GetCardsList()
	{
		return cards;
	}

	public List<IncrementSettings> GetAllCards()
	{
		return cards;
	}

	public List<IncrementSettings> GetVisibleCards()
	{
		return cards;
	}

	public List<IncrementSettings> GetCardCollection()
	{
		return cards;
	}
	
	public List<IncrementSettings> GetNeighbourCards(int amount)
	{
		List<IncrementSettings> result = new List<IncrementSettings>();
		
		// invalid parameter
		if( amount <= 0 || cards.Count == 0 )
			return result;
		
		// Called only to wrap currentIndex into range before it is used as the starting point.
		GetCurrentCard();
		
		int maxCount = amount;
		if( maxCount > cards.Count )
			maxCount = cards.Count;
		
		List<int> indexes = new List<int>();
		
		// The current card comes first, then cards step outward. A direction of 0 adds the card
		// behind before the one ahead at each step. With 5 cards, current 0, direction 0 and
		// amount 3, indexes become [0,4,1]; with direction 1 they become [0,1,2]. The step limit
		// ends the loop when only one side is scanned.
		indexes.Add(currentIndex);
		for( int step = 1; indexes.Count < maxCount && step <= cards.Count; step++ ){
			if ( navDirection <= 0 )
				AddWrappedIndex(indexes, currentIndex - step, maxCount);
			
			if ( navDirection >= 0 )
				AddWrappedIndex(indexes, currentIndex + step, maxCount);
		}
		
		// keep only cards whose asset is not loaded yet
		for( int i = 0; i < indexes.Count; i++ )
		{
			IncrementSettings card = cards[indexes[i]];
			// Cards whose asset AssetLookup already reports are left out, so the result can hold
			// fewer than amount entries.
			if ( AssetLookup.HasCollectableCard( card.MinValue ) == false )
			{
				// is this card not already added
				bool alreadyAdded = false;
				
				for ( int j = 0; j < result.Count; j++ )
				{
					if ( result[j].MinValue == card.MinValue )
					{
						alreadyAdded = true;
						break;
					}
				}
				
				if(alreadyAdded == false)
					result.Add( card );
			}
		}
		
		return result;
	}
	
	private void AddWrappedIndex( List<int> indexes, int index, int maxCount )
	{
		if ( indexes.Count >= maxCount || cards.Count == 0 )
			return;
		
		// convert neg to valid
		int wrapped = ((index % cards.Count) + cards.Count) % cards.Count;
		
		if (!indexes.Contains(wrapped))
			indexes.Add(wrapped);
	}
	
	// SubDivisions
	public List<int> GetCardIdsBySlot(int value)
	{
		List<int> ids = new List<int>();
		for (int i = 0; i < allCards.Count; i++)
		{
			// Matches ReadErtValue against value over all eligible cards, in allCards order.
			if (JsonRecordTable.GetCreatedInstance().ReadErtValue(allCards[i].MinValue) == value)
			{
				ids.Add(allCards[i].MinValue);
			}
		}
		return ids;
	}
	
	public List<int> GetCardIdsByRarity(int value)
	{
		List<int> ids = new List<int>();
		for (int i = 0; i < allCards.Count; i++)
		{
			// Compares ReadVolume, the same value LoadCards stores in Order.
			if (JsonRecordTable.Instance.ReadVolume(allCards[i].MinValue) == value)
			{
				ids.Add(allCards[i].MinValue);
			}
		}
		return ids;
	}

	public List<int> GetIdsInCurrentSlot()
	{
		List<int> ids = new List<int>();

		// Takes the current card's ReadVolume, so cards must be non-empty with the index in range.
		int slot = GetCurrentSlot();
		for (int i = 0; i < allCards.Count; i++)
		{
			if (JsonRecordTable.Instance.ReadVolume(allCards[i].MinValue) == slot)
			{
				ids.Add(allCards[i].MinValue);
			}
		}
		return ids;
	}
	
	public List<int> GetCardIdsInSlot()
	{
		List<int> ids = new List<int>();
		
		int slot = GetCurrentSlot();
		for (int i = 0; i < allCards.Count; i++)
		{
			// The current card's ReadVolume is compared here against each card's ReadErtValue.
			if (JsonRecordTable.GetSharedInstance().ReadErtValue(allCards[i].MinValue) == slot)
			{
				ids.Add(allCards[i].MinValue);
			}
		}
		return ids;
	}
	
	public List<int> GetOwnedCardIds()
	{
		List<int> ids = new List<int>();
		for (int i = 0; i < allCards.Count; i++)
		{
			
			// Owned means Duration above 0. Contains keeps each id once, in allCards order.
			if (allCards[i].Duration > 0 && !ids.Contains(allCards[i].MinValue))
			{
				ids.Add(allCards[i].MinValue);
			}
		}
		return ids;
	}

	public List<int> GetOwnedIds()
	{
		List<int> ids = new List<int>();
		for (int i = 0; i < allCards.Count; i++)
		{
			
			if (allCards[i].Duration > 0 && !ids.Contains(allCards[i].MinValue))
			{
				ids.Add(allCards[i].MinValue);
			}
		}
		return ids;
	}

	public List<int> GetMultiOwnedIdsAlt()
	{
		List<int> ids = new List<int>();
		for (int i = 0; i < allCards.Count; i++)
		{
			
			// Keeps only ids held at least twice, that is Duration of 2 or more.
			if (allCards[i].Duration > 1 && !ids.Contains(allCards[i].MinValue))
			{
				ids.Add(allCards[i].MinValue);
			}
		}
		return ids;
	}
	
	public string GetCurrentCardKey()
	{
		// Same precondition as the slot getters: cards non-empty and currentIndex in range.
		return JsonRecordTable.GetSingletonInstance().FormatSortLabel(cards[currentIndex].MinValue);
	}
	
	public string GetCurrentCardDescription()
	{
		return JsonRecordTable.Instance.FormatPageLabel(cards[currentIndex].MinValue);
	}
	
	public string GetCurrentCardDetails()
	{
		return JsonRecordTable.GetDefaultInstance().FormatPageLabel(cards[currentIndex].MinValue);
	}
	
	public string GetCurrentCardIdentifier()
	{
		return JsonRecordTable.Instance.FormatSortLabel(cards[currentIndex].MinValue);
	}
	
	public string GetCurrentCardId()
	{
		return JsonRecordTable.GetInstance().FormatNextIndex(cards[currentIndex].MinValue);
	}
	
	public string GetCurrentCardTitle()
	{
		return JsonRecordTable.GetOrCreateInstance().FormatNextIndex(cards[currentIndex].MinValue);
	}
	
	public string GetCurrentCardLabel()
	{
		return JsonRecordTable.GetCachedInstance().FormatSortLabel(cards[currentIndex].MinValue);
	}
	
	public string GetCurrentCardName()
	{
		return JsonRecordTable.Instance.FormatSequenceLabel(cards[currentIndex].MinValue);
	}
	
	public float ComputePercentOwned(List<int> cardIds)
	{
		float owned = 0f;
		
		for (int i = 0; i < cardIds.Count; i++)
		{
			if (FindStatByIdBis(cardIds[i]) != null && FindStatByIdBis(cardIds[i]).Duration > 0)
			{
				// Counts listed ids found in allCards with Duration above 0. For example, 3 owned
				// out of 4 ids gives 75.
				owned++;
			}
		}
		
		if (cardIds.Count == 0)
			return 0f;
		
		return ((owned / cardIds.Count) * 100f);
	}
	
	public int DeleteExcessAssets(int range)
	{
		// Returns 0 without touching anything when range is not positive or
		// AssetsManager.Instance2 is null.
		if( range <= 0 || null == AssetsManager.Instance2 )
			return 0;
		
		// cards around the current one keep their assets
		List<int> keepIds = new List<int>();
		if (cards.Count > 0)
		{
			GetCurrentCard();
			// Keeps range cards on each side of the cursor, wrapping around. With 10 cards,
			// current 0 and range 2, indexes 8, 9, 0, 1 and 2 are kept. An empty cards list keeps
			// nothing, so every loaded card asset is deleted.
			for (int offset = -range; offset <= range; offset++)
			{
				int index = ((currentIndex + offset) % cards.Count + cards.Count) % cards.Count;
				int cardId = cards[index].MinValue;
				if (!keepIds.Contains(cardId))
					keepIds.Add(cardId);
			}
		}
		
		List<int> deleteIds = new List<int>();
		List<AssetCollectableCard> assets = AssetsManager.Instance2.collectableCardAssets;
		// Collects each loaded card id once, skipping null slots in the asset list.
		for (int i = 0; i < assets.Count; i++)
		{
			if (null == assets[i])
				continue;
			
			int cardId = assets[i].index;
			if (!keepIds.Contains(cardId) && !deleteIds.Contains(cardId))
				deleteIds.Add(cardId);
		}
		
		for (int i = 0; i < deleteIds.Count; i++)
		{
			// Destruction repeats while AssetLookup still reports the id, stopping after 100
			// attempts.
			for (int tries = 0; AssetLookup.HasCollectableCard(deleteIds[i]) && tries < 100; tries++)
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCollectableCard, deleteIds[i]);
		}
		
		// Returns the number of distinct ids targeted, not the number of assets destroyed.
		return deleteIds.Count;
	}
}
