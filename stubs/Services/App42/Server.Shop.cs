// Stands in for the game server's shop custom code (part of the App42 server stand-in, see App42.cs):
// the purchasing catalogue, the live offers, the player's passes and offers, and the validation of the
// store receipts the game sends. As in the other parts, a balance the player's stored data holds under
// the name of its get request wins (data["PurchasingBalance"]["purchasingBalance"] rows {"pid", "t"
// product type 0 consumable / 1 non-consumable / 2 subscription, "h" hard currency, "e" energy, "o" 1 =
// special offer, "a" 1 = sold in the shop, "d" 1 = shown also while a special offer runs, "i" rank, "s" sale percent, "u"/"uen" web shop link,
// "dp" USD price, "dpr" RUB price}; data["LiveOffers"]["lo"]; data["NpcSkinShopBalance"]["npcSkinShopBalance"], the lounge
// shop's rows over the content's look tables, none by default); otherwise the server's tables below. The
// general balance's row "gpsku" names the passes' products (sku + pass type, e.g. gamepass0), its row
// "cusku" the card upgrades' (sku + card rarity, e.g. cardupgrade0), its row "cvsku" the card volumes' (sku + volume,
// e.g. cardvolume0).
// A receipt is granted once, and only for an order the store stand-in was paid for (StoreController.Paid):
// its transaction id is remembered in data["receipts"], the product's
// hard currency and energy are added to the player's counters (h, e, the keys basicSync answers them
// with) and a pass product starts or extends the player's pass (data["passes"][passType] = end, ms
// since 1970). A look of the lounge (unlockNpcSkin, its shop index sealed as "sind") costs the gems of its
// tier in the server's tables (LookTiers, as the lounge tables of the content give them, and the gems per
// tier, which the general balance hands out as row "sscsp", tiers 0 to 4), taken from the player's gems
// (sp0) when they cover it, or is refused ("rsl" 0, nothing taken); so is a look the server doesn't know. A look
// bought is the player's (its shop index kept in "ulsk", which basicSync answers) and is not charged again.
// A look asked for as bought in the store ("pm" 1) is refused too: the server sells none of its looks there,
// so no store payment can show for one.
using System;
using System.Linq;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        const string DefaultPurchasingBalance = "[" +
            "{\"pid\":\"offer_starter\",\"t\":0,\"h\":50,\"e\":10,\"o\":1,\"a\":1,\"d\":1,\"i\":0,\"s\":50,\"u\":\"https://shop.example/offer_starter\",\"dp\":\"2.99\",\"dpr\":\"249\"}," +
            "{\"pid\":\"diamonds_small\",\"t\":0,\"h\":20,\"a\":1,\"d\":0,\"i\":1,\"u\":\"https://shop.example/diamonds_small\",\"dp\":\"0.99\",\"dpr\":\"79\"}," +
            "{\"pid\":\"diamonds_large\",\"t\":0,\"h\":100,\"a\":1,\"d\":1,\"i\":2,\"s\":20,\"u\":\"https://shop.example/diamonds_large\",\"dp\":\"4.99\",\"dpr\":\"399\"}," +
            "{\"pid\":\"energy_small\",\"t\":0,\"e\":10,\"a\":1,\"d\":1,\"i\":3,\"u\":\"https://shop.example/energy_small\",\"dp\":\"1.99\",\"dpr\":\"149\"}," +
            "{\"pid\":\"sails_remove_ads\",\"t\":1,\"a\":0,\"i\":10,\"u\":\"https://shop.example/sails_remove_ads\",\"dp\":\"3.99\",\"dpr\":\"299\"}," +
            // the passes' products, named as the game looks a pass up: the "gpsku" row + pass type (the premium
            // pass's one-off purchase with a letter after it, which the game strips, PassProductInfo.StripSkuSuffix)
            "{\"pid\":\"gamepass0\",\"t\":2,\"a\":0,\"i\":11,\"u\":\"https://shop.example/gamepass\",\"dp\":\"9.99\",\"dpr\":\"799\"}," +
            "{\"pid\":\"gamepass0a\",\"t\":0,\"a\":0,\"i\":12,\"u\":\"https://shop.example/gamepass\",\"dp\":\"9.99\",\"dpr\":\"799\"}," +
            "{\"pid\":\"gamepass1\",\"t\":2,\"a\":0,\"i\":14,\"u\":\"https://shop.example/goldpass\",\"dp\":\"19.99\",\"dpr\":\"1599\"}," +
            // a card's upgrade to a gift card, one product per rarity of the card tables: the "cusku" row + rarity
            "{\"pid\":\"cardupgrade0\",\"t\":0,\"a\":0,\"i\":15,\"u\":\"https://shop.example/cardupgrade0\",\"dp\":\"0.99\",\"dpr\":\"79\"}," +
            "{\"pid\":\"cardupgrade1\",\"t\":0,\"a\":0,\"i\":16,\"u\":\"https://shop.example/cardupgrade1\",\"dp\":\"1.99\",\"dpr\":\"149\"}," +
            "{\"pid\":\"cardupgrade2\",\"t\":0,\"a\":0,\"i\":17,\"u\":\"https://shop.example/cardupgrade2\",\"dp\":\"2.99\",\"dpr\":\"249\"}," +
            "{\"pid\":\"cardupgrade3\",\"t\":0,\"a\":0,\"i\":18,\"u\":\"https://shop.example/cardupgrade3\",\"dp\":\"4.99\",\"dpr\":\"399\"}," +
            "{\"pid\":\"cardupgrade4\",\"t\":0,\"a\":0,\"i\":19,\"u\":\"https://shop.example/cardupgrade4\",\"dp\":\"9.99\",\"dpr\":\"799\"}," +
            // the card volumes' products, named as the game looks a volume up: the "cvsku" row + volume
            "{\"pid\":\"cardvolume0\",\"t\":0,\"a\":0,\"i\":20,\"u\":\"https://shop.example/cardvolume0\",\"dp\":\"1.99\",\"dpr\":\"149\"}]";

        // The passes the server sells: a purchase of either sku runs the pass for "days"; while it runs
        // the player gets "choices", "discount" and "undos" (the choices and undos left as they are used), refilled every "refillHours".
        const string DefaultPasses = "[" +
            "{\"passType\":0,\"skuAuto\":\"gamepass0\",\"skuManual\":\"gamepass0a\",\"days\":30,\"choices\":3,\"discount\":20,\"undos\":5,\"refillHours\":24,\"minRevision\":0}]";

        // Timed offers: each runs "durationSeconds" from the moment the server first hands it to the player.
        const string DefaultLiveOffers = "[" +
            "{\"liveOfferId\":\"lo_gamepass\",\"offerType\":0,\"iapSku\":\"gamepass0\",\"assetIndex\":0,\"placement\":\"lobby\",\"priority\":1," +
            "\"requirePayer\":0,\"requireFreeloader\":0,\"minDaysFromInstall\":0,\"minCompletedChapters\":0,\"minTimeBetweenOffers\":0," +
            "\"showIfAnySkuPurchased\":\"\",\"hideIfAnySkuPurchased\":\"gamepass0\",\"showIfAllEventsHit\":\"\",\"onSuccessEvent\":\"\"," +
            "\"durationSeconds\":259200,\"discount\":30,\"discount2\":50,\"showTimer\":1}]";

        static partial void AnswerShop(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            if (kind == "getPurchasingBalance" && payload["purchasingBalance"] == null)
            {
                payload["purchasingBalance"] = Catalogue(data);
            }
            else if (kind == "getGeneralBalance")
            {
                // the passes', the card upgrades' and the card volumes' skus, after the rows kept for the player
                payload["generalBalance"].Add(BalanceRow("gpsku", "gamepass"));
                payload["generalBalance"].Add(BalanceRow("cusku", "cardupgrade"));
                payload["generalBalance"].Add(BalanceRow("cvsku", "cardvolume"));
            }
            else if (kind == "getNpcSkinShopBalance" && payload["npcSkinShopBalance"] == null)
            {
                // the lounge shop's own rows over the content's look tables: none unless stored
                payload["npcSkinShopBalance"] = new JSONArray();
            }
            else if (kind == "getLiveOffers" && payload["lo"] == null)
            {
                payload["lo"] = LiveOffers(data, now);
            }
            else if (kind == "basicSync")
            {
                shopSyncData = data;
                shopSyncPayload = payload;
                if (payload["apb"] == null) payload["apb"] = Passes(data, now);
                if (payload["off"] == null) payload["off"] = SpecialOffers(data);
                if (payload["iaps"] == null) payload["iaps"] = BoughtProducts(data);
            }
            else if (kind == "processTransaction")
            {
                bool granted = ValidateReceipt(data, p, now);
                payload["rsl"] = granted ? 1 : 0;
                if (granted && ReferenceEquals(shopSyncData, data))
                {
                    // the basicSync the game sends first in the same call answers the account after the grant
                    shopSyncPayload["h"] = data["h"].AsInt;
                    shopSyncPayload["e"] = data["e"].AsInt;
                    shopSyncPayload["apb"] = Passes(data, now);
                    shopSyncPayload["off"] = SpecialOffers(data);
                    shopSyncPayload["iaps"] = BoughtProducts(data);
                }
            }
            else if (kind == "unlockNpcSkin")
            {
                JSONObject look = OpenSealed(p);
                int index = look["sind"].AsInt;
                bool sold = LookTiers.TryGetValue(index, out int tier) && look["pm"].AsInt != 1;
                // the looks bought are kept where basicSync answers them ("ulsk"); one owned already is not charged again
                bool owned = data["ulsk"].Children.Any(id => id.AsInt == index);
                int price = sold && !owned ? int.Parse(LookTierGems.Split(',')[tier]) : 0;
                bool paid = sold && data["sp0"].AsInt >= price;
                if (paid && !owned)
                {
                    data["sp0"] = data["sp0"].AsInt - price;
                    if (data["ulsk"] == null) data["ulsk"] = new JSONArray();
                    data["ulsk"].Add(index);
                }
                payload["rsl"] = paid ? 1 : 0;
                if (paid && ReferenceEquals(shopSyncData, data))
                {
                    shopSyncPayload["sp0"] = data["sp0"].AsInt;
                    shopSyncPayload["ulsk"] = data["ulsk"];
                }
            }
        }

        const string LookTierGems = "10,20,500,40,50";

        // The looks the server sells for gems: shop index -> look tier (cal's and dan's looks of story 1).
        static readonly System.Collections.Generic.Dictionary<int, int> LookTiers = new System.Collections.Generic.Dictionary<int, int> { [10] = 2, [11] = 1 };

        // The latest basicSync answer and the stored data of its call (each call loads the data anew).
        static JSONObject shopSyncData, shopSyncPayload;

        static JSONArray Catalogue(JSONObject data)
        {
            JSONNode stored = data["PurchasingBalance"]?["purchasingBalance"];
            return stored != null && stored.IsArray ? stored.AsArray : (JSONArray)JSON.Parse(DefaultPurchasingBalance);
        }

        static JSONNode CatalogueRow(JSONObject data, string productId)
        {
            foreach (JSONNode row in Catalogue(data).Children)
            {
                if ((string)row["pid"] == productId) return row;
            }
            return null;
        }

        /// <summary>
        /// A store receipt as the game sends it: the store's receipt fields (Store, TransactionID,
        /// ProductId) plus "productId", the product the game asks to be granted. Valid when it names a
        /// store and a transaction the store was paid for, its product is the one asked for and in the
        /// catalogue, and the transaction was not granted before.
        /// </summary>
        static bool ValidateReceipt(JSONObject data, JSONObject p, long now)
        {
            string store = p["Store"], transaction = p["TransactionID"], product = p["productId"];
            if (string.IsNullOrEmpty(store) || string.IsNullOrEmpty(transaction) || string.IsNullOrEmpty(product)
                || (string)p["ProductId"] != product || !UnityEngine.Purchasing.StoreController.Paid(transaction, product))
            {
                return false;
            }
            JSONNode row = CatalogueRow(data, product);
            if (row == null) return false;
            if (data["receipts"] == null || !data["receipts"].IsArray) data["receipts"] = new JSONArray();
            foreach (JSONNode seen in data["receipts"].Children)
            {
                if ((string)seen["tid"] == transaction) return false;
            }
            var receipt = new JSONObject();
            receipt["tid"] = transaction;
            receipt["pid"] = product;
            receipt["store"] = store;
            receipt["at"] = now;
            data["receipts"].Add(receipt);

            data["h"] = data["h"].AsInt + row["h"].AsInt;
            data["e"] = data["e"].AsInt + row["e"].AsInt;
            foreach (JSONNode pass in ((JSONArray)JSON.Parse(DefaultPasses)).Children)
            {
                if ((string)pass["skuAuto"] != product && (string)pass["skuManual"] != product) continue;
                if (data["passes"] == null || !data["passes"].IsObject) data["passes"] = new JSONObject();
                string key = pass["passType"].AsInt.ToString();
                long from = Math.Max(now, (long)data["passes"][key].AsDouble);
                data["passes"][key] = (double)(from + pass["days"].AsInt * 86400000L);
            }
            return true;
        }

        /// <summary>
        /// The pass table ("apb"): the passes the player has had (the game reads a pass it finds there as
        /// bought, PassThumbnail.UpdateComponents), with the time left on each.
        /// </summary>
        static JSONArray Passes(JSONObject data, long now)
        {
            var rows = new JSONArray();
            foreach (JSONNode pass in ((JSONArray)JSON.Parse(DefaultPasses)).Children)
            {
                if (data["passes"] == null || !data["passes"].IsObject || data["passes"][pass["passType"].AsInt.ToString()] == null) continue;
                long left = Math.Max(0, (long)data["passes"][pass["passType"].AsInt.ToString()].AsDouble - now);
                var row = new JSONObject();
                row["passType"] = pass["passType"].AsInt;
                row["skuAuto"] = (string)pass["skuAuto"];
                row["skuManual"] = (string)pass["skuManual"];
                row["minRevision"] = pass["minRevision"].AsInt;
                // a pass bought as a subscription runs on the auto timer
                row["msUntilExpireAuto"] = left.ToString();
                row["msUntilExpireManual"] = "0";
                row["choices"] = Math.Max(0, pass["choices"].AsInt - PassUsed(data, "gpfc", now));
                row["discount"] = pass["discount"].AsInt;
                row["undos"] = Math.Max(0, pass["undos"].AsInt - PassUsed(data, "gpud", now));
                long refill = pass["refillHours"].AsInt * 3600000L;
                row["msUntilRefill"] = (left > 0 ? refill - (now % refill) : 0).ToString();
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>The refill of the game pass now: periods of the pass's refill hours since 1970, as msUntilRefill counts them.</summary>
        static long PassRefill(long now) => now / (JSON.Parse(DefaultPasses)[0]["refillHours"].AsInt * 3600000L);

        /// <summary>
        /// What the player used of a game pass's allowance since its last refill: data[allowance] {"r": the refill
        /// (PassRefill), "n": used}; "gpfc" the free choices, "gpud" the undos.
        /// </summary>
        static int PassUsed(JSONObject data, string allowance, long now)
        {
            return data[allowance]["r"] != null && (long)data[allowance]["r"].AsDouble == PassRefill(now) ? data[allowance]["n"].AsInt : 0;
        }

        /// <summary>One of a game pass's allowance used (premiumChoice, undoPremiumChoice), or given back (count -1).</summary>
        static void UsePass(JSONObject data, string allowance, long now, int count)
        {
            int used = Math.Max(0, PassUsed(data, allowance, now) + count);
            data[allowance]["r"] = PassRefill(now);
            data[allowance]["n"] = used;
        }

        /// <summary>The special offers ("off") the player may still buy: catalogue offers not yet bought.</summary>
        static JSONArray SpecialOffers(JSONObject data)
        {
            var rows = new JSONArray();
            foreach (JSONNode product in Catalogue(data).Children)
            {
                if (product["o"].AsInt != 1 || Bought(data, product["pid"])) continue;
                var row = new JSONObject();
                row["pid"] = (string)product["pid"];
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>The products the player bought ("iaps"), each once.</summary>
        static JSONArray BoughtProducts(JSONObject data)
        {
            var rows = new JSONArray();
            var seen = new System.Collections.Generic.HashSet<string>();
            if (data["receipts"] != null && data["receipts"].IsArray)
            {
                foreach (JSONNode receipt in data["receipts"].Children)
                {
                    if (seen.Add(receipt["pid"])) rows.Add((string)receipt["pid"]);
                }
            }
            return rows;
        }

        static bool Bought(JSONObject data, string productId)
        {
            if (data["receipts"] == null || !data["receipts"].IsArray) return false;
            foreach (JSONNode seen in data["receipts"].Children)
            {
                if ((string)seen["pid"] == productId) return true;
            }
            return false;
        }

        /// <summary>The live offers ("lo"), each with the seconds left until its end for this player.</summary>
        static JSONArray LiveOffers(JSONObject data, long now)
        {
            if (data["offerEnds"] == null || !data["offerEnds"].IsObject) data["offerEnds"] = new JSONObject();
            var rows = new JSONArray();
            foreach (JSONNode offer in ((JSONArray)JSON.Parse(DefaultLiveOffers)).Children)
            {
                string id = offer["liveOfferId"];
                if (data["offerEnds"][id] == null) data["offerEnds"][id] = (double)(now + offer["durationSeconds"].AsInt * 1000L);
                long left = Math.Max(0, (long)data["offerEnds"][id].AsDouble - now);
                var row = offer.AsObject;
                row.Remove("durationSeconds");
                row["endsInSeconds"] = (int)(left / 1000);
                row["startsInSeconds"] = 0;
                rows.Add(row);
            }
            return rows;
        }
    }
}
