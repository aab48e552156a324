/// <summary>
/// Maps trimmed ids to integers read from the "assetStoryNpcOffsets" array of a JSON text asset,
/// loaded once on the first TryGetEntry1 call; SetSourceAsset1 only matters before that call, else
/// the lobby data asset supplies the JSON.
/// </summary>
public class JsonIntLookup {

	private bool isPopulated;

	private System.Collections.Generic.Dictionary<string, int> entries = new System.Collections.Generic.Dictionary<string, int>();

	private UnityEngine.TextAsset sourceAsset;

	public bool TryGetEntry1(string key, out int value) {
		value = 0;
		if (!isPopulated) {
			PopulateNpcOffsets();
		}

		if (key == null) {
			return false;
		}

		return entries.TryGetValue(key, out value);
	}

	public void SetSourceAsset1(UnityEngine.TextAsset asset) {
		// Only the first non-null asset is kept; later calls change nothing.
		if (null == sourceAsset) {
			sourceAsset = asset;
		}
	}

	private void PopulateNpcOffsets() {
		// Set before loading, so a missing asset or a parse error leaves the table empty for good,
		// with no retry.
		isPopulated = true;
		entries.Clear();
		try {
			UnityEngine.TextAsset textAsset = sourceAsset;
			if (null == textAsset && null != AssetsManager.Instance3 && null != AssetsManager.Instance3.lobbyDataAsset) {
				textAsset = AssetsManager.Instance3.lobbyDataAsset.assetStoryNpcOffsets;
			}

			if (null == textAsset) {
				return;
			}

			SimpleJSON.JSONArray rows = SimpleJSON.JSONNode.Parse(textAsset.text)["assetStoryNpcOffsets"].AsArray;
			for (int index = 0; index < rows.Count; index++) {
				SimpleJSON.JSONObject row = rows[index].AsObject;

				string key = row["id"];
				// Rows with a blank id or a non-integer value are skipped; a repeated id keeps the
				// last row's value.
				if (null != key && 0 != key.Trim().Length) {
					string rawValue = row["dialogOffsetYPlayerSideSeparate"];
					int value;
					if (null != rawValue && int.TryParse(rawValue.Trim(), out value)) {
						entries[key.Trim()] = value;
					}
				}
			}

			GameUtils.LogInfo2("AssetStoryNpcOffsetsHub.Populate() - " + entries.Count.ToString() + " npc(s) with a player-side dialog offset");
		} catch (System.Exception ex) {
			GameUtils.LogException2(ex);
		}
	}
}
