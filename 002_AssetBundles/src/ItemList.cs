/*
 * Builds lists of TextEntryRecord objects from SimpleJSON arrays, and hands back either the whole
 * list or the part that a save object accepts. Each Load method walks an array from index 0 or 1,
 * fills a new record with one ReadEntry method, appends it to Items and copies its FirstValue into
 * LastValue. Each Filter or Select method returns Items unchanged when no save is passed.
 * Otherwise it tests each record's SecondValue with one HasChapterPart method, starting at index 0
 * or 1. Loads must run before filters, since filters only read what the loads have appended.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ItemList
{
	/// <summary>
	/// Overwritten by every record a loader reads, so after a load it holds the FirstValue of the
	/// last record appended; a load that reads nothing leaves the earlier value in place.
	/// </summary>
	public int LastValue;
	/// <summary>
	/// Shared by every loader and every filter; loaders only append and nothing here clears it, so
	/// loading twice keeps both batches, in order.
	/// </summary>
	public List<TextEntryRecord> Items = new List<TextEntryRecord>();
		
	/// <summary>
	/// Tests records from index 1 with HasChapterPart07; SelectFilteredItems runs exactly the same
	/// steps.
	/// </summary>
	public List<TextEntryRecord> FilterItems( AnthologySave2 save	=	null )
	{
		// Without a save no test is made and the list in Items itself is returned, not a copy, so
		// index 0 is included and anything the caller adds or removes changes Items.
		if( save	== null )
		{
			return Items;
		}
		
		// With a save each call builds a new list, keeping the passing records in their Items
		// order.
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		// Starting at 1 means Items[0] never reaches the result when a save is given: with three
		// records only Items[1] and Items[2] are tested, and with one or none the result is empty.
		// If Items was filled by a loader that also starts at 1, Items[0] holds array element 1,
		// so the first element tested here is array element 2.
		for( int i	=	1; i < Items.Count; i++ )
		{
			// SecondValue is the only field of the record that the test reads.
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Starts at array index 1, so an array of four elements yields three records from indices 1 to
	/// 3, while an array of one or zero elements adds nothing and leaves LastValue as it was. A
	/// null array throws on array.Count.
	/// </summary>
	public void LoadItemsSkipFirstStep( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		// A new record per element, so no two entries appended here share an object.
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		// The ReadEntry method is the only step that differs between most loaders; this one
    		// uses ReadEntry15.
    		entry.ReadEntry15( array[i].AsObject );
    		
    		// Set inside the loop, so only the final assignment survives the load; for indices 1
    		// to 3 that is the FirstValue read from element 3.
    		LastValue = entry.FirstValue;
    		
    		// Appended after existing contents, so a record's index depends on how many records
    		// earlier loads added.
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Same walk from index 1, reading each element with ReadEntry13.
	/// </summary>
	public void LoadItemsSkipFirst( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry13( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Reads from index 1 with ReadEntry43.
	/// </summary>
	public void LoadItemsSkipFirstFormatted( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry43( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Reads from index 1 with ReadEntry36; LoadAllItemsBatched uses the same reader from index 0.
	/// </summary>
	public void LoadItemsSkipFirstTagged( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry36( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Tests from index 1 with HasChapterPart07; FilterAllItemsByValue applies the same test from
	/// index 0.
	/// </summary>
	public List<TextEntryRecord> FilterItemsByKey( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
		/// <summary>
		/// This and the other FilterAll and SelectAll methods start at index 0, so Items[0] can
		/// pass; this one tests HasChapterPart07, which SelectFilteredItemsFromStart applies from
		/// index 1.
		/// </summary>
		public List<TextEntryRecord> FilterAllItems( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads every element from index 0 with ReadEntry16, so an array of four yields four records
	/// and LastValue comes from element 3.
	/// </summary>
	public void LoadAllItems( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry16( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Reads from index 0 with ReadEntry19.
	/// </summary>
	public void LoadAllItemsStepped( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry19( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Tests from index 1 with HasChapterPart07.
	/// </summary>
	public List<TextEntryRecord> FilterItemsSkipFirst( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads from index 1 with ReadEntry06.
	/// </summary>
	public void LoadItemsSkipFirstRecord( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry06( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Tests from index 0 with HasChapterPart07; FilterItemsSkipFirstByKey and SelectItemsFromStart
	/// apply it from index 1, differing only in whether Items[0] can appear.
	/// </summary>
	public List<TextEntryRecord> FilterAllItemsByKey( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
		/// <summary>
		/// Same steps as SelectItemsFromStart, so both return equal lists for the same save.
		/// </summary>
		public List<TextEntryRecord> FilterItemsSkipFirstByKey( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads from index 1 with ReadEntry24.
	/// </summary>
	public void LoadItemsSkipFirstEntry( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry24( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Tests from index 0 with HasChapterPart07.
	/// </summary>
	public List<TextEntryRecord> FilterAllItemsByName( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Tests from index 0 with HasChapterPart07; SelectTaggedItems applies it from index 1.
	/// </summary>
	public List<TextEntryRecord> FilterAllItemsByTag( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Tests from index 0 with HasChapterPart07.
	/// </summary>
	public List<TextEntryRecord> FilterAllItemsByValue( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Same test and start as FilterItems, so both return equal lists for the same save.
	/// </summary>
	public List<TextEntryRecord> SelectFilteredItems( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads from index 1 with ReadEntry28.
	/// </summary>
	public void LoadItemsSkipFirstValue( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry28( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Tests from index 1 with HasChapterPart07, the same steps as SelectItemsByCode.
	/// </summary>
	public List<TextEntryRecord> SelectFilteredItemsByCode( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
		/// <summary>
		/// Tests HasChapterPart07 from index 1, so unlike FilterAllItems it never returns Items[0]
		/// when a save is given.
		/// </summary>
		public List<TextEntryRecord> SelectFilteredItemsFromStart( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Tests from index 1 with HasChapterPart07.
	/// </summary>
	public List<TextEntryRecord> SelectTaggedItems( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Tests from index 0 with HasChapterPart07, the same steps as SelectAllItemsByValue.
	/// </summary>
	public List<TextEntryRecord> SelectAllTaggedItems( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads from index 0 with ReadEntry21.
	/// </summary>
	public void LoadAllItemsBatch( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry21( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Reads from index 1 with ReadEntry17.
	/// </summary>
	public void LoadItemsSkipFirstBatch( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry17( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
		/// <summary>
		/// Tests from index 1 with HasChapterPart07.
		/// </summary>
		public List<TextEntryRecord> SelectItemsByRange( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads from index 0 with ReadEntry44.
	/// </summary>
	public void LoadAllItemsPlain( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry44( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Reads from index 0 with ReadEntry26; LoadAllItemsWrapped runs the same steps, so either
	/// appends the same records.
	/// </summary>
	public void LoadAllItemsNested( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry26( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
		/// <summary>
		/// Same steps as SelectFilteredItemsByCode.
		/// </summary>
		public List<TextEntryRecord> SelectItemsByCode( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Tests from index 1 with HasChapterPart07.
	/// </summary>
	public List<TextEntryRecord> SelectItemsFromStart( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	1; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads from index 1 with ReadEntry34; LoadAllItemsPlainBatch uses the same reader from index
	/// 0, so for the same array it appends one more record, taken from element 0.
	/// </summary>
	public void LoadItemsSkipFirstPlain( JSONArray array )
	{
		for( int i = 1; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry34( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Same steps as LoadAllItemsNested.
	/// </summary>
	public void LoadAllItemsWrapped( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry26( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Tests HasChapterPart07 from index 0, so it can include Items[0], which FilterItems and
	/// SelectFilteredItems skip.
	/// </summary>
	public List<TextEntryRecord> SelectAllItemsByKey( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Same test and start as SelectAllTaggedItems.
	/// </summary>
	public List<TextEntryRecord> SelectAllItemsByValue( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads from index 0 with ReadEntry36.
	/// </summary>
	public void LoadAllItemsBatched( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry36( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Reads from index 0 with ReadEntry08.
	/// </summary>
	public void LoadAllItemsDetailed( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry08( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
	
	/// <summary>
	/// Tests from index 0 with HasChapterPart07.
	/// </summary>
	public List<TextEntryRecord> SelectAllItemsByName( AnthologySave2 save	=	null )
	{
		if( save	== null )
		{
			return Items;
		}
		
		List<TextEntryRecord> result	=	new List<TextEntryRecord>();
		
		for( int i	=	0; i < Items.Count; i++ )
		{
			if( save.HasChapterPart07( Items[i].SecondValue ) )
			{
				result.Add( Items[i] );
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reads from index 0 with ReadEntry34.
	/// </summary>
	public void LoadAllItemsPlainBatch( JSONArray array )
	{
		for( int i = 0; i < array.Count; i++ )
		{
    		TextEntryRecord entry	=	new TextEntryRecord();
    		
    		entry.ReadEntry34( array[i].AsObject );
    		
    		LastValue = entry.FirstValue;
    		
    		Items.Add( entry );
    	}
	}
}
