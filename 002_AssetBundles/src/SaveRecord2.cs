/*
 * Round-trips an index and its labels through a JSON object under the fid and fstr keys.
 */
using System.Collections.Generic;
using SimpleJSON;

public class SaveRecord2
{
	public int Index;

	public List<string> Labels = new List<string>();

	public void ReadJsonFields(JSONObject GECIALCMOHE)
	{
		Index = GECIALCMOHE["fid"].AsInt;
		if (GECIALCMOHE["fstr"] != null)
		{
			Labels = GameUtils.JsonToStringList(GECIALCMOHE["fstr"].AsArray);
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
