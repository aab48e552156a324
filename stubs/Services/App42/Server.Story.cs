// Stands in for the game server's chapter custom code (part of the App42 server stand-in, see App42.cs):
// startPlayChapter hands out the key the chapter's ink was encrypted with ("sk"), looked up by the
// story and chapter the game sealed under the server's public key ("spld": sind, cind), or an empty key
// for a chapter it has none for, and the hard currency left in "rsl" (a start charges nothing); premiumChoice
// charges the player's hard currency ("h", the counter basicSync answers) the price of the picked
// option (the ids sealed in "spld" cid) and answers the balance left in "rsl", or minus the gems
// missing when the player has too few (nothing is charged then), and the choice's undo key in "rsl3";
// the basicSync sent with it answers the balance after the charge; undoPremiumChoice, for a player with a
// pass running (data["passes"], Server.Shop.cs), gives the last choice's gems back and answers its key; storyChapterComplete credits a chapter's first clear with the gems of
// its general balance row (facr for a milestone chapter, hcfc for another), as the reward scene grants
// them. The prices and the first-clear gems are the server's own
// table, which its general balance also hands out (getGeneralBalance rows {"id": cost name + "c",
// "v": gems}), so the game shows the price it is charged; the lounge's look prices (Server.Shop.cs) follow them.
// The general balance also gives every player three free save slots ("ssfree") and the tea's refill time
// ("ert", Server.Sync.cs).
using System.Collections.Generic;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        // The server's chapter keys, by "story/chapter": each shipped chapter's ink is encrypted with its
        // key (002_AssetBundles/content/encrypt-chapter.sh).
        static readonly Dictionary<string, string> ChapterKeys = new Dictionary<string, string>
        {
            ["0/0"] = "IIapoOwBf0AgvE6u5ZxTQp6nBEo5y3Tz",
            ["1/0"] = "cQ2vN8wLx4TbE7uRk1ZpH6sYd3GmJ9aF",
        };

        // The premium options of the shipped chapters, by option id: the cost name the chapter's
        // choice meta names (cost(...)) and its price in gems.
        static readonly Dictionary<string, KeyValuePair<string, int>> OptionCosts = new Dictionary<string, KeyValuePair<string, int>>
        {
            ["s0id2"] = new KeyValuePair<string, int>("pcgift", 15),
        };

        // The gems of a chapter's first clear, by general balance row, where the player's stored balance has none.
        static readonly Dictionary<string, int> ChapterGems = new Dictionary<string, int> { ["facr"] = 3, ["hcfc"] = 2 };

        /// <summary>Keeps the undo of the premium choice just taken (its ids and the gems charged) under a new key.</summary>
        static string KeepUndo(JSONObject data, JSONNode ids, int price)
        {
            var undo = new JSONObject();
            undo["key"] = System.Guid.NewGuid().ToString("N");
            undo["cid"] = ids;
            undo["h"] = price;
            data["undo"] = undo;
            return undo["key"];
        }

        static partial void AnswerStory(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            if (kind == "startPlayChapter")
            {
                // "sind" carries the save slot above the story index (slot * 1000000 + story)
                JSONObject sealedPart = OpenSealed(p);
                ChapterKeys.TryGetValue(sealedPart["sind"].AsInt % 1000000 + "/" + sealedPart["cind"].AsInt, out string key);
                payload["sk"] = key ?? "";
                // nothing is charged for a chapter's start: the hard currency left, as premiumChoice answers it
                payload["rsl"] = data["h"].AsInt;
            }
            else if (kind == "premiumChoice")
            {
                int price = 0;
                JSONNode ids = OpenSealed(p)["cid"];
                for (int i = 0; ids != null && i < ids.Count; i++)
                {
                    if (OptionCosts.TryGetValue((string)ids[i], out KeyValuePair<string, int> cost)) price += cost.Value;
                }
                int left = data["h"].AsInt - price;
                if (left >= 0) data["h"] = left;
                // the basicSync the game sends first in the same call answers the balance after the charge
                if (left >= 0 && ReferenceEquals(shopSyncData, data)) shopSyncPayload["h"] = left;
                payload["rsl"] = left;
                // the undo key of a choice taken: its undo (undoPremiumChoice) answers the same key and gives the gems back
                payload["rsl3"] = left >= 0 ? KeepUndo(data, ids, price) : "";
            }
            else if (kind == "undoPremiumChoice")
            {
                // the last premium choice taken is undone for a player with a pass: its gems back (in the basicSync
                // of the same call too) and its key, under which the game keeps the place before the choice
                JSONNode undo = data["undo"];
                bool pass = false;
                foreach (JSONNode end in data["passes"] != null ? data["passes"].Children : new JSONNode[0])
                {
                    pass |= end.AsDouble > System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                }
                payload["rsl3"] = "";
                if (undo == null || !pass || undo["cid"].ToString() != OpenSealed(p)["cid"].ToString()) return;
                data["h"] = data["h"].AsInt + undo["h"].AsInt;
                if (ReferenceEquals(shopSyncData, data)) shopSyncPayload["h"] = data["h"].AsInt;
                payload["rsl3"] = (string)undo["key"];
                data.Remove("undo");
            }
            else if (kind == "storyChapterComplete")
            {
                // a chapter's first clear credits the gems of its balance row, as the reward scene grants them:
                // "facr" for a milestone chapter (chapter 0 of every fifth story), "hcfc" for another
                JSONObject sealedPart = OpenSealed(p);
                int story = sealedPart["sind"].AsInt % 1000000, chapter = sealedPart["cind"].AsInt;
                if (data["cleared"] == null) data["cleared"] = new JSONObject();
                if (data["cleared"][story + "/" + chapter] != null) return;
                data["cleared"][story + "/" + chapter] = 1;
                string row = chapter == 0 && story % 5 == 0 ? "facr" : "hcfc";
                int stored = GeneralBalance(data, row);
                data["h"] = data["h"].AsInt + (stored != 0 || !ChapterGems.TryGetValue(row, out int gems) ? stored : gems);
                if (ReferenceEquals(shopSyncData, data)) shopSyncPayload["h"] = data["h"].AsInt;
            }
            else if (kind == "getGeneralBalance")
            {
                // the rows kept for the player, then the prices (a new list: the stored one stays as it is)
                var rows = new JSONArray();
                for (int i = 0; payload["generalBalance"] != null && i < payload["generalBalance"].Count; i++) rows.Add(payload["generalBalance"][i]);
                foreach (KeyValuePair<string, int> cost in OptionCosts.Values)
                {
                    var row = new JSONObject();
                    row["id"] = cost.Key + "c";
                    row["v"] = cost.Value;
                    rows.Add(row);
                }
                foreach (KeyValuePair<string, int> gems in ChapterGems)
                {
                    var row = new JSONObject();
                    row["id"] = gems.Key;
                    row["v"] = gems.Value;
                    rows.Add(row);
                }
                var refill = new JSONObject();
                refill["id"] = "ert";
                refill["v"] = EnergyRefillSeconds;
                rows.Add(refill);
                var looks = new JSONObject();
                looks["id"] = "sscsp";
                looks["v"] = LookTierGems;
                rows.Add(looks);
                var freeSlots = new JSONObject();
                freeSlots["id"] = "ssfree";
                freeSlots["v"] = 3;
                rows.Add(freeSlots);
                payload["generalBalance"] = rows;
            }
        }
    }
}
