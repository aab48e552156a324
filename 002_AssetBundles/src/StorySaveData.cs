/*
 * Holds one story save, made of a chapter index, a header, a body, persistent lists and two
 * parallel lists pairing chapter numbers with snapshot date codes, and converts it to and from
 * JSON. Chapter snapshots are written to and read from "Snapshots/" files named
 * X{header}Y{chapter}Z{chapterIndex}W{code}.json, and the static parsers pull each number back out
 * of such a name. Snap-undo runs in order: PrepareSnapUndo, then CommitSnapUndo, then
 * ApplySnapUndo. Extra data and the pack are in-memory JSON copies that are restored later. Every
 * restore path keeps the current ChapterIndex and then calls ResetStoryProgress.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
public partial class StorySaveData {
	public int ChapterIndex;
	/// <summary>
	/// Reads the digits before the first "Y", so "X3Y5Z2W..." gives 3. Any failure, such as a name
	/// with no "Y", is logged and returns -1.
	/// </summary>
	public static int ParseHeaderIndex(string fileName) {
		try {
			return Int32.Parse(GameUtils.KeepDigitChars(fileName.Substring(0, fileName.IndexOf("Y"))));
		} catch (Exception b) {
			GameUtils.LogException3(b);
			return -1;
		}
	}
	/// <summary>
	/// Stores the current state, without the persistent lists, in SecondaryJson and stores the
	/// names in SnapUndoList. Nothing takes effect until CommitSnapUndo runs.
	/// </summary>
	public void PrepareSnapUndo(List<string> names) {
		try {
			ClearSnapUndo();
			Body.SecondaryJson = ToJsonObject(true);
			Header.SnapUndoList = GameUtils.ListStringsToJson(names, 32);
		} catch (Exception a) {
			ClearSnapUndo();
			GameUtils.LogException3(a);
		}
	}
	/// <summary>
	/// PackJson and SnapCount are set even if the write fails, so HasPack becomes true either way.
	/// Returns the file name on success and "" on failure.
	/// </summary>
	public string SaveChapterSnapshot(int chapter) {
		Body.PackJson = new JSONObject();
		Body.PackJson = ToJsonObjectMarked(true);
		Header.SnapCount = 1;
		string a = GameUtils.UtcNowDateCode();

		var key = Body.PackJson.ToString();
		var value = "Snapshots/" + GetSnapshotFileName(Header.Index, chapter, ChapterIndex, a);
		
		if (PersistentFileHelper.PublishTextToPersistent(key, value))
		{
			// The chapter is added only once, so each chapter keeps a single index in both
			// parallel lists.
			if (!ChapterSnapshots.Contains(chapter)) {
				ChapterSnapshots.Add(chapter);
			}
			UpdateChapterSnapshotGuid(chapter, a);
			return GetSnapshotFileName(Header.Index, chapter, ChapterIndex, a);
		}
			
		return "";
	}
	public void ClearExtraDataAndMark() {
		ClearExtraData();
		Body.Generation = 1;
	}
	/// <summary>
	/// An empty first acquired item (see AddAcquiredItem) means a one-time restore that discards
	/// the captured data. Otherwise the captured JSON is put back after the load so it can be
	/// restored again.
	/// </summary>
	public void RestoreExtraData() {
		if (null != Body.ExtraData) {
			int a = ChapterIndex;
			if (Body.AcquiredItems.Count > 0 && Body.AcquiredItems[0].Length == 0) {
				LoadFromJson(Body.ExtraData, true);
				ClearExtraData();
			} else {
				JSONObject b = Body.ExtraData;
				LoadFromJson(Body.ExtraData, true);
				Body.Generation = 0;
				Body.ExtraData = b;
			}
			ChapterIndex = a;
			Account.Instance2.ResetStoryProgress(this);
			Header.IncrementValue = -1;
		}
	}
	/// <summary>
	/// True only if the chapter is listed, its date code is not empty and the file exists.
	/// </summary>
	public bool HasChapterSnapshot(int chapter) {
		if (ChapterSnapshots.Contains(chapter)) {
			string a = GetChapterSnapshotGuid(chapter);
			var b = "Snapshots/" + GetSnapshotFileName(Header.Index, chapter, ChapterIndex, a);
			return (a.Length > 0 && PersistentFileHelper.PersistentFileExists(b));
		}
		return false;
	}
	public string GetChapterSnapshotGuid(int chapter) {
		if (!ChapterSnapshots.Contains(chapter)) {
			GameUtils.LogDebugIfOn("StorySave.GetChapterSnapshotGuid(): false == chapterSnapshots.Contains(_chapterIndex)");
			return "";
		}
		// ChapterSnapshots and ChapterSnapshotGuids are matched by index. If the code list is too
		// short, "" is returned.
		int a = ChapterSnapshots.IndexOf(chapter);
		if (a >= 0 && a < ChapterSnapshotGuids.Count) {
			return ChapterSnapshotGuids[a];
		}
		GameUtils.LogDebugIfOn("StorySave.GetChapterSnapshotGuid(), chapterSnapshots/chapterSnapshotsGuids length unsync");
		return "";
	}
	public ListsJsonCodec Persistent = new ListsJsonCodec();
	public SnapshotState Header = new SnapshotState();
	public StorySaveBody Body = new StorySaveBody();
	public List<int> ChapterSnapshots = new List<int>();
	public List<string> ChapterSnapshotGuids = new List<string>();
	public StorySaveData(int chapterIndex) {
		ChapterIndex = chapterIndex;
	}
	public bool HasSnapUndo() {
		return Header.SnapUndoEntries.Count > 0;
	}
	public void Reset() {
		Header.ResetStateA();
		Body.Reset();
	}
	/// <summary>
	/// Returns false for a missing snapshot, an empty file, JSON that is not an object, or any
	/// exception. CachedChoice and ChapterIndex survive the load, and the finally block restores
	/// ChapterIndex even if LoadFromJson throws.
	/// </summary>
	public bool LoadChapterSnapshot(int chapter) {
		if (HasChapterSnapshot(chapter)) {
			try {
				string a = PersistentFileHelper.ReadPersistentSlashFile("Snapshots/" + GetSnapshotFileName(Header.Index, chapter, ChapterIndex, GetChapterSnapshotGuid(chapter)));
				if (a != null && a.Length > 0) {
					JSONObject b = JSON.Parse(a) as JSONObject;
					if (null != b) {
						int c = Header.CachedChoice;
						int d = ChapterIndex;
						try {
							LoadFromJson(b, true);
						} finally {
							ChapterIndex = d;
						}
						Header.CachedChoice = c;
						Account.Instance2.ResetStoryProgress(this);
						Header.IncrementValue = -1;
						return true;
					}
					return false;
				}
				return false;
			} catch (Exception e) {
				GameUtils.LogException3(e);
				return false;
			}
		} else {
			return false;
		}
	}
	public void CommitSnapUndo(int costHigh, int costLow, string key) {
		try {
			// Acts only after PrepareSnapUndo has filled both fields. Otherwise nothing changes. A
			// null key throws here and the catch block wipes any existing undo.
			if (key.Length > 0 && null != Body.SecondaryJson && Body.SecondaryJson.Count > 0 && null != Header.SnapUndoList && Header.SnapUndoList.Count > 0) {
				Header.SnapUndoCostHigh = costHigh;
				Header.SnapUndoCostLow = costLow;
				JSONObject a = new JSONObject();
				// Moves the prepared state into ColorJson under the key and clears the prepared
				// fields, so the state can be committed only once.
				a.Add(key, Body.SecondaryJson);
				Body.ColorJson = a;
				Header.SnapUndoEntries = Header.SnapUndoList;
				Body.SecondaryJson = null;
				Header.SnapUndoList = null;
			}
		} catch (Exception b) {
			ClearSnapUndo();
			GameUtils.LogException3(b);
		}
	}
	/// <summary>
	/// Reads the digits from "Z" to the next "W", so "X3Y5Z2W..." gives 2.
	/// </summary>
	public static int ParseChapterIndex(string fileName) {
		try {
			fileName = fileName.Substring(fileName.IndexOf("Z"));
			return Int32.Parse(GameUtils.KeepDigitChars(fileName.Substring(0, fileName.IndexOf("W"))));
		} catch (Exception b) {
			GameUtils.LogException3(b);
			return -1;
		}
	}
	/// <summary>
	/// Reads the digits from "Y" to the next "Z", so "X3Y5Z2W..." gives 5.
	/// </summary>
	public static int ParseSnapshotChapter(string fileName) {
		try {
			fileName = fileName.Substring(fileName.IndexOf("Y"));
			return Int32.Parse(GameUtils.KeepDigitChars(fileName.Substring(0, fileName.IndexOf("Z"))));
		} catch (Exception b) {
			GameUtils.LogException3(b);
			return -1;
		}
	}
	public JSONObject ToJsonObject(bool skipPersistent) {
		JSONObject a = new JSONObject();
		a.Add("sslind", ChapterIndex);
		// The snapshot lists are written only when they are not empty. When they are absent,
		// LoadFromJson keeps the lists it already has.
		if (ChapterSnapshots.Count > 0) {
			a.Add("chsnap2", GameUtils.TakeIntsToJson(ChapterSnapshots, 50));
		}
		if (ChapterSnapshotGuids.Count > 0) {
			a.Add("chsnapguid2", GameUtils.ListStringsToJson(ChapterSnapshotGuids, 50));
		}
		a.Add("hdr", Header.SerializeWithSnapshot(skipPersistent));
		a.Add("body", Body.ToJsonObject(skipPersistent));
		if (!skipPersistent) {
			a.Add("pers", Persistent.SerializeListsVariant12());
		}
		return a;
	}
	public static string GetSnapshotFileName(int headerIndex, int chapter, int chapterIndex, string guid) {
		// Example: headerIndex 3, chapter 5, chapterIndex 2 and code c give "X3Y5Z2Wc.json".
		return "X" + headerIndex.ToString() + "Y" + chapter.ToString() + "Z" + chapterIndex.ToString() + "W" + guid + ".json";
	}
	public void ResetState(bool full) {
		Header.ResetStateD(full);
		Body.LoadFrom(Header, full);
		if (full) {
			Account.Instance2.FilterExcludedKeys(this);
			Account.Instance2.RemoveUnmatchedNames(this);
			ChapterSnapshots.Clear();
			ChapterSnapshotGuids.Clear();
		}
	}
	/// <summary>
	/// Rebuilds the code list to follow ChapterSnapshots and puts the new code at the chapter's
	/// position. For snapshots [1,4], codes ["a"] and chapter 4, the result is ["a", code].
	/// </summary>
	private void UpdateChapterSnapshotGuid(int chapter, string guid) {
		List<string> a = new List<string>();
		for (int b = 0; b < ChapterSnapshots.Count; b++) {
			if (ChapterSnapshots[b] == chapter) {
				a.Add(guid);
			} else if (b < ChapterSnapshotGuids.Count) {
				a.Add(ChapterSnapshotGuids[b]);
			} else {
				GameUtils.LogDebugIfOn("StorySave.UpdateChapterSnapshotGuid(), chapterSnapshots/chapterSnapshotsGuids length unsync");
			}
		}
		ChapterSnapshotGuids = a;
	}
	public void ClearExtraData() {
		Body.ExtraData = null;
		Body.AcquiredItems = new List<string>();
		Body.Generation = 0;
	}
	public void ApplySnapUndo(string key) {
		try {
			// Loads the committed state under the key and then clears the undo, so each undo can
			// be applied once. A missing key throws and the catch block also clears the undo.
			if (key.Length > 0 && Header.SnapUndoEntries.Count > 0) {
				int a = ChapterIndex;
				try {
					LoadFromJson(Body.ColorJson[key].AsObject, true);
				} finally {
					ChapterIndex = a;
				}
				Account.Instance2.ResetStoryProgress(this);
				ClearSnapUndo();
			}
		} catch (Exception b) {
			ClearSnapUndo();
			GameUtils.LogException3(b);
		}
	}
	public void CaptureExtraData(string item) {
		try {
			// The item is added before serializing, so the captured JSON includes the new item
			// list.
			ClearExtraData();
			AddAcquiredItem(item);
			Body.ExtraData = ToJsonObjectMarked(true);
		} catch (Exception a) {
			ClearExtraData();
			GameUtils.LogException3(a);
		}
	}
	public void LoadFromJson(JSONObject json, bool skipPersistent) {
		// Optional keys that are absent leave the matching fields unchanged. Persistent lists load
		// only when skipPersistent is false.
		if (json["sslind"] != null) {
			ChapterIndex = json["sslind"].AsInt;
		}
		if (json["chsnap2"] != null) {
			ChapterSnapshots = GameUtils.JsonToIntList(json["chsnap2"].AsArray);
		}
		if (json["chsnapguid2"] != null) {
			ChapterSnapshotGuids = GameUtils.JsonToStringList(json["chsnapguid2"].AsArray);
		}
		Header.LoadFromJson(json["hdr"].AsObject);
		Body.LoadFromJson(json["body"].AsObject, skipPersistent);
		if (!skipPersistent && json["pers"] != null) {
			Persistent.ParseListsVariant13(json["pers"].AsObject);
		}
	}
	public void RestorePack() {
		if (Header.SnapCount == 1
		) {
			int a = ChapterIndex;
			LoadFromJson(Body.PackJson, true);
			ChapterIndex = a;
			Account.Instance2.ResetStoryProgress(this);
		}
		// Set even when no pack exists.
		Header.IncrementValue = -1;
	}
	public StorySaveData(JSONObject json, bool skipPersistent) {
		LoadFromJson(json, skipPersistent);
	}
	public JSONObject ToJsonObjectMarked(bool skipPersistent) {
		// The finally block resets IsDirty even if serialization throws, so the flag stays true
		// only during this call.
		Body.IsDirty = true;
		try {
			return ToJsonObject(skipPersistent);
		} finally {
			Body.IsDirty = false;
		}
	}
	public static string GetSnapshotFilePrefix(int headerIndex, int chapter, int chapterIndex) {
		// Same as the file name without the code and ".json", for example "X3Y5Z2W".
		return "X" + headerIndex.ToString() + "Y" + chapter.ToString() + "Z" + chapterIndex.ToString() + "W";
	}
	public void ClearSnapUndo() {
		Header.SnapUndoCostHigh = 0;
		Header.SnapUndoCostLow = 0;
		Header.PrimaryCountdown = 0;
		Header.SecondaryCountdown = 0;
		Header.SnapUndoEntries = new JSONArray();
		Body.ColorJson = new JSONObject();
		Body.SecondaryJson = null;
		Header.SnapUndoList = null;
	}
	/// <summary>
	/// Reads the digits from "W" to the next ".". A code with no digits makes Parse throw, and the
	/// method then returns -1.
	/// </summary>
	public static int ParseSnapshotGuid(string fileName) {
		try {
			fileName = fileName.Substring(fileName.IndexOf("W"));
			return Int32.Parse(GameUtils.KeepDigitChars(fileName.Substring(0, fileName.IndexOf("."))));
		} catch (Exception b) {
			GameUtils.LogException3(b);
			return -1;
		}
	}
	public void AddAcquiredItem(string item) {
		try {
			if (item == null) {
				return;
			}
			// Once the list has entries, items shorter than 3 characters are ignored. An empty
			// string can therefore only become the first entry.
			if (item.Length < 3 && Body.AcquiredItems.Count > 0) {
				return;
			}
			if (item.Length == 0) {
				if (!Body.AcquiredItems.Contains(item)) {
					Body.AcquiredItems.Add(item);
				}
			} else {
				// With more than 5 entries, index 1 is removed so index 0 stays. This happens even
				// when the new item is a duplicate, so 6 entries drop to 5.
				if (Body.AcquiredItems.Count > 5) {
					Body.AcquiredItems.RemoveAt(1);
				}
				if (!Body.AcquiredItems.Contains(GameUtils.EncodeBase64Utf8(item))) {
					Body.AcquiredItems.Add(GameUtils.EncodeBase64Utf8(item));
				}
			}
		} catch (Exception a) {
			GameUtils.LogException3(a);
		}
	}
	public bool HasPack() {
		return Header.SnapCount == 1;
	}
}
