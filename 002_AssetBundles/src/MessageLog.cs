/*
 * Keeps a labelled, bounded history of text lines. Text goes into a single pending slot through
 * any of the Set* methods and is appended by CommitPending or PushLine. The many Get* methods all
 * return the same live list. The *From, Mimic, Adopt and Clone methods append another log's lines,
 * LoadOptions replaces the state from a JSON object, and BuildArchive writes the label and the
 * newest lines back to JSON.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class MessageLog
{
	public string Label;
	/// <summary>
	/// Holds one line until it is committed. It is reset to "" by the constructor and after every
	/// commit, so it is never null unless a setter is passed null.
	/// </summary>
	private string pendingLine;
	private List<string> lines;
	/// <summary>
	/// This is static, so changing it changes the cap for every instance at once.
	/// </summary>
	public static int MaxLines = 16;
	/// <summary>
	/// This returns the list itself rather than a copy, so a caller's changes alter the history
	/// directly; every Get* method behaves the same way.
	/// </summary>
	public List<string> GetLines()
	{
		return lines;
	}
	/// <summary>
	/// Appends the other log's lines after the existing ones without clearing first and without
	/// applying MaxLines. For example, 10 existing lines plus 10 copied give 20 lines. The other
	/// copy methods have identical bodies.
	/// </summary>
	public void CopyFrom(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	/// <summary>
	/// Overwrites any uncommitted text; only the last value set before a commit is kept, and every
	/// Set* method writes this same field.
	/// </summary>
	public void SetPending(string line)
	{
		pendingLine = line;
	}
	public List<string> GetRecentLines()
	{
		return lines;
	}
	public void SetPendingText(string line)
	{
		pendingLine = line;
	}
	public List<string> GetHistory()
	{
		return lines;
	}
	public MessageLog()
	{
		Label = "";
		lines = new List<string>();
		pendingLine = "";
	}
	public List<string> GetEntries()
	{
		return lines;
	}
	public List<string> GetItems()
	{
		return lines;
	}
	public void SetInput(string line)
	{
		pendingLine = line;
	}
	public void SetCurrent(string line)
	{
		pendingLine = line;
	}
	public void SetDraft(string line)
	{
		pendingLine = line;
	}
	public void SetCandidate(string line)
	{
		pendingLine = line;
	}
	public List<string> GetLog()
	{
		return lines;
	}
	public void CommitPending()
	{
		// An empty pending line is discarded, so blank entries never enter the history.
		if (pendingLine.Length > 0)
		{
			// At most one entry is removed here. With 16 lines, a commit drops index 0 and then
			// appends, leaving 16. A list already above the cap keeps its size.
			if (lines.Count >= MaxLines)
			{
				lines.RemoveAt(0);
			}
			lines.Add(pendingLine);
		}
		// The slot is cleared even when nothing was added, so a second call does nothing.
		pendingLine = "";
	}
	public List<string> GetSnapshot()
	{
		return lines;
	}
	public List<string> GetBuffer()
	{
		return lines;
	}
	public void SetTemp(string line)
	{
		pendingLine = line;
	}
	public void SetBuffer(string line)
	{
		pendingLine = line;
	}
	/// <summary>
	/// Has the same body as CommitPending.
	/// </summary>
	public void PushLine()
	{
		if (pendingLine.Length > 0)
		{
			if (lines.Count >= MaxLines)
			{
				lines.RemoveAt(0);
			}
			lines.Add(pendingLine);
		}
		pendingLine = "";
	}
	public void DuplicateFrom(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	public void LoadFrom(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	public List<string> GetQueue()
	{
		return lines;
	}
	public void SetMarker(string line)
	{
		pendingLine = line;
	}
	public List<string> GetRecords()
	{
		return lines;
	}
	public void SetNext(string line)
	{
		pendingLine = line;
	}
	public void SetStaged(string line)
	{
		pendingLine = line;
	}
	public List<string> GetTrail()
	{
		return lines;
	}
	public void SetQueued(string line)
	{
		pendingLine = line;
	}
	public List<string> GetSequence()
	{
		return lines;
	}
	public void SnapshotFrom(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	public List<string> GetStack()
	{
		return lines;
	}
	public List<string> GetChain()
	{
		return lines;
	}
	public void SetLatest(string line)
	{
		pendingLine = line;
	}
	public void ReadFrom(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	public List<string> GetTimeline()
	{
		return lines;
	}
	public void SetPreview(string line)
	{
		pendingLine = line;
	}
	public void MergeFrom(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	public void SetTyped(string line)
	{
		pendingLine = line;
	}
	public void SetWord(string line)
	{
		pendingLine = line;
	}
	public void SetToken(string line)
	{
		pendingLine = line;
	}
	public void ExtendFrom(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	/// <summary>
	/// Computes the first index to export. When includeAll is false, ids 210 to 212 keep the last 4
	/// lines and other ids keep the last 8. For example, with 10 lines and id 210, export starts at
	/// 6 and writes 4 lines; with another id it starts at 2 and writes 8.
	/// </summary>
	public JSONObject BuildArchive(int platformId, bool includeAll)
	{
		JSONObject jSONObject = new JSONObject();
		// The "ssid" key is written only for a non-empty label, and LoadOptions then reads a
		// missing key back as "".
		if (Label.Length > 0)
		{
			jSONObject["ssid"] = Label;
		}
		int num = 0;
		try
		{
			if (!includeAll)
			{
				if (platformId == 210 || platformId == 211 || platformId == 212)
				{
					if (lines.Count > 4)
					{
						num = lines.Count - 4;
					}
				}
				else if (lines.Count > 8)
				{
					num = lines.Count - 8;
				}
			}
		}
		catch (Exception ex)
		{
			// Any exception falls back to exporting the full history and passes the exception to
			// GameUtils.LogException3.
			num = 0;
			GameUtils.LogException3(ex);
		}
		if (num < 0)
		{
			num = 0;
		}
		// An empty history writes no "hist" key at all.
		if (lines.Count > 0)
		{
			JSONArray jSONArray = new JSONArray();
			for (int i = num; i < lines.Count; i++)
			{
				jSONArray.Add(lines[i]);
			}
			jSONObject["hist"] = jSONArray;
		}
		return jSONObject;
	}
	public void SetSegment(string line)
	{
		pendingLine = line;
	}
	public List<string> GetBacklog()
	{
		return lines;
	}
	public void SetChunk(string line)
	{
		pendingLine = line;
	}
	public void SetFragment(string line)
	{
		pendingLine = line;
	}
	public void SetPart(string line)
	{
		pendingLine = line;
	}
	public void SetSnippet(string line)
	{
		pendingLine = line;
	}
	public List<string> GetRing()
	{
		return lines;
	}
	/// <summary>
	/// Replaces the label and the lines completely. Missing keys give an empty label and an empty
	/// history. Every loaded entry is kept without applying MaxLines.
	/// </summary>
	public void LoadOptions(JSONObject json)
	{
		Label = "";
		if (json["ssid"] != null)
		{
			Label = json["ssid"];
		}
		lines.Clear();
		if (json["hist"] != null)
		{
			JSONArray jSONArray = json["hist"].AsArray;
			if (null != jSONArray)
			{
				for (int i = 0; i < jSONArray.Count; i++)
				{
					lines.Add(jSONArray[i]);
				}
			}
		}
	}
	public void SetClip(string line)
	{
		pendingLine = line;
	}
	public List<string> GetCache()
	{
		return lines;
	}
	public void Mimic(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	public void Adopt(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	public List<string> GetStream()
	{
		return lines;
	}
	public void Clone(MessageLog other)
	{
		Label = other.Label;
		for (int i = 0; i < other.lines.Count; i++)
		{
			lines.Add(other.lines[i]);
		}
	}
	public void SetFeed(string line)
	{
		pendingLine = line;
	}
	public void SetTail(string line)
	{
		pendingLine = line;
	}
}
