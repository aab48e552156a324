// Stands in for the game server's card tables (part of the App42 server stand-in, see App42.cs):
// getCardsBalance answers the cards (rows in card id order {"id", "env": environment the card shows, "ant": anthology,
// "eps": story, "epi": the story's asset pack holding the environment, "rev": first game revision,
// "vol": card volume, "rar": rarity, "isv": listed, "mid": the music its view plays, none here}) and getCardVolumesBalance the card volumes (rows by
// volume {"rev", "cbp": sold, "sp0".."sp2": its price in special currency, Server.Exchange.cs}), the player's stored tables (data["CardsBalance"], data["CardVolumesBalance"])
// or else the server's own below: one card of the sample story, whose street environment stands in
// the story's asset pack 1 (Anthology1/assetbundlestory0assetpack1). A new player owns that card
// (the card ids basicSync answers in "colcds").
// A card broken (breakCard, its id "cid" sealed) takes one copy of it from "colcds" and credits the special
// currency sp0 with the break's value for the card's rarity (general balance row "cbtosp", one value per rarity 0
// to 4, the player's stored row or the server's own, which getGeneralBalance hands out): "rsl" 1 and "brsl" the
// special currencies it gave (sp0, sp1, sp2); a card the player has no copy of is refused ("rsl" 0). A card
// made a gift card (upgradeToGiftCard, "cid" sealed) uses one upgrade credit of the card's rarity (the rarities
// in "upgcds", one entry a credit, as a paid web store leaves them) and adds one gift copy of the card to
// "gftcds" ("rsl" 1); with no credit nothing changes ("rsl" 0). Both answer in the basicSync of the same call.
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        const string DefaultCards = "[{\"id\":0,\"env\":\"envStreet\",\"ant\":0,\"eps\":0,\"epi\":1,\"rev\":0,\"vol\":0,\"rar\":0,\"isv\":1,\"mid\":\"\"}]";
        const string DefaultCardVolumes = "[{\"rev\":0,\"cbp\":1,\"sp0\":10}]";

        static partial void AnswerContent(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            if (kind == "getCardsBalance" && payload["cardsBalance"] == null)
            {
                payload["cardsBalance"] = JSON.Parse(DefaultCards);
            }
            else if (kind == "getCardVolumesBalance" && payload["cardVolumesBalance"] == null)
            {
                payload["cardVolumesBalance"] = JSON.Parse(DefaultCardVolumes);
            }
            else if (kind == "basicSync" && data["colcds"] == null)
            {
                data["colcds"] = payload["colcds"] = JSON.Parse("[0]");
            }
            else if (kind == "getGeneralBalance")
            {
                // the break's values, after the rows kept for the player (a new list: the stored one stays as it is)
                var rows = new JSONArray();
                for (int i = 0; payload["generalBalance"] != null && i < payload["generalBalance"].Count; i++) rows.Add(payload["generalBalance"][i]);
                rows.Add(BalanceRow("cbtosp", CardBreakValues));
                payload["generalBalance"] = rows;
            }
            else if (kind == "breakCard")
            {
                int card = OpenSealed(p)["cid"].AsInt;
                if (!(data["colcds"] is JSONArray cards)) cards = new JSONArray();
                int copy = IndexOf(cards, card);
                payload["rsl"] = copy >= 0 ? 1 : 0;
                if (copy >= 0)
                {
                    string[] values = ((string)StoredGeneralBalance(data, "cbtosp") ?? CardBreakValues).Split(',');
                    int rarity = CardRarity(data, card);
                    int sp = rarity >= 0 && rarity < values.Length ? int.Parse(values[rarity]) : 1;
                    cards.Remove(copy);
                    data["sp0"] = data["sp0"].AsInt + sp;
                    payload["brsl"] = JSON.Parse("[" + sp + ",0,0]");
                }
                if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            }
            else if (kind == "upgradeToGiftCard")
            {
                int card = OpenSealed(p)["cid"].AsInt;
                if (!(data["upgcds"] is JSONArray credits)) credits = new JSONArray();
                int credit = IndexOf(credits, CardRarity(data, card));
                payload["rsl"] = credit >= 0 ? 1 : 0;
                if (credit >= 0)
                {
                    credits.Remove(credit);
                    if (!(data["gftcds"] is JSONArray copies)) data["gftcds"] = copies = new JSONArray();
                    copies.Add(card);
                }
                if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            }
        }

        // The special currency a card's break gives, by the card's rarity (0 to 4).
        const string CardBreakValues = "5,10,20,40,80";

        /// <summary>The rarity of a card of the card tables (the player's stored ones or the server's own), or -1.</summary>
        static int CardRarity(JSONObject data, int card)
        {
            JSONNode stored = data["CardsBalance"]?["cardsBalance"];
            foreach (JSONNode row in (stored != null && stored.IsArray ? stored : JSON.Parse(DefaultCards)).Children)
            {
                if (row["id"].AsInt == card) return row["rar"].AsInt;
            }
            return -1;
        }

        static int IndexOf(JSONArray list, int value)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].AsInt == value) return i;
            }
            return -1;
        }
    }
}
