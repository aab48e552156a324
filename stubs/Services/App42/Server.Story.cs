// Stands in for the game server's chapter custom code (part of the App42 server stand-in, see App42.cs):
// startPlayChapter hands out the key the chapter's ink was encrypted with ("sk"), looked up by the
// story and chapter the game sealed under the server's public key ("spld": sind, cind), or an empty key
// for a chapter it has none for, and charges a tea ("e") for it but for the chapters free by the lobby's
// rules (chapter 0 of every fifth story, a chapter started before, which getStartedChapters answers, or any
// while a free-tea event, or a free-story event of the story, runs), answering the tea left in "rsl", or
// minus the tea missing (nothing is charged then); premiumChoice
// charges the player's hard currency ("h", the counter basicSync answers) the price of the picked
// option (the ids sealed in "spld" cid), with a game pass running nothing while the pass has free choices
// left (one is used) unless the player spends gems with the pass ("gpsfhs" 1), else the pass's discounted
// price, and answers the gems charged in "rsl" and the pass's free choice used (1) in "rsl2", or minus the gems
// missing when the player has too few (nothing is charged then), and the choice's undo key in "rsl3";
// the basicSync sent with each answers the balance after the charge; undoPremiumChoice, for a player with a
// pass running (data["passes"], Server.Shop.cs) and an undo of it left, uses one and gives the last choice's gems
// and free choice back and answers its key; storyChapterComplete credits a chapter's first clear with the gems of
// its general balance row (facr for a milestone chapter, hcfc for another), a replay with the row "" (none for a
// milestone chapter), as the reward scene grants them. The prices and the chapters' gems are the server's own
// table, which its general balance also hands out (getGeneralBalance rows {"id": cost name + "c",
// "v": gems}), so the game shows the price it is charged; the lounge's look prices (Server.Shop.cs) follow them.
// The general balance also gives every player three free save slots ("ssfree"), the tea's refill time
// ("ert", Server.Sync.cs); the row "" (a replay's gems) is also the limit of two friends the game reads by that blank key.
using System.Collections.Generic;
using System.Linq;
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

        // The gems of a chapter's clear, by general balance row, where the player's stored balance has none: a first
        // clear's, and a replay's under the blank key "", which the game also reads as the friends limit (and as the
        // response cache's switch and the wheel's guaranteed-card hint), so it is the least that allows friends and is
        // not 1 (two readers test the blank key for 1).
        static readonly Dictionary<string, int> ChapterGems = new Dictionary<string, int> { ["facr"] = 3, ["hcfc"] = 2, [""] = 2 };

        /// <summary>
        /// Whether a live event of that kind (eventType 1 free tea, 3 free story: the stories its extraData lists)
        /// runs now, as the game reads its timing: begun or beginning within a minute, and not ended.
        /// </summary>
        static bool LiveEventRuns(JSONObject data, int kind, int story)
        {
            foreach (JSONNode row in LiveEvents(data).Children)
            {
                if (row["eventType"].AsInt == kind && row["startsInSeconds"].AsInt <= 60 && row["endsInSeconds"].AsInt > 0
                    && (story < 0 || ("," + (string)row["extraData"] + ",").Contains("," + story + ","))) return true;
            }
            return false;
        }

        /// <summary>The row of the pass table (Passes, Server.Shop.cs) of a pass the player has running, or null.</summary>
        static JSONNode RunningPass(JSONObject data, long now) =>
            Passes(data, now).Children.FirstOrDefault(row => long.Parse(row["msUntilExpireAuto"]) > 0);

        /// <summary>
        /// Keeps the undo of the premium choice just taken (its ids, the gems charged and, for one of the pass's free
        /// choices, the pass's refill it was used in) under a new key.
        /// </summary>
        static string KeepUndo(JSONObject data, JSONNode ids, int price, bool freeChoice, long now)
        {
            var undo = new JSONObject();
            undo["key"] = System.Guid.NewGuid().ToString("N");
            undo["cid"] = ids;
            undo["h"] = price;
            if (freeChoice) undo["gpfc"] = PassRefill(now);
            data["undo"] = undo;
            return undo["key"];
        }

        static partial void AnswerStory(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            if (kind == "startPlayChapter")
            {
                // "sind" carries the save slot above the story index (slot * 1000000 + story)
                JSONObject sealedPart = OpenSealed(p);
                int story = sealedPart["sind"].AsInt % 1000000, chapter = sealedPart["cind"].AsInt;
                ChapterKeys.TryGetValue(story + "/" + chapter, out string key);
                payload["sk"] = key ?? "";
                // a chapter's start costs a tea unless it is free by the lobby's rule (Account.IsSpecialKeyStored:
                // chapter 0 of every fifth story, or a chapter started before, which getStartedChapters answers)
                // or a free-tea event, or a free-story event of the story, runs; the tea left, or minus the tea
                // missing (nothing is charged then), as the basicSync of the same call answers it; a chapter started,
                // free or paid, is kept once
                string started = "s" + sealedPart["sind"].AsInt + "c" + chapter;
                if (data["StartedChapters"]["sc"] == null) data["StartedChapters"]["sc"] = new JSONArray();
                bool before = data["StartedChapters"]["sc"].Children.Any(c => (string)c == started);
                bool free = chapter == 0 && story % 5 == 0 || before || LiveEventRuns(data, 1, -1) || LiveEventRuns(data, 3, story);
                int left = data["e"].AsInt - (free ? 0 : 1);
                if (left >= 0) data["e"] = left;
                if (left >= 0 && !before) data["StartedChapters"]["sc"].Add(started);
                RefillEnergy(data);
                payload["rsl"] = left;
                if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            }
            else if (kind == "premiumChoice")
            {
                int price = 0, discounted = 0;
                long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                JSONNode pass = RunningPass(data, now);
                JSONNode ids = OpenSealed(p)["cid"];
                for (int i = 0; ids != null && i < ids.Count; i++)
                {
                    if (!OptionCosts.TryGetValue((string)ids[i], out KeyValuePair<string, int> cost)) continue;
                    price += cost.Value;
                    // each option discounted and cut to whole gems, as the choice shows its price (ChoicePremiumManager.UpdateParams)
                    if (pass != null) discounted += (int)(cost.Value * (1f - pass["discount"].AsInt / 100f));
                }
                // with a game pass running, a paid choice is one of the pass's free choices while some are left,
                // unless the player spends gems with the pass ("gpsfhs" 1); otherwise it costs the pass's discounted price
                bool freeChoice = pass != null && price > 0 && pass["choices"].AsInt > 0 && p["gpsfhs"].AsInt != 1;
                if (pass != null) price = freeChoice ? 0 : discounted;
                int left = data["h"].AsInt - price;
                if (left >= 0) data["h"] = left;
                if (left >= 0 && freeChoice) UsePass(data, "gpfc", now, 1);
                // the basicSync the game sends first in the same call answers the balance (and the free choices left) after the charge
                if (left >= 0 && ReferenceEquals(shopSyncData, data)) shopSyncPayload["h"] = left;
                if (left >= 0 && freeChoice && ReferenceEquals(shopSyncData, data)) shopSyncPayload["apb"] = Passes(data, now);
                // a choice taken answers its costs as the game keeps them for its undo (StorySaveData.CommitSnapUndo): the gems
                // charged, and the pass's free choice it used; a refused one the gems missing, as a negative
                payload["rsl"] = left >= 0 ? price : left;
                payload["rsl2"] = left >= 0 && freeChoice ? 1 : 0;
                // the undo key of a choice taken: its undo (undoPremiumChoice) answers the same key and gives the costs back
                payload["rsl3"] = left >= 0 ? KeepUndo(data, ids, price, freeChoice, now) : "";
            }
            else if (kind == "undoPremiumChoice")
            {
                // the last premium choice taken is undone for a player with a pass and an undo of it left (one is used):
                // its gems and the pass's free choice it used (within the same refill) back, in the basicSync of the
                // same call too, and its key, under which the game keeps the place before the choice; none left, no key
                JSONNode undo = data["undo"];
                long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                JSONNode pass = RunningPass(data, now);
                payload["rsl3"] = "";
                if (undo == null || pass == null || pass["undos"].AsInt <= 0 || undo["cid"].ToString() != OpenSealed(p)["cid"].ToString()) return;
                data["h"] = data["h"].AsInt + undo["h"].AsInt;
                if (undo["gpfc"] != null && (long)undo["gpfc"].AsDouble == PassRefill(now)) UsePass(data, "gpfc", now, -1);
                UsePass(data, "gpud", now, 1);
                if (ReferenceEquals(shopSyncData, data)) shopSyncPayload["h"] = data["h"].AsInt;
                if (ReferenceEquals(shopSyncData, data)) shopSyncPayload["apb"] = Passes(data, now);
                payload["rsl3"] = (string)undo["key"];
                data.Remove("undo");
            }
            else if (kind == "storyChapterComplete")
            {
                // a chapter's clear credits the gems of its balance row, as the reward scene grants them: a first clear
                // "facr" for a milestone chapter (chapter 0 of every fifth story), "hcfc" for another; a replay the blank
                // key's, none for a milestone chapter
                JSONObject sealedPart = OpenSealed(p);
                int story = sealedPart["sind"].AsInt % 1000000, chapter = sealedPart["cind"].AsInt;
                if (data["cleared"] == null) data["cleared"] = new JSONObject();
                bool milestone = chapter == 0 && story % 5 == 0, replay = data["cleared"][story + "/" + chapter] != null;
                if (replay && milestone) return;
                data["cleared"][story + "/" + chapter] = 1;
                string row = replay ? "" : milestone ? "facr" : "hcfc";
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
