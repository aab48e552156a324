/*
 * Fills a text record from one encoded entry. ApplyBracketRecord decodes the entry, splits it on
 * '$' into slots and copies those slots into public fields by fixed position. FieldCount decides
 * how many trailing slots are read, so shorter records leave the later fields at their defaults.
 * Placeholder text is then cleared, and any failure is logged and reported as false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextRecord
{
	public string Header = "";

	public string Title = "";

	public string Subtitle = "";

	public int SectionCount;

	public List<string> Tags = new List<string>();

	public List<string> Items = new List<string>();

	public string Category = "";

	public int RecordVersion;

	public string Detail = "";

	public int FieldCount;

	public string Label = "";

	public int BaseIndex;

	public string Body = "";

	public string Source = "";

	public ScreenSide HorizontalAlign = ScreenSide.center;

	public ScreenSide VerticalAlign = ScreenSide.center;

	public string Note = "";

	public VerticalPosition HorizontalMode = VerticalPosition.center;

	public VerticalPosition VerticalMode = VerticalPosition.center;

	public string Summary = "";

	public IncrementSettings Placement;

	/// <summary>
	/// Set before parsing, so it keeps the last input even when parsing fails.
	/// </summary>
	private string rawRecord = "";

	public bool ApplyBracketRecord(string encodedRecord)
	{
		try
		{
			rawRecord = encodedRecord;
			// Slots 4, 7 and 9 are never read. A record needs at least slots 0 to 11, or indexing
			// throws and the method returns false.
			List<string> list = GameUtils.SplitLinesTrimmed(GameUtils.DecodeBase64Text(encodedRecord), '$');
			Header = list[0];
			Title = list[1];
			Tags = GameUtils.SplitLinesTrimmed(list[2], ',');
			// Only a leading placeholder is dropped, so a list like "a,x" keeps its "x".
			if (Tags.Count > 0 && (Tags[0].Equals("x") || Tags[0].Equals("null")))
			{
				Tags.RemoveAt(0);
			}
			Category = list[3];
			Detail = list[5];
			Label = list[6];
			Body = list[8];
			RecordVersion = int.Parse(list[10]);
			FieldCount = int.Parse(list[11]);
			// For example, FieldCount 3 reads slots 12 to 15 and leaves Summary and the later
			// fields unchanged.
			if (FieldCount >= 2)
			{
				Items = GameUtils.SplitLinesTrimmed(list[12], ',');
				if (Items.Count > 0 && (Items[0].Equals("x") || Items[0].Equals("null")))
				{
					Items.RemoveAt(0);
				}
				SectionCount = int.Parse(list[13]);
			}
			if (FieldCount >= 3)
			{
				// The integer is cast with no range check.
				HorizontalAlign = (ScreenSide)int.Parse(list[14]);
				VerticalAlign = (ScreenSide)int.Parse(list[15]);
			}
			if (FieldCount >= 4)
			{
				Summary = list[16];
			}
			if (FieldCount >= 5)
			{
				HorizontalMode = (VerticalPosition)int.Parse(list[17]);
				VerticalMode = (VerticalPosition)int.Parse(list[18]);
			}
			if (FieldCount >= 6)
			{
				Source = list[19];
				Note = list[20];
			}
			if (FieldCount >= 7)
			{
				Subtitle = list[21];
			}
			// For example, RecordVersion 3 gives BaseIndex 2.
			BaseIndex = RecordVersion - 1;
			if (Title == null || Title.Length == 0 || Title.Equals("x") || Title.Equals("null"))
			{
				Title = "";
			}
			// This runs after Title is cleared, so a missing Subtitle copies the cleaned Title.
			if (Subtitle == null || Subtitle.Length == 0 || Subtitle.Equals("x") || Subtitle.Equals("null"))
			{
				Subtitle = Title;
			}
			if (Category == null || Category.Length == 0 || Category.Equals("x") || Category.Equals("null"))
			{
				Category = "";
			}
			if (Detail == null || Detail.Length == 0 || Detail.Equals("x") || Detail.Equals("null"))
			{
				Detail = "";
			}
			if (Label == null || Label.Length == 0 || Label.Equals("x") || Label.Equals("null"))
			{
				Label = "";
			}
			if (Source == null || Source.Length == 0 || Source.Equals("x") || Source.Equals("null"))
			{
				Source = "";
			}
			if (Body == null || Body.Length == 0 || Body.Equals("x") || Body.Equals("null"))
			{
				Body = "";
			}
			if (Summary == null || Summary.Length == 0 || Summary.Equals("x") || Summary.Equals("null"))
			{
				Summary = "";
			}
			if (Note == null || Note.Length == 0 || Note.Equals("x") || Note.Equals("null"))
			{
				Note = "";
			}
			return true;
		}
		catch (Exception ex)
		{
			// Fields assigned before the exception keep their new values.
			GameUtils.LogException3(ex);
			return false;
		}
	}
}
