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
		if (!string.IsNullOrEmpty(text)) {
			TagList = GameUtils.SplitLinesTrimmed(text, '\n');
		}

		string text2 = json["hide"];
		if (!string.IsNullOrEmpty(text2)) {
			OptionList = GameUtils.SplitLinesTrimmed(text2, '\n');
		}

		FlagValue = json["def"].AsInt == 1;
	}

	// The step lists call the same fill under these names.
	public void PopulateFromJsonVariant01(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant02(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant04(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant07(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant08(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant11(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant14(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant15(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant16(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant17(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant18(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant20(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant21(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant22(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant23(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant24(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant32(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant33(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant36(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant40(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant41(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant45(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant46(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant50(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant51(JSONObject json) { PopulateFromJsonVariant38(json); }
	public void PopulateFromJsonVariant53(JSONObject json) { PopulateFromJsonVariant38(json); }
}
