/*
 * Converts a record to and from one string. The fields are joined with '$' in the order Primary,
 * Secondary, Tertiary, Label, Progress, Stage, Detail, then passed to GameUtils.EncodeBase64Utf8,
 * and Deserialize reverses this. Empty text is written as the token "null".
 */
using System.Collections.Generic;

public partial class SaveRecord {
    public int Progress;
    public bool IsModified;

    public void Deserialize(string data) {
        try {
            // A missing part or an unparsable number throws and is caught below, so fields set
            // before the failure keep their new values and the rest keep their old ones.
            List<string> parts = GameUtils.SplitLinesTrimmed(GameUtils.DecodeBase64Text(data), '$');
            Primary = parts[0];
            if (Primary == null || Primary.Equals("null")) {
                Primary = "";
            }

            Secondary = parts[1];
            if (Secondary == null || Secondary.Equals("null")) {
                Secondary = "";
            }

            Tertiary = parts[2];
            if (Tertiary == null || Tertiary.Equals("null")) {
                Tertiary = "";
            }

            Label = parts[3];
            if (Label == null || Label.Equals("null")) {
                Label = "";
            }

            Progress = int.Parse(parts[4]);
            Stage = int.Parse(parts[5]);
            // Detail is read only when Stage is at least 2; otherwise it keeps whatever value it
            // already had.
            if (Stage >= 2) {
                try {
                    Detail = parts[6];
                    if (Detail == null || Detail.Equals("null")) {
                        Detail = "";
                    }
                } catch (System.Exception inner) {
                    GameUtils.LogException3(inner);
                }
            }
        } catch (System.Exception ex) {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Changes the fields in place: empty text becomes "null" and every '$' is removed, so no text
    /// adds an extra separator. For example, Secondary "a$b" is written as "ab".
    /// </summary>
    public string Serialize() {
        try {
            if (Primary == null || Primary.Length == 0) {
                Primary = "null";
            }

            Primary = Primary.Replace("$", "");
            if (Secondary == null || Secondary.Length == 0) {
                Secondary = "null";
            }

            Secondary = Secondary.Replace("$", "");
            if (Tertiary == null || Tertiary.Length == 0) {
                Tertiary = "null";
            }

            Tertiary = Tertiary.Replace("$", "");
            if (Detail == null || Detail.Length == 0) {
                Detail = "null";
            }

            Detail = Detail.Replace("$", "");
            if (Label == null || Label.Length == 0) {
                Label = "null";
            }

            Label = Label.Replace("$", "");
            return GameUtils.EncodeBase64Utf8(Primary + "$" + Secondary + "$" + Tertiary + "$" + Label + "$" + Progress.ToString() + "$" + Stage.ToString() + "$" + Detail);
        } catch (System.Exception ex) {
            GameUtils.LogException3(ex);
            return "";
        }
    }

    public string Primary = "";
    public string Secondary = "";
    public string Tertiary = "";
    public string Detail = "";
    public string Label = "";
    /// <summary>
    /// Defaults to 1, which Deserialize treats as having no Detail part.
    /// </summary>
    public int Stage = 1;

    public SaveRecord() {
    }
}
