/*
 * Round-trips an index and its labels through a JSON object under the fid and fstr keys.
 */
using System.Collections.Generic;
using SimpleJSON;

public class SaveRecord2
{
	public int Index;

	public List<string> Labels = new List<string>();

	public void ReadJsonFields(JSONObject json)
	{
		Index = json["fid"].AsInt;
		if (json["fstr"] != null)
		{
			Labels = GameUtils.JsonToStringList(json["fstr"].AsArray);
		}
	}

	public JSONObject ToJsonFid()
	{
		JSONObject jSONObject = new JSONObject();
		jSONObject.Add("fid", Index);
		// An empty list writes no fstr, so reading that JSON back leaves Labels unchanged.
		if (Labels.Count > 0)
		{
			jSONObject.Add("fstr", GameUtils.ListStringsToJson(Labels, 128));
		}
		return jSONObject;
	}
}
