/*
 * Parses a server JSON snapshot of a daily reward calendar into a new CalendarSnapshot, publishes
 * it through the static Current field, and counts loads in LoadCount. LoadPrimarySnapshot must run
 * before any instance lookup, because the countdown methods measure elapsed real time from
 * LoadedAtTime, which is stamped during parsing. Reward rows are stored as nested CalendarEntry
 * objects. The row list is always padded to RowCapacity, so lookups see a fixed-size list whose
 * empty cells hold sentinel defaults. Lookups select a field by a small kind code and return a
 * fixed fallback for indexes outside the list.
 */
using System;
using System.Text;
using System.Collections.Generic;
using SimpleJSON;
public class CalendarSnapshot {
    /// <summary>
    /// Replaced as a whole by each LoadPrimarySnapshot call; null until the first load.
    /// </summary>
    public static CalendarSnapshot Current;
    public static int LoadCount = 0;
    public static int ActiveIndex = -1;
    public static List<int> PendingIds = new List<int>();
    public static List<int> PendingSummaries = new List<int>();
    /// <summary>
    /// Upper bound on the rows read from JSON, and also the exact row count after a load, since
    /// short input is padded up to it.
    /// </summary>
    public const int RowCapacity = 7;
    public const int ExtendedRowLimit = 16;
    public const int NoValue = -1;
    public const int KindZero = 0;
    public const int KindOne = 1;
    public const int KindTwo = 2;
    public const int KindFive = 5;
    public const int KindSix = 6;
    public const int BonusKindEleven = 11;
    public const int ChoiceZero = 0;
    public const int ChoiceOne = 1;
    public const int ChoiceTwo = 2;
    public const int ChoiceThree = 3;
    public const int ChoiceNone = -1;
    public const int StateZero = 0;
    public const int StateOne = 1;
    public const int StateTwo = 2;
    public const int StateNone = -1;
    public const int LevelNone = -1;
    public const int LevelOne = 1;
    public int Year = 0;
    public int Month = 0;
    public int Day = 0;
    public int StartYear = 0;
    public int StartMonth = 0;
    public int StartDay = 0;
    /// <summary>
    /// Countdown as sent by the server; it is read together with LoadedAtTime to get the live
    /// remaining time.
    /// </summary>
    public int RemainingSeconds = 0;
    public float LoadedAtTime = 0f;
    public string MessageText = "";
    public string MessageTitle = "";
    public int PagePosition = 0;
    public int GroupSlot = -1;
    public int GroupLevel = 0;
    public int PriceType = -1;
    public int HealthPoints = 0;
    public int DisplayStyle = -1;
    public int ColumnCount = -1;
    public List<int> Quotas = new List<int>();
    /// <summary>
    /// Mapped from the pqc field: 0 becomes 1 and 1 becomes 2; any other value, or no pqc key,
    /// leaves -1.
    /// </summary>
    public int PendingChoiceKind = -1;
    public List<CalendarEntry> Rows = new List<CalendarEntry>();
    public CalendarSnapshot() {
    }
    /// <summary>
    /// Builds the whole snapshot locally and assigns Current only at the end, so Current never
    /// holds a partly filled instance; if parsing throws, the previous snapshot stays.
    /// </summary>
    public static void LoadPrimarySnapshot(JSONNode json) {
        CalendarSnapshot snapshot = new CalendarSnapshot();
        snapshot.Year = json["y"].AsInt;
        snapshot.Month = json["m"].AsInt;
        snapshot.Day = json["d"].AsInt;
        snapshot.StartYear = json["sy"].AsInt;
        snapshot.StartMonth = json["sm"].AsInt;
        snapshot.StartDay = json["sd"].AsInt;
        snapshot.RemainingSeconds = json["nxt"].AsInt;
        // Stamped at parse time so later countdown calls can subtract the real seconds elapsed
        // since nxt was received.
        snapshot.LoadedAtTime = UnityEngine.Time.realtimeSinceStartup;
        // The message title arrives Base64 encoded, while the body is used as sent.
        if (json["msg"] != null) {
            snapshot.MessageText = (string)json["msg"]["s"];
            snapshot.MessageTitle = DecodeBase64Text((string)json["msg"]["t"]);
        }
        snapshot.PagePosition = json["ps"].AsInt;
        snapshot.GroupSlot = json["gps"].AsInt;
        // GroupLevel and PriceType keep their field defaults, 0 and -1, when their keys are
        // absent.
        if (json["gpl"] != null) {
            snapshot.GroupLevel = json["gpl"].AsInt;
        }
        if (json["pt"] != null) {
            snapshot.PriceType = json["pt"].AsInt;
        }
        snapshot.HealthPoints = json["hp"].AsInt;
        snapshot.DisplayStyle = json["ds"].AsInt;
        if (json["q"] != null) {
            snapshot.Quotas = GameUtils.JsonToIntList(json["q"].AsArray);
        }
        snapshot.PendingChoiceKind = -1;
        if (json["pqc"] != null) {
            int pendingChoice = json["pqc"].AsInt;
            // Example: pqc 1 skips the first branch and sets PendingChoiceKind to 2; pqc 3 matches
            // neither branch and keeps -1.
            if (pendingChoice == KindZero) {
                snapshot.PendingChoiceKind = 1;
            } else if (KindOne == pendingChoice) {
                snapshot.PendingChoiceKind = KindTwo;
            }
        }
        snapshot.ColumnCount = json["col"].AsInt;
        if (json["rows"] != null) {
            var rows = json["rows"].AsArray;
            // Reads at most RowCapacity rows; extra rows in a longer array are dropped without
            // notice.
            for (int i = 0; i < rows.Count && i < RowCapacity; i++) {
                var row = rows[i];
                var entry = new CalendarEntry();
                // The three main reward fields are taken only together; if any of the keys is
                // missing, the entry keeps -1, -1 and 0.
                if (row["dn"] != null && row["dr"] != null && row["da"] != null) {
                    entry.RewardNameId = row["dn"].AsInt;
                    entry.RewardRarity = row["dr"].AsInt;
                    entry.RewardAmount = row["da"].AsInt;
                }
                entry.PlayerNumber = row["pn"].AsInt;
                // Each extra slot likewise needs both its kind key and its amount key, or it keeps
                // -1 and 0.
                if (row["r0"] != null && row["a0"] != null) {
                    entry.Slot0Kind = row["r0"].AsInt;
                    entry.Slot0Amount = row["a0"].AsInt;
                }
                if (row["r1"] != null && row["a1"] != null) {
                    entry.Slot1Kind = row["r1"].AsInt;
                    entry.Slot1Amount = row["a1"].AsInt;
                }
                snapshot.Rows.Add(entry);
            }
        }
        // Pads with default entries, so Rows.Count is 7 after every load and indexes 0 to 6 always
        // resolve.
        while (snapshot.Rows.Count < RowCapacity) {
            snapshot.Rows.Add(new CalendarEntry());
        }
        Current = snapshot;
        LoadCount++;
    }
    public int ResolvePendingOrDefaultC(int index) {
        if (index == 0 && NoValue != PendingChoiceKind) {
            return PendingChoiceKind;
        }
        return ResolvePriceKindMode();
    }
    public int ResolvePendingOrDefaultD(int index) {
        if (index == 0 && NoValue != PendingChoiceKind) {
            return PendingChoiceKind;
        }
        return ResolvePriceKindMode();
    }
    /// <summary>
    /// Packs the start date into one integer that sorts in date order: StartYear 12, StartMonth 4,
    /// StartDay 9 gives 120000 + 400 + 9 = 120409.
    /// </summary>
    public int PackDateKey() {
        return (StartYear * 10000) + (StartMonth * 100) + StartDay;
    }
    /// <summary>
    /// Applies the same 0 to 1 and 1 to 2 mapping as the pending choice, here to PriceType; any
    /// other value, including the unset -1, gives -1.
    /// </summary>
    public int ResolvePriceKindMode() {
        if (PriceType == KindZero) {
            return 1;
        } else if (KindOne == PriceType) {
            return 2;
        }
        return NoValue;
    }
    /// <summary>
    /// Kind 0 reads the main reward rarity, and kinds 1 and 2 read the kind of extra slot 0 or slot
    /// 1; an unknown kind or an out-of-range index gives -1.
    /// </summary>
    public int GetEntryRarityByKindFromZero(int index, int kind) {
        if (index < 0 || index >= Rows.Count) {
            return NoValue;
        }
        if (KindZero == kind) {
            return Rows[index].RewardRarity;
        } else if (KindOne == kind) {
            return Rows[index].Slot0Kind;
        } else if (KindTwo == kind) {
            return Rows[index].Slot1Kind;
        }
        return NoValue;
    }
    public int GetEntryRarityByKindTwo(int index, int kind) {
        if (index < 0 || index >= Rows.Count) {
            return NoValue;
        }
        if (KindZero == kind) {
            return Rows[index].RewardRarity;
        } else if (KindOne == kind) {
            return Rows[index].Slot0Kind;
        } else if (KindTwo == kind) {
            return Rows[index].Slot1Kind;
        }
        return NoValue;
    }
    /// <summary>
    /// Mirrors the rarity lookup for amounts, but falls back to 0 rather than -1.
    /// </summary>
    public int GetEntryAmountByKind(int index, int kind) {
        if (index < 0 || index >= Rows.Count) {
            return 0;
        }
        if (KindZero == kind) {
            return Rows[index].RewardAmount;
        } else if (KindOne == kind) {
            return Rows[index].Slot0Amount;
        } else if (KindTwo == kind) {
            return Rows[index].Slot1Amount;
        }
        return 0;
    }
    public int ResolvePendingOrDefaultH(int index) {
        if (index == 0 && NoValue != PendingChoiceKind) {
            return PendingChoiceKind;
        }
        return ResolvePriceKindMode();
    }
    public int ResolvePendingOrDefaultG(int index) {
        if (index == 0 && NoValue != PendingChoiceKind) {
            return PendingChoiceKind;
        }
        return ResolvePriceKindMode();
    }
    public int ResolvePendingOrDefaultI(int index) {
        if (index == 0 && NoValue != PendingChoiceKind) {
            return PendingChoiceKind;
        }
        return ResolvePriceKindMode();
    }
    /// <summary>
    /// Kind 0 returns RewardNameId and any other kind returns PlayerNumber. The sibling variants
    /// differ only in their guards: the FromOne variants reject index 0, and the fallback is 1
    /// here, in ByKind and in FromOne, but 0 in NoKind and FromOneCheck.
    /// </summary>
    public int GetDayNumberOrPlayerFromZero(int index, int kind) {
        if (index < 0 || index >= Rows.Count) {
            return KindOne;
        }
        if (KindZero == kind) {
            return Rows[index].RewardNameId;
        }
        return Rows[index].PlayerNumber;
    }
    public int GetSecondsUntilNextClamped() {
        // Elapsed real time is truncated to whole seconds before the subtraction. For example, nxt
        // 300 loaded at 100.0 and read at 175.6 gives 300 - 75 = 225. Once more than 300 seconds
        // have passed, the result is clamped to 0. The other countdown getters share this formula.
        int remaining = RemainingSeconds - (int)(UnityEngine.Time.realtimeSinceStartup - LoadedAtTime);
        if (remaining < KindZero) {
            remaining = KindZero;
        }
        return remaining;
    }
    public int GetRemainingSecondsFlooredAtZero() {
        int remaining = RemainingSeconds - (int)(UnityEngine.Time.realtimeSinceStartup - LoadedAtTime);
        if (remaining < KindZero) {
            remaining = KindZero;
        }
        return remaining;
    }
    public int GetRemainingSecondsClampedToZero() {
        int remaining = RemainingSeconds - (int)(UnityEngine.Time.realtimeSinceStartup - LoadedAtTime);
        if (remaining < KindZero) {
            remaining = KindZero;
        }
        return remaining;
    }
    /// <summary>
    /// Unlike its siblings, this floors at 1, so a caller never sees zero even after the countdown
    /// has run out.
    /// </summary>
    public int GetRemainingSecondsAtLeastOne() {
        int remaining = RemainingSeconds - (int)(UnityEngine.Time.realtimeSinceStartup - LoadedAtTime);
        if (remaining < KindOne) {
            remaining = KindOne;
        }
        return remaining;
    }
    /// <summary>
    /// An empty quota list gives false.
    /// </summary>
    public bool AnyQuotaPositive() {
        for (int i = 0; i < Quotas.Count; i++) {
            if (Quotas[i] > 0) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Skips the first quota: with Quotas 5, 0, 0 this still returns true, and an empty or
    /// single-element list also returns true.
    /// </summary>
    public bool NoQuotaPositiveFromSecond() {
        for (int i = KindOne; i < Quotas.Count; i++) {
            if (Quotas[i] > 0) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Exact negation of AnyQuotaPositive, so it is true for an empty list.
    /// </summary>
    public bool NoQuotaPositive() {
        for (int i = 0; i < Quotas.Count; i++) {
            if (Quotas[i] > 0) {
                return false;
            }
        }
        return true;
    }
    public int GetSecondsUntilNextFloor() {
        int remaining = RemainingSeconds - (int)(UnityEngine.Time.realtimeSinceStartup - LoadedAtTime);
        if (remaining < KindZero) {
            remaining = KindZero;
        }
        return remaining;
    }
    public int GetSecondsUntilNextNonNegative() {
        int remaining = RemainingSeconds - (int)(UnityEngine.Time.realtimeSinceStartup - LoadedAtTime);
        if (remaining < KindZero) {
            remaining = KindZero;
        }
        return remaining;
    }
    /// <summary>
    /// Null or empty input and undecodable input each return their own fixed fallback string
    /// instead of throwing; decode errors are first passed to GameUtils.LogException3.
    /// </summary>
    private static string DecodeBase64Text(string encoded) {
        if (string.IsNullOrEmpty(encoded)) {
            return "story_sdk_";
        }
        try {
            var bytes = Convert.FromBase64String(encoded);
            return Encoding.UTF8.GetString(bytes);
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }
        return "ImageBack";
    }
    public int GetDayNumberOrPlayerFromOne(int index, int kind) {
        if (index < KindOne || index >= Rows.Count) {
            return KindOne;
        }
        if (KindZero == kind) {
            return Rows[index].RewardNameId;
        }
        return Rows[index].PlayerNumber;
    }
    public int GetDayNumberOrPlayerNoKind(int index, int kind) {
        if (index < 0 || index >= Rows.Count) {
            return 0;
        }
        if (KindZero == kind) {
            return Rows[index].RewardNameId;
        }
        return Rows[index].PlayerNumber;
    }
    public int GetDayNumberOrPlayerByKind(int index, int kind) {
        if (index < 0 || index >= Rows.Count) {
            return KindOne;
        }
        if (KindZero == kind) {
            return Rows[index].RewardNameId;
        }
        return Rows[index].PlayerNumber;
    }
    public int GetDayNumberOrPlayerFromOneCheck(int index, int kind) {
        if (index < KindOne || index >= Rows.Count) {
            return 0;
        }
        if (KindZero == kind) {
            return Rows[index].RewardNameId;
        }
        return Rows[index].PlayerNumber;
    }
    public class CalendarEntry {
        /// <summary>
        /// These defaults mark an entry that was padded in or was missing its keys: -1 for ids and
        /// kinds, and 0 for amounts and PlayerNumber.
        /// </summary>
        public int RewardNameId = NoValue;
        public int RewardRarity = NoValue;
        public int RewardAmount = 0;
        public int PlayerNumber = 0;
        public int Slot0Kind = NoValue;
        public int Slot0Amount = 0;
        public int Slot1Kind = NoValue;
        public int Slot1Amount = 0;
    }
}
