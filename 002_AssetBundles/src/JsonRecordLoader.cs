/*
 * Fills one record from a JSON object: it copies the id and condition, splits the show and hide
 * texts into trimmed line lists, and sets the flag only when def is 1.
 */
using System.Collections.Generic;
using SimpleJSON;

public class JsonRecordLoader {
	public int NumberValue;

	public string TextValue;

	public List<string> TagList = new List<string>();

	public List<string> OptionList = new List<string>();

	public bool FlagValue;

	public void PopulateFromJsonVariant38(JSONObject json) {
		NumberValue = json["sid"];
		TextValue = json["condition"];
		string text = json["show"];
		// Empty text leaves the list as it already was.
		if (text.Length > 0) {
			TagList = GameUtils.SplitLinesTrimmed(text, '\n');
		}

		string text2 = json["hide"];
		if (text2.Length > 0) {
			OptionList = GameUtils.SplitLinesTrimmed(text2, '\n');
		}

		FlagValue = json["def"].AsInt == 1;
	}
}
