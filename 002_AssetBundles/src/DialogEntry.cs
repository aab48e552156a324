/*
 * One avatar loadout as a story save keeps it: the six asset ids in Lines (body, hair, clothes,
 * face, trinket and overlay at indices 0 to 5), a copy of them in OptionalLines while the wardrobe
 * screen edits the loadout, the avatar extension tags, an optional avatar name in Title, and the
 * ids the save lists look the loadout up by. It writes itself to a JSON object and reads back
 * what it wrote.
 */
using System.Collections.Generic;
using SimpleJSON;

public class DialogEntry
{
	public int PrimaryId = -1;
	public int SecondaryId = -1;
	public string Title = "";
	public string[] Lines = new string[6] { "", "", "", "", "", "" };
	public string[] OptionalLines = null;
	public List<string> Tags = new List<string>();

	/// <summary>
	/// True when no slot holds an asset id.
	/// </summary>
	public bool IsEmpty()
	{
		for (int i = 0; i < Lines.Length; i++)
		{
			if (Lines[i] != null && Lines[i].Length > 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes every value of source into this entry; lists and arrays are copied, never shared.
	/// </summary>
	public void CopyAllOther(DialogEntry source)
	{
		PrimaryId = source.PrimaryId;
		SecondaryId = source.SecondaryId;
		Title = source.Title;
		Lines = (string[])source.Lines.Clone();
		OptionalLines = source.OptionalLines == null ? null : (string[])source.OptionalLines.Clone();
		Tags = new List<string>(source.Tags);
	}

	public JSONObject ToJsonObject()
	{
		JSONObject json = new JSONObject();
		json["id"] = PrimaryId;
		json["id2"] = SecondaryId;
		json["title"] = Title;
		JSONArray lines = new JSONArray();
		for (int i = 0; i < Lines.Length; i++)
		{
			lines.Add(Lines[i]);
		}
		json["lines"] = lines;
		JSONArray tags = new JSONArray();
		for (int i = 0; i < Tags.Count; i++)
		{
			tags.Add(Tags[i]);
		}
		json["tags"] = tags;
		return json;
	}

	/// <summary>
	/// Reads an object written by ToJsonObject; a missing value keeps its default.
	/// </summary>
	public void LoadFromJsonSixteenth(JSONObject json)
	{
		if (json["id"] != null)
		{
			PrimaryId = json["id"].AsInt;
		}
		if (json["id2"] != null)
		{
			SecondaryId = json["id2"].AsInt;
		}
		if (json["title"] != null)
		{
			Title = json["title"].Value;
		}
		if (json["lines"] != null)
		{
			JSONArray lines = json["lines"].AsArray;
			for (int i = 0; i < lines.Count && i < Lines.Length; i++)
			{
				Lines[i] = lines[i].Value;
			}
		}
		Tags = new List<string>();
		if (json["tags"] != null)
		{
			JSONArray tags = json["tags"].AsArray;
			for (int i = 0; i < tags.Count; i++)
			{
				Tags.Add(tags[i].Value);
			}
		}
	}
}
