// Stands in for the game server's gem exchange, card craft and card volume unlock custom code (part of the
// App42 server stand-in, see App42.cs). The general balance turns the exchange on ("excfe" 1) and names its
// tiles: tile N costs "excgp<N>" gems (the player's "h"; the server's own below where the player's balance has
// none) and gives "exctk<N>" craft tokens of rarity N (1 unless the balance says otherwise; the tokens are the
// rarities in the player's "cdtk", one entry a token, which basicSync answers); the tile then cools down for
// "excd<N>" days (14 unless the balance says otherwise; its end is kept in data["exce"][N], seconds since 1970),
// and basicSync answers each tile's seconds left in "ext<N>" (0 when none; the game's exchange and craft need
// "ext0"). An exchange (exchangeGems "x") is answered with "err" 0, the tile "x" and the tokens given "n"; one
// while the tile cools is refused with "err" 5, one the gems don't cover with 3, a tile with no gems with 1.
// A craft (craftCard "c" the card, "m" 1 with a token of the card's rarity, 2 with the gems of its rarity's tile,
// which cools the tile as an exchange does) adds the card to the player's cards ("colcds"); a card the player
// has is refused with "err" 7, a craft with no token with 8, one with gems as an exchange is, a card the cards
// table doesn't hold with 1.
// A card volume (unlockCardsVolume, "vid" sealed) costs its row's special currency ("sp0".."sp2" of the card
// volume table, Server.Content.cs) from the player's sp0..sp2 and gives a gift copy ("gftcds") of each of its
// cards ("rsl" 1); a volume not for sale ("cbp") or whose price isn't covered is refused ("rsl" 0, nothing taken).
using System.Linq;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        // the tiles' gems, where the player's general balance has no "excgp<N>" row
        static readonly int[] ExchangeGems = { 10, 20 };

        static partial void AnswerExchange(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            if (kind == "getGeneralBalance")
            {
                payload["generalBalance"].Add(BalanceRow("excfe", 1));
                for (int tile = 0; tile < ExchangeGems.Length; tile++) payload["generalBalance"].Add(BalanceRow("excgp" + tile, ExchangeGems[tile]));
                return;
            }
            if (kind == "exchangeGems")
            {
                int tile = p["x"].AsInt;
                int err = ChargeTile(data, tile);
                int tokens = BalanceOr(data, "exctk" + tile, 1);
                if (err == 0) for (int i = 0; i < tokens; i++) Tokens(data).Add(tile);
                payload["err"] = err;
                payload["x"] = tile;
                payload["n"] = err == 0 ? tokens : 0;
            }
            else if (kind == "craftCard")
            {
                int card = p["c"].AsInt, mode = p["m"].AsInt;
                JSONNode row = Table(data, "CardsBalance", "cardsBalance", DefaultCards).Children.FirstOrDefault(c => c["id"].AsInt == card);
                int rarity = row != null && row["rar"].AsInt >= 0 && row["rar"].AsInt < 5 ? row["rar"].AsInt : 0;
                if (!(data["colcds"] is JSONArray cards)) data["colcds"] = cards = new JSONArray();
                int token = Tokens(data).Children.ToList().FindIndex(t => t.AsInt == rarity);
                int err = row == null ? 1 : cards.Children.Any(c => c.AsInt == card) ? 7 : mode == 1 ? (token < 0 ? 8 : 0) : ChargeTile(data, rarity);
                if (err == 0 && mode == 1) Tokens(data).Remove(token);
                if (err == 0) cards.Add(card);
                payload["err"] = err;
                payload["c"] = card;
                payload["m"] = mode;
                payload["colcds"] = cards;
            }
            else if (kind == "unlockCardsVolume")
            {
                int volume = OpenSealed(p)["vid"].AsInt;
                JSONNode row = Table(data, "CardVolumesBalance", "cardVolumesBalance", DefaultCardVolumes)[volume];
                bool paid = row != null && row["cbp"].AsInt == 1 && Enumerable.Range(0, 3).All(i => data["sp" + i].AsInt >= row["sp" + i].AsInt);
                if (paid)
                {
                    for (int i = 0; i < 3; i++) data["sp" + i] = data["sp" + i].AsInt - row["sp" + i].AsInt;
                    if (!(data["gftcds"] is JSONArray copies)) data["gftcds"] = copies = new JSONArray();
                    foreach (JSONNode card in Table(data, "CardsBalance", "cardsBalance", DefaultCards).Children)
                    {
                        if (card["vol"].AsInt == volume) copies.Add(card["id"].AsInt);
                    }
                }
                payload["rsl"] = paid ? 1 : 0;
            }
            else if (kind != "basicSync")
            {
                return;
            }
            // each tile's cooldown, and the account after the call in the basicSync of the same call
            if (kind != "basicSync") FillSync(data, payload);
            if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            for (int tile = 0; tile < 5; tile++)
            {
                payload["ext" + tile] = (int)System.Math.Max(0, (long)data["exce"][tile.ToString()].AsDouble - Now);
                if (ReferenceEquals(syncData, data)) syncPayload["ext" + tile] = payload["ext" + tile];
            }
        }

        /// <summary>Charges a tile's gems and starts its cooldown: the "err" of a tile cooling (5) or gems short (3), else 0.</summary>
        static int ChargeTile(JSONObject data, int tile)
        {
            int gems = BalanceOr(data, "excgp" + tile, tile >= 0 && tile < ExchangeGems.Length ? ExchangeGems[tile] : 0);
            if (gems <= 0) return 1;
            if ((long)data["exce"][tile.ToString()].AsDouble > Now) return 5;
            if (data["h"].AsInt < gems) return 3;
            data["h"] = data["h"].AsInt - gems;
            int days = BalanceOr(data, "excd" + tile, 14);
            data["exce"][tile.ToString()] = Now + days * 86400L;
            return 0;
        }

        /// <summary>The player's craft tokens ("cdtk"): one entry a token, the rarity it crafts.</summary>
        static JSONArray Tokens(JSONObject data)
        {
            if (!(data["cdtk"] is JSONArray tokens)) data["cdtk"] = tokens = new JSONArray();
            return tokens;
        }

        /// <summary>The player's general balance row, or the server's own value where the player has none.</summary>
        static int BalanceOr(JSONObject data, string id, int fallback) => GeneralBalance(data, id) != 0 ? GeneralBalance(data, id) : fallback;

        static JSONArray Table(JSONObject data, string table, string rows, string fallback) =>
            data[table]?[rows] is JSONArray stored ? stored : (JSONArray)JSON.Parse(fallback);

        /// <summary>A general balance row the server hands out: {"id", "v"}.</summary>
        static JSONObject BalanceRow(string id, JSONNode value)
        {
            var row = new JSONObject();
            row["id"] = id;
            row["v"] = value;
            return row;
        }
    }
}
