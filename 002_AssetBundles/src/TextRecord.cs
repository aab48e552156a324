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

	public bool ApplyAlternateRecord(string encodedRecord)
	{
		return ApplyBracketRecord(encodedRecord);
	}

	/// <summary>
	/// The last parsed entry, encoded again with its header slot (0) set to the new name.
	/// </summary>
	public string InsertTokenAfterDollar(string header)
	{
		return ReplaceSlot(0, header);
	}

	/// <summary>
	/// The last parsed entry, encoded again with its category slot (3) set to the new value.
	/// </summary>
	public string InsertTokenIntoAnthologiesTitle(string category)
	{
		return ReplaceSlot(3, category);
	}

	private string ReplaceSlot(int slot, string value)
	{
		string[] slots = GameUtils.DecodeBase64Text(rawRecord).Split('$');
		slots[slot] = value;
		return GameUtils.EncodeBase64Utf8(string.Join("$", slots));
	}

	/// <summary>
	/// The folder of the record's bundles (RecordVersion).
	/// </summary>
	public int MyThemeId
	{
		get { return RecordVersion; }
	}

	// The story asset packs a record names: the main pack in Detail, two extra packs in Label and
	// Source, the required pack in Summary. Each is a bundle name such as
	// assetbundlestory12assetpack3 (or its short form abs12asp3): the story index stands before
	// "asp", the pack index after it; -1 when the name holds none.
	public string extraPackItems
	{
		get { return Label; }
	}

	public string extraPackItems2
	{
		get { return Source; }
	}

	public int ParseMglBeforeAsp() { return ParsePackIndex(Detail, true); }
	public int ParseMglAfterAsp() { return ParsePackIndex(Detail, false); }
	public int GetAnthologyIndex() { return ParsePackIndex(Detail, true); }
	public int GetPackIndex() { return ParsePackIndex(Detail, false); }
	public int ParseGfkBeforeAsp() { return ParsePackIndex(Label, true); }
	public int ParseGfkAfterAsp() { return ParsePackIndex(Label, false); }
	public int GetExtraAnthologyIndex() { return ParsePackIndex(Label, true); }
	public int GetExtraPackIndex() { return ParsePackIndex(Label, false); }
	public int ParseJplkBeforeAsp() { return ParsePackIndex(Source, true); }
	public int ParseJplkAfterAsp() { return ParsePackIndex(Source, false); }
	public int GetExtraAnthologyIndex2() { return ParsePackIndex(Source, true); }
	public int GetExtraPackIndex2() { return ParsePackIndex(Source, false); }
	public int ParseOcnmBeforeAsp() { return ParsePackIndex(Summary, true); }
	public int ParseOcnmAfterAsp() { return ParsePackIndex(Summary, false); }
	public int GetRequiredAnthologyIndex() { return ParsePackIndex(Summary, true); }
	public int GetRequiredPackIndex() { return ParsePackIndex(Summary, false); }

	private static int ParsePackIndex(string bundleName, bool beforeAsp)
	{
		if (bundleName == null || bundleName.Length == 0)
		{
			return -1;
		}
		string name = TextFormatter.ShortenAssetBundleName(bundleName);
		int marker = name.IndexOf("asp");
		if (marker < 0)
		{
			return -1;
		}
		int start = marker;
		int end = marker;
		if (beforeAsp)
		{
			while (start > 0 && char.IsDigit(name[start - 1]))
			{
				start--;
			}
		}
		else
		{
			start = marker + 3;
			end = start;
			while (end < name.Length && char.IsDigit(name[end]))
			{
				end++;
			}
		}
		if (end <= start)
		{
			return -1;
		}
		return int.Parse(name.Substring(start, end - start));
	}
}
