// Stands in for the game server's public-profile, friends, daily-reward and live-event custom code
// (part of the App42 server stand-in, see App42.cs). What it answers comes from the player's stored
// data and, for friends, from the other players' stored data in the same folder:
// - data["prof"]: the public profile the game last sent ("prof" of getUserPublicProfile, as
//   LobbyStoryData.ToJson writes it); the server adds the player's ids ("pid" = the App42 user,
//   "suid" = the game's user id sent sealed as "uid"), the account date "acd" and the friends data
//   "fdata". A profile the game marked "off" (a text WordFilter flags) is not shown to others.
// - data["ach"]: the achievements the server holds for the player (as an operator stores them: keys of a
//   three-digit anthology and a bit mask, "0003" for a0id0 and a0id1), handed out in its profile ("ach"); so are
//   data["lvl"], the player's level (as an operator stores it; the game shows it + 1), data["bdgs"], the badges the
//   server holds (0 and 10 as an operator stores them; badge 2 once a gift is sent, frsendhres 1), and the daily
//   streak data["streak"] as "drs" (badge 9 counts its days, drs + 1). The general balance hands out the
//   thresholds of badges 0, 9 and 10 ("sbdg<N>": ads watched, days in a row, ads watched).
// - data["frds"] friends, data["freq"] friend requests received (player names; a request to a friend or to a
//   player already asked is refused: fruidres2 1 and 2, as 0 for no such player), data["inbox"] gifts
//   ({"pid", "csuid": the gift's id, "gft": {"type": 0 currency, 1 card, "h", "e", "c", "msg64"}}) and letters
//   ({"pid", "msg64"}) received, data["chat"][pid] the letters between two players, data["gftcds"] the card ids of
//   the player's gift copies (one entry a copy, as an operator stores them; a card gift takes one).
// - the daily login reward (basicSync "dr") and the returning player's reward ("rr"), the daily reward
//   calendar (getDailyRewards / collectDailyRewardCalendar "drc"): rewards from data["DailyRewards"]["drt"]
//   rows {"k": reward kind, "a": amount} per calendar day (the default table below when none is stored);
//   reward kinds 0..5 add to the counters h, e, sp0, sp1, sp2, spns that basicSync answers.
// - the live events: data["LiveEvents"]["le"] rows as the game reads them, with "startsAt"/"endsAt"
//   (seconds since 1970) that the server turns into "startsInSeconds"/"endsInSeconds" for now; the free
//   passes started (startFreePass "fpi") are kept in data["cfp"], and one no running event gives ("freePassIndex")
//   is refused with an App42Exception.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        // one calendar day each: reward kind (index into RewardCounters) and amount
        const string DefaultDailyRewards = "[{\"k\":1,\"a\":5},{\"k\":1,\"a\":10},{\"k\":0,\"a\":2},{\"k\":1,\"a\":15},{\"k\":5,\"a\":1},{\"k\":1,\"a\":20},{\"k\":0,\"a\":10}]";
        static readonly string[] RewardCounters = { "h", "e", "sp0", "sp1", "sp2", "spns" };

        // the thresholds of badges 0 and 10 (ads watched, "adsvc") and 9 (days in a row)
        static readonly Dictionary<int, int> BadgeThresholds = new Dictionary<int, int> { [0] = 10, [9] = 7, [10] = 100 };

        // the daily login reward (tea, diamonds) by day of the streak, and the returning player's reward
        static readonly int[] DailyLoginTea = { 5, 5, 10, 10, 15, 15, 20 };
        static readonly int[] DailyLoginHard = { 0, 0, 0, 1, 0, 0, 3 };
        const int ReturnAfterDays = 7, ReturnTea = 20, ReturnHard = 5;

        static partial void AnswerProfile(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            switch (kind)
            {
                case "getUserPublicProfile":
                    PublicProfile(player, data, p, payload);
                    break;
                case "getGeneralBalance":
                    foreach (var badge in BadgeThresholds) payload["generalBalance"].Add(BalanceRow("sbdg" + badge.Key, badge.Value));
                    break;
                case "updateUserPublicProfileFriends":
                    JSONArray asked = OpenSealedQuietly(p)["frds"].AsArray;
                    var frds = new JSONArray();
                    foreach (JSONNode friend in Friends(data).Children)
                    {
                        if (asked.Count == 0 || Contains(asked, (string)friend)) frds.Add(Compact((string)friend, LoadPlayer((string)friend)));
                    }
                    payload["frds"] = frds;
                    break;
                case "getMessagingHistory":
                    payload["msh"] = Chat(player, data, (string)OpenSealedQuietly(p)["pid"]);
                    break;
                case "basicSync":
                    DailyLogin(data, payload);
                    break;
                case "getDailyRewards":
                    payload["drc"] = Calendar(data, Today(p));
                    break;
                case "collectDailyRewardCalendar":
                    CollectCalendarDay(data, Today(p), payload);
                    break;
                case "getLiveEvents":
                    payload["le"] = LiveEvents(data);
                    break;
                case "startFreePass":
                    // only a running live event gives its free pass ("freePassIndex"); another is refused
                    if (!LiveEvents(data).Children.Any(e => (string)e["freePassIndex"] == (string)p["fpi"] && e["startsInSeconds"].AsInt == 0))
                    {
                        throw new App42Exception("{\"app42Fault\":{\"httpErrorCode\":400,\"appErrorCode\":1400,\"message\":\"Bad Request\",\"details\":\"No running live event gives the free pass '" + p["fpi"] + "'.\"}}", 400, 1400);
                    }
                    // the free passes the player started, which basicSync answers ("cfp")
                    if (!(data["cfp"] is JSONArray started)) data["cfp"] = started = new JSONArray();
                    if (!Contains(started, (string)p["fpi"])) started.Add((string)p["fpi"]);
                    break;
            }
        }

        static JSONObject OpenSealedQuietly(JSONObject p)
        {
            try
            {
                return OpenSealed(p);
            }
            catch (Exception)
            {
                return new JSONObject();
            }
        }

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        static bool Contains(JSONArray list, string value)
        {
            foreach (JSONNode n in list.Children) if ((string)n == value) return true;
            return false;
        }

        static JSONArray Friends(JSONObject data) => data["frds"] as JSONArray ?? new JSONArray();

        static void Remove(JSONObject data, string key, string value)
        {
            var kept = new JSONArray();
            if (data[key] is JSONArray list) foreach (JSONNode n in list.Children) if ((string)n != value) kept.Add(n);
            data[key] = kept;
        }

        static void AddOnce(JSONObject data, string key, JSONNode value)
        {
            if (!(data[key] is JSONArray list)) data[key] = list = new JSONArray();
            if (!Contains(list, value)) list.Add(value);
        }

        /// <summary>The other players the server keeps data for.</summary>
        static IEnumerable<KeyValuePair<string, JSONObject>> OtherPlayers(string player)
        {
            if (!Directory.Exists(DataDir)) yield break;
            string own = Path.GetFileName(PlayerFile(player));
            foreach (string file in Directory.GetFiles(DataDir, "*.json"))
            {
                if (Path.GetFileName(file) == own) continue;
                string name = Path.GetFileNameWithoutExtension(file);
                yield return new KeyValuePair<string, JSONObject>(name, LoadPlayer(name));
            }
        }

        // ---------- public profile and friends ----------

        static void PublicProfile(string player, JSONObject data, JSONObject p, JSONObject payload)
        {
            JSONObject sealedParams = OpenSealedQuietly(p);
            if (sealedParams["uid"] != null) data["duid"] = sealedParams["uid"];
            if (data["acd"] == null) data["acd"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
            if (p["prof"] is JSONObject sent) data["prof"] = sent;
            var results = new JSONObject();
            if (p["ops"] is JSONObject ops) FriendOperations(player, data, ops, results);
            payload["ops"] = results;

            if (sealedParams["rand"].AsInt == 1)
            {
                // another player's profile: the one asked for ("cuspid"), or any whose texts the game did
                // not mark offensive
                string wanted = p["ops"]?["cuspid"];
                foreach (var other in OtherPlayers(player))
                {
                    if (!string.IsNullOrEmpty(wanted) ? other.Key != wanted
                        : other.Value["prof"] == null || other.Value["prof"]["off"].AsInt == 1) continue;
                    JSONObject shown = Profile(other.Key, other.Value);
                    shown["rand"] = 1;
                    payload["profRand"] = shown;
                    break;
                }
                return;
            }
            payload["prof"] = Profile(player, data);
            payload["prof"]["fdata"] = FriendsData(data);
        }

        /// <summary>A player's public profile: what the game stored, with the ids the server keeps.</summary>
        static JSONObject Profile(string player, JSONObject data)
        {
            JSONObject prof = data["prof"] is JSONObject stored ? (JSONObject)JSON.Parse(stored.ToString()) : new JSONObject();
            prof["pid"] = player ?? "player";
            prof["suid"] = (string)data["duid"];
            prof["acd"] = (string)data["acd"];
            prof["frcnt"] = Friends(data).Count;
            foreach (string key in new[] { "ach", "lvl", "bdgs" })
            {
                if (data[key] != null) prof[key] = data[key];
            }
            prof["drs"] = data["streak"].AsInt;
            return prof;
        }

        /// <summary>The short form of a player's profile in lists (friends, requests, gifts).</summary>
        static JSONObject Compact(string name, JSONObject data)
        {
            JSONObject prof = Profile(name, data);
            var compact = new JSONObject();
            foreach (string key in new[] { "pid", "suid", "nick", "credo", "love", "thmstr", "pptb", "pptd", "lvl" })
            {
                if (prof[key] != null) compact[key] = prof[key];
            }
            return compact;
        }

        static JSONObject FriendsData(JSONObject data)
        {
            var requests = new JSONArray();
            if (data["freq"] is JSONArray freq) foreach (JSONNode n in freq.Children) requests.Add(Compact((string)n, LoadPlayer((string)n)));
            var gifts = new JSONArray();
            var letters = new JSONArray();
            if (data["inbox"] is JSONArray inbox)
            {
                foreach (JSONNode item in inbox.Children)
                {
                    JSONObject entry = Compact((string)item["pid"], LoadPlayer((string)item["pid"]));
                    foreach (string key in new[] { "csuid", "gft", "msg64" }) if (item[key] != null) entry[key] = item[key];
                    (item["gft"] != null ? gifts : letters).Add(entry);
                }
            }
            var friends = new JSONArray();
            foreach (JSONNode n in Friends(data).Children) friends.Add(Compact((string)n, LoadPlayer((string)n)));
            var inboxData = new JSONObject();
            inboxData["freq"] = requests;
            inboxData["gfts"] = gifts;
            inboxData["msgs"] = letters;
            var friendsData = new JSONObject();
            friendsData["frds"] = friends;
            friendsData["ffav"] = data["prof"]?["ffav"] as JSONArray ?? new JSONArray();
            friendsData["gfts"] = new JSONArray();
            var fdata = new JSONObject();
            fdata["bdid"] = inboxData;
            fdata["fdid"] = friendsData;
            return fdata;
        }

        static JSONArray Chat(string player, JSONObject data, string pid)
        {
            var history = new JSONArray();
            if (pid == null || !(data["chat"]?[pid] is JSONArray letters)) return history;
            foreach (JSONNode letter in letters.Children) history.Add(letter);
            return history;
        }

        /// <summary>A letter kept in both players' chat ("our" 1 on the sender's side).</summary>
        static void KeepLetter(string player, JSONObject data, string to, JSONObject other, string msg64)
        {
            foreach (var side in new[] { (data, to, 1), (other, player, 0) })
            {
                if (!(side.Item1["chat"] is JSONObject chat)) side.Item1["chat"] = chat = new JSONObject();
                if (!(chat[side.Item2] is JSONArray letters)) chat[side.Item2] = letters = new JSONArray();
                var letter = new JSONObject();
                letter["msg64"] = msg64;
                letter["our"] = side.Item3;
                letters.Add(letter);
            }
        }

        /// <summary>
        /// The friend operations sent with a profile request ("ops"): a request by user id (fruid), by nickname
        /// (frnick: the lowercased nickname in base64) or by profile id (frpid), accepting (fraccpid), rejecting (frrjctpid) and deleting
        /// (frdelpid) a friend, a diamond sent to a friend (frsendh), a letter (frsmpid, frsmmsg64), a card gift
        /// with a letter to a friend, or to a player by user id or nickname (frsgcpid, frsgcuid, frsgcnick, frsgccid,
        /// frsgcmsg64; refused with frsendhres 10 for no such player, 12 for no gift copy of the card), a gift
        /// collected (frcgft, frcgftsuid: its card or currency is the player's, which the basicSync of the same call
        /// answers) and a letter read (frcmpid).
        /// Results go back in "ops".
        /// </summary>
        static void FriendOperations(string player, JSONObject data, JSONObject ops, JSONObject results)
        {
            string me = player ?? "player";
            if (ops["fruid"] != null || ops["frnick"] != null || ops["frpid"] != null)
            {
                // a request from another player's profile names that player's profile id (frpid)
                string found = ops["frpid"] == null ? FindPlayer(player, ops["fruid"], ops["frnick"])
                    : OtherPlayers(player).Select(o => o.Key).FirstOrDefault(k => k == (string)ops["frpid"]);
                if (found == null)
                {
                    results["fruidres"] = 0;
                    results["fruidres2"] = 0;
                }
                else
                {
                    // a friend already (1), or a player already asked (2), is refused
                    JSONObject other = LoadPlayer(found);
                    int refused = Contains(Friends(other), me) ? 1 : other["freq"] is JSONArray asked && Contains(asked, me) ? 2 : -1;
                    if (refused < 0)
                    {
                        AddOnce(other, "freq", me);
                        SavePlayer(found, other);
                    }
                    results["fruidres"] = refused < 0 ? 1 : 0;
                    if (refused >= 0) results["fruidres2"] = refused;
                }
            }
            if (ops["fraccpid"] != null && data["freq"] is JSONArray freq && Contains(freq, (string)ops["fraccpid"]))
            {
                string pid = ops["fraccpid"];
                Remove(data, "freq", pid);
                AddOnce(data, "frds", pid);
                JSONObject other = LoadPlayer(pid);
                AddOnce(other, "frds", me);
                SavePlayer(pid, other);
            }
            if (ops["frrjctpid"] != null)
            {
                Remove(data, "freq", ops["frrjctpid"]);
            }
            if (ops["frdelpid"] != null)
            {
                string pid = ops["frdelpid"];
                Remove(data, "frds", pid);
                JSONObject other = LoadPlayer(pid);
                Remove(other, "frds", me);
                SavePlayer(pid, other);
            }
            if (ops["frsendh"] != null)
            {
                // a free diamond for a friend, once a day per friend
                string pid = ops["frsendh"];
                string key = "sent" + DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                if (!Contains(Friends(data), pid))
                {
                    results["frsendhres"] = 10;
                }
                else if (data[key] is JSONArray sent && Contains(sent, pid))
                {
                    results["frsendhres"] = 11;
                }
                else
                {
                    AddOnce(data, key, pid);
                    JSONObject other = LoadPlayer(pid);
                    var gift = new JSONObject();
                    gift["type"] = 0;
                    gift["h"] = 1;
                    Receive(other, me, gift);
                    SavePlayer(pid, other);
                    results["frsendhres"] = 1;
                    AddOnce(data, "bdgs", 2);
                }
            }
            if (ops["frsmpid"] != null)
            {
                // a letter to a friend
                string pid = ops["frsmpid"];
                JSONObject other = LoadPlayer(pid);
                var letter = new JSONObject();
                letter["pid"] = me;
                letter["msg64"] = (string)ops["frsmmsg64"];
                if (!(other["inbox"] is JSONArray inbox)) other["inbox"] = inbox = new JSONArray();
                inbox.Add(letter);
                KeepLetter(me, data, pid, other, (string)ops["frsmmsg64"]);
                SavePlayer(pid, other);
                results["frsendhres"] = 1;
            }
            if (ops["frsgcpid"] != null || ops["frsgcuid"] != null || ops["frsgcnick"] != null)
            {
                // a card gift to a friend, or to the player with that user id or nickname: one of the sender's gift
                // copies of the card ("gftcds", which the basicSync of the same call answers); a player not found or
                // a copy the sender doesn't hold is refused
                string pid = ops["frsgcpid"] != null ? ops["frsgcpid"] : FindPlayer(player, ops["frsgcuid"], ops["frsgcnick"]);
                if (!(data["gftcds"] is JSONArray copies)) data["gftcds"] = copies = new JSONArray();
                int copy = copies.Children.ToList().FindIndex(c => c.AsInt == ops["frsgccid"].AsInt);
                if (pid == null || copy < 0)
                {
                    results["frsendhres"] = pid == null ? 10 : 12;
                }
                else
                {
                    copies.Remove(copy);
                    if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
                    JSONObject other = LoadPlayer(pid);
                    var gift = new JSONObject();
                    gift["type"] = 1;
                    gift["c"] = ops["frsgccid"].AsInt;
                    if (ops["frsgcmsg64"] != null)
                    {
                        gift["msg64"] = (string)ops["frsgcmsg64"];
                        KeepLetter(me, data, pid, other, (string)ops["frsgcmsg64"]);
                    }
                    Receive(other, me, gift);
                    SavePlayer(pid, other);
                    results["frsendhres"] = 1;
                    AddOnce(data, "bdgs", 2);
                }
            }
            if (ops["frcgft"] != null && TakeFromInbox(data, ops["frcgft"], ops["frcgftsuid"], true) is JSONNode collected)
            {
                JSONNode gift = collected["gft"];
                if (gift["type"].AsInt != 0)
                {
                    if (!(data["colcds"] is JSONArray cards)) data["colcds"] = cards = new JSONArray();
                    cards.Add(gift["c"].AsInt);
                }
                foreach (string counter in new[] { "h", "e" }) if (gift[counter].AsInt > 0) data[counter] = data[counter].AsInt + gift[counter].AsInt;
                if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            }
            if (ops["frcmpid"] != null)
            {
                TakeFromInbox(data, ops["frcmpid"], null, false);
            }
        }

        /// <summary>The other player with that user id ("duid"), or else with that nickname (lowercased, in base64); null if none.</summary>
        static string FindPlayer(string player, string uid, string nick64)
        {
            string found = null;
            foreach (var other in OtherPlayers(player))
            {
                if (uid != null ? (string)other.Value["duid"] == uid : nick64 != null && nick64 == Nickname64(other.Value)) found = other.Key;
            }
            return found;
        }

        /// <summary>A gift into a player's inbox, under an id of its own ("csuid").</summary>
        static void Receive(JSONObject other, string from, JSONObject gift)
        {
            var entry = new JSONObject();
            entry["pid"] = from;
            entry["csuid"] = Guid.NewGuid().ToString("N");
            entry["gft"] = gift;
            if (!(other["inbox"] is JSONArray inbox)) other["inbox"] = inbox = new JSONArray();
            inbox.Add(entry);
        }

        /// <summary>Takes out of the inbox the first gift (or letter) from that player (with that id, when one is given).</summary>
        static JSONNode TakeFromInbox(JSONObject data, string from, string id, bool gift)
        {
            if (!(data["inbox"] is JSONArray inbox)) return null;
            for (int i = 0; i < inbox.Count; i++)
            {
                JSONNode item = inbox[i];
                if ((string)item["pid"] != from || (item["gft"] != null) != gift || !string.IsNullOrEmpty(id) && (string)item["csuid"] != id) continue;
                return inbox.Remove(i);
            }
            return null;
        }

        /// <summary>A player's nickname as a request by nickname names it: lowercased, in base64.</summary>
        static string Nickname64(JSONObject data)
        {
            string nick = data["prof"]?["nick"];
            if (string.IsNullOrEmpty(nick)) return null;
            try
            {
                return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(nick)).ToLowerInvariant()));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        // ---------- daily rewards ----------

        static DateTime Today(JSONObject p)
        {
            try
            {
                if (p["cy"] != null) return new DateTime(p["cy"].AsInt, p["cm"].AsInt, p["cd"].AsInt);
            }
            catch (ArgumentException)
            {
            }
            return DateTime.UtcNow.Date;
        }

        static int DayNumber(DateTime day) => (int)(day.Date - new DateTime(1970, 1, 1)).TotalDays;

        static int SecondsUntilTomorrow => (int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds;

        /// <summary>
        /// On the first sync of a later day than the last one: the daily login reward ("dr"; the streak goes on
        /// from one day to the next and starts again after a missed day), or, after a week or more away, the
        /// returning player's reward ("rr"). The daily reward calendar is on ("drqw") once the player has come
        /// back on a later day than the first.
        /// </summary>
        static void DailyLogin(JSONObject data, JSONObject payload)
        {
            int today = DayNumber(DateTime.UtcNow);
            payload["drft"] = SecondsUntilTomorrow;
            if (data["first"] == null) data["first"] = today;
            if (data["last"] != null && data["last"].AsInt < today)
            {
                int away = today - data["last"].AsInt;
                var reward = new JSONObject();
                if (away >= ReturnAfterDays)
                {
                    reward["e"] = ReturnTea;
                    reward["h"] = ReturnHard;
                    payload["rr"] = reward;
                    data["streak"] = 0;
                }
                else
                {
                    int streak = away == 1 ? data["streak"].AsInt + 1 : 0;
                    data["streak"] = streak;
                    reward["drs"] = streak % DailyLoginTea.Length;
                    reward["e"] = DailyLoginTea[streak % DailyLoginTea.Length];
                    reward["h"] = DailyLoginHard[streak % DailyLoginTea.Length];
                    payload["dr"] = reward;
                }
                data["e"] = data["e"].AsInt + reward["e"].AsInt;
                data["h"] = data["h"].AsInt + reward["h"].AsInt;
                payload["e"] = data["e"].AsInt;
                payload["h"] = data["h"].AsInt;
            }
            data["last"] = today;
            if (today > data["first"].AsInt) payload["drqw"] = 1;
        }

        static JSONArray DailyRewardTable(JSONObject data)
        {
            JSONNode stored = data["DailyRewards"]?["drt"];
            return stored is JSONArray table && table.Count > 0 ? table : (JSONArray)JSON.Parse(DefaultDailyRewards);
        }

        /// <summary>
        /// The calendar snapshot: a week of rewards from the day the calendar started (a new week starts the
        /// day after the last one ends), today's place in it ("ps"), whether today's reward waits ("q") and the
        /// seconds until the next day ("nxt").
        /// </summary>
        static JSONObject Calendar(JSONObject data, DateTime day)
        {
            if (!(data["drcal"] is JSONObject cal)) data["drcal"] = cal = new JSONObject();
            JSONArray table = DailyRewardTable(data);
            int today = DayNumber(day);
            if (cal["s"] == null || today - cal["s"].AsInt >= table.Count || today < cal["s"].AsInt)
            {
                cal["s"] = today;
                cal["got"] = new JSONArray();
            }
            DateTime start = new DateTime(1970, 1, 1).AddDays(cal["s"].AsInt);
            int index = today - cal["s"].AsInt;
            var snapshot = new JSONObject();
            snapshot["y"] = day.Year;
            snapshot["m"] = day.Month;
            snapshot["d"] = day.Day;
            snapshot["sy"] = start.Year;
            snapshot["sm"] = start.Month;
            snapshot["sd"] = start.Day;
            snapshot["nxt"] = SecondsUntilTomorrow;
            snapshot["ps"] = index;
            var rows = new JSONArray();
            foreach (JSONNode reward in table.Children)
            {
                var row = new JSONObject();
                row["dn"] = reward["k"].AsInt;
                row["dr"] = 0;
                row["da"] = reward["a"].AsInt;
                rows.Add(row);
            }
            snapshot["rows"] = rows;
            var quota = new JSONArray();
            quota.Add(Contains(cal["got"].AsArray, index.ToString(CultureInfo.InvariantCulture)) ? 0 : 1);
            snapshot["q"] = quota;
            return snapshot;
        }

        /// <summary>Grants today's calendar reward once: "rw" holds the amount paid per reward kind.</summary>
        static void CollectCalendarDay(JSONObject data, DateTime day, JSONObject payload)
        {
            Calendar(data, day);
            JSONObject cal = data["drcal"].AsObject;
            int index = DayNumber(day) - cal["s"].AsInt;
            var paid = new JSONArray();
            for (int i = 0; i < RewardCounters.Length; i++) paid.Add(0);
            string got = index.ToString(CultureInfo.InvariantCulture);
            if (!Contains(cal["got"].AsArray, got))
            {
                JSONNode reward = DailyRewardTable(data)[index];
                int kind = reward["k"].AsInt;
                if (kind >= 0 && kind < RewardCounters.Length)
                {
                    data[RewardCounters[kind]] = data[RewardCounters[kind]].AsInt + reward["a"].AsInt;
                    paid[kind] = reward["a"].AsInt;
                }
                cal["got"].Add(got);
            }
            payload["rw"] = paid;
            foreach (string counter in RewardCounters) payload[counter] = data[counter].AsInt;
            payload["drc"] = Calendar(data, day);
        }

        // ---------- live events ----------

        /// <summary>The live events that have not ended, with their start and end as seconds from now.</summary>
        static JSONArray LiveEvents(JSONObject data)
        {
            var events = new JSONArray();
            if (!(data["LiveEvents"]?["le"] is JSONArray table)) return events;
            long now = Now;
            foreach (JSONNode row in table.Children)
            {
                long starts = row["startsAt"], ends = row["endsAt"];
                if (row["endsAt"] != null && ends <= now) continue;
                var shown = (JSONObject)JSON.Parse(row.ToString());
                shown.Remove("startsAt");
                shown.Remove("endsAt");
                shown["startsInSeconds"] = row["startsAt"] != null ? Math.Max(0, starts - now) : 0;
                shown["endsInSeconds"] = row["endsAt"] != null ? ends - now : 0;
                events.Add(shown);
            }
            return events;
        }
    }
}
