/*
 * Holds one display entry and fills it from a JSON object through ReadEntry26, which overwrites
 * the two numbers, two labels and scale, and keeps each field's default whenever its optional key
 * or text is missing.
 */
using System;

public class TextEntryRecord {
    public int FirstValue;
    public int SecondValue;

    public void ReadEntry26(SimpleJSON.JSONObject json) {
        FirstValue = json["sid"].AsInt;
        SecondValue = json["fid"].AsInt;
        FirstLabel = json["env"];
        SecondLabel = json["mus"];
        String segmentsText = json["str"];
        // An empty or missing "str" leaves Segments as it was (empty by default). Otherwise the text
        // is split on newlines into trimmed lines.
        if (!String.IsNullOrEmpty(segmentsText)) { Segments = GameUtils.SplitLinesTrimmed(segmentsText, '\n'); }
        Scale = json["time"].AsFloat;
        // Each index changes only when its key reads non-null; otherwise it keeps -1.
        if (json["envsind"] != null) { FirstIndex = json["envsind"].AsInt; }
        if (json["envpind"] != null) { SecondIndex = json["envpind"].AsInt; }
        if (json["mussind"] != null) { ThirdIndex = json["mussind"].AsInt; }
        if (json["muspind"] != null) { FourthIndex = json["muspind"].AsInt; }
    }

    public String FirstLabel = ""; 
    public String SecondLabel = ""; 
    public System.Collections.Generic.List<String> Segments = new System.Collections.Generic.List<String>();
    public float Scale = 1f; 
    /// <summary>
    /// -1 marks an index that was never given.
    /// </summary>
    public int FirstIndex = -1;
    public int SecondIndex = -1;
    public int ThirdIndex = -1;
    public int FourthIndex = -1;

    /// <summary>
    /// ReadEntry26 never sets these fields or the alignments below, so they keep these defaults.
    /// </summary>
    public String Tag = ""; 
    public int Rank = -1;
    public int Level = -1;
    public int Slot = -1;
    public int Variant = -1;
    
    public ScreenSide PrimaryHorizontalAlignment = ScreenSide.center;
    public ScreenSide SecondaryHorizontalAlignment = ScreenSide.center;
    public VerticalPosition PrimaryVerticalAlignment = VerticalPosition.center;
    public VerticalPosition SecondaryVerticalAlignment = VerticalPosition.center;

    // The entry lists call the same read under these names.
    public void ReadEntry06(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry08(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry13(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry15(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry16(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry17(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry19(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry21(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry24(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry28(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry34(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry36(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry43(SimpleJSON.JSONObject json) { ReadEntry26(json); }
    public void ReadEntry44(SimpleJSON.JSONObject json) { ReadEntry26(json); }
}
