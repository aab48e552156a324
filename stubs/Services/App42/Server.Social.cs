// Stands in for the game server's rankings among its players (part of the App42 server stand-in, see App42.cs),
// each answered from the stored data of all the players in the server folder (the player's own as it stands in the call):
// - getHallOfFame "hof": the public profiles (as getUserPublicProfile builds them, Server.Profile.cs) of the players who
//   sent one not marked "off", ranked by level ("lvl", highest first) and then by account date ("acd", earliest first), a
//   page of "mdtf" from the offset "hofcoff" (both sealed in "spld"; the first page is asked with -1); each page is listed
//   last rank first, as the game reads it from its end, and "hofcoff" answers the next page's offset, or 0 after the last.
// - saveAvatarCollections keeps the player's avatar collections sent in "usyncoll2" (the collection files, one per file
//   name, a later one replacing an earlier) in data["avcoll"] and answers the names kept in "syncoll2";
//   getAvatarCollections answers in "coll2" the kept collections of the scope asked (sealed "ias", "aind", "sltind",
//   "wind", and a pack index "cind" of the list "cindl").
// - getSocialStatsAvatar keeps the player's avatar count "aec" of the anthology "aind" (sealed) in data["aec"] and answers
//   in "top" the share of the players with a count of that anthology whose count is at least the player's, in percent
//   rounded up (1..100).
// - getStoryRankings "votes" [{"aind", "value"}]: for each anthology, the number of players who started a chapter of its
//   stories (data["StartedChapters"]["sc"], Server.Story.cs), most first.
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        // The anthology of each of the server's stories, by story index.
        static readonly Dictionary<int, int> StoryAnthologies = new Dictionary<int, int> { [0] = 0, [1] = 1 };

        /// <summary>All the players the server keeps data for: the player of the call (its data as it stands) and the others.</summary>
        static IEnumerable<KeyValuePair<string, JSONObject>> AllPlayers(string player, JSONObject data) =>
            OtherPlayers(player).Prepend(new KeyValuePair<string, JSONObject>(player, data));

        static partial void AnswerSocial(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            if (kind == "getHallOfFame")
            {
                JSONObject asked = OpenSealedQuietly(p);
                List<JSONObject> ranked = AllPlayers(player, data).Where(other => other.Value["prof"] != null && other.Value["prof"]["off"].AsInt != 1)
                    .Select(other => Profile(other.Key, other.Value))
                    .OrderByDescending(prof => prof["lvl"].AsInt).ThenBy(prof => (string)prof["acd"], StringComparer.Ordinal)
                    .ThenBy(prof => (string)prof["pid"], StringComparer.Ordinal).ToList();
                int from = Math.Max(0, asked["hofcoff"].AsInt), size = asked["mdtf"].AsInt > 0 ? asked["mdtf"].AsInt : ranked.Count;
                var page = new JSONArray();
                foreach (JSONObject prof in ranked.Skip(from).Take(size).Reverse()) page.Add(prof);
                payload["hof"] = page;
                payload["hofcoff"] = from + size < ranked.Count ? from + size : 0;
            }
            else if (kind == "saveAvatarCollections")
            {
                // the collections are kept by their file name, not as the request the generic save stored
                data.Remove("AvatarCollections");
                if (!(data["avcoll"] is JSONObject kept)) data["avcoll"] = kept = new JSONObject();
                var names = new JSONArray();
                foreach (JSONNode collection in p["usyncoll2"].Children)
                {
                    string name = CollectionFileName(collection);
                    kept[name] = collection;
                    names.Add(name);
                }
                payload["syncoll2"] = names;
            }
            else if (kind == "getAvatarCollections")
            {
                JSONObject asked = OpenSealedQuietly(p);
                var collections = new JSONArray();
                foreach (JSONNode collection in (data["avcoll"] as JSONObject ?? new JSONObject()).Children)
                {
                    if (new[] { "ias", "aind", "sltind", "wind" }.All(key => collection[key].AsInt == asked[key].AsInt)
                        && p["cindl"].Children.Any(cind => cind.AsInt == collection["cind"].AsInt)) collections.Add(collection);
                }
                payload["coll2"] = collections;
            }
            else if (kind == "getSocialStatsAvatar")
            {
                JSONObject asked = OpenSealedQuietly(p);
                string anthology = asked["aind"];
                if (anthology == null) return;
                data["aec"][anthology] = asked["aec"].AsInt;
                List<int> counts = AllPlayers(player, data).Where(other => other.Value["aec"][anthology] != null)
                    .Select(other => other.Value["aec"][anthology].AsInt).ToList();
                int atLeast = counts.Count(count => count >= asked["aec"].AsInt);
                payload["top"] = Math.Max(1, Math.Min(100, (atLeast * 100 + counts.Count - 1) / counts.Count));
            }
            else if (kind == "getStoryRankings")
            {
                var players = new Dictionary<int, int>();
                foreach (var other in AllPlayers(player, data))
                {
                    var started = new HashSet<int>();
                    foreach (JSONNode chapter in (other.Value["StartedChapters"]["sc"] as JSONArray ?? new JSONArray()).Children)
                    {
                        string key = chapter;
                        int cut = key.IndexOf('c');
                        if (key.StartsWith("s", StringComparison.Ordinal) && cut > 1 && int.TryParse(key.Substring(1, cut - 1), out int sind)
                            && StoryAnthologies.TryGetValue(sind % 1000000, out int anthology)) started.Add(anthology);
                    }
                    foreach (int anthology in started) players[anthology] = players.TryGetValue(anthology, out int n) ? n + 1 : 1;
                }
                var votes = new JSONArray();
                foreach (var count in players.OrderByDescending(c => c.Value).ThenBy(c => c.Key))
                {
                    var vote = new JSONObject();
                    vote["aind"] = count.Key;
                    vote["value"] = count.Value;
                    votes.Add(vote);
                }
                payload["votes"] = votes;
            }
        }

        /// <summary>A collection's file name as the game names it (AvatarSaveData.GetFileName): its six indices, each after its letter.</summary>
        static string CollectionFileName(JSONNode collection) =>
            string.Concat(new[] { "ias", "aind", "avind", "sltind", "wind", "cind" }.Select((key, i) => (char)('A' + i) + collection[key].AsInt.ToString())) + ".json";
    }
}
