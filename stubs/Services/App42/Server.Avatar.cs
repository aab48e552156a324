// Stands in for the game server's wheel-of-fortune and avatar-collection custom code (part of the
// App42 server stand-in, see App42.cs). The server's balances are the player's stored data under the
// name of the get request that serves them (App42.cs answers "getXxx" from data["Xxx"]):
// data["DropChancesBalance"]["dropChancesBalance"] rows {"it": reward name, "dc", "dcx", "dcx3": chance
// in percent plain / doubled odds / doubled odds when coddsm >= 3, "a": amount}, the server's default
// table below when none is stored; data["CardsBalance"]["cardsBalance"] rows {"id", "rar"};
// data["GeneralBalance"]["generalBalance"] rows {"id", "v"} (the doubled odds' rows wofcoic, wofdcoi, coddsm
// are the server's own where the player's has none, and getGeneralBalance hands them out). The player's counters are kept under the
// keys basicSync answers them with (h, e, sp0..sp2, spns, dospns, colcds).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        // The private half of the key pair whose public half the game encrypts "spld" under (StringTable).
        const string SpinPayloadKey = "<RSAKeyValue><Modulus>2ybiruBjXcyJznVkhsnOw/I/0cLm1UWs1WNo8DLz1fPWdeMSbDLsDEl3LAbdIgxjxbA3SF/rGKvMO3urfsNa5dG946n30rBjwrfeyu49B2sR+L+ABZVVnqmSPtsdtrUpypelZ/5schzH3598ywONk3UrBKqEhiCWbOpO2NNg1lmSfcWt+0zlO3R+eGFbOHMCc5lyFFaDl+l/sZvmogxPXZVOfZGq7aUBanOVo8Gp5gkwqNdjpKabeu1VhBKelxgiYekrhiw2V6uG0q3fGG1ZWMM5u7+BiVqlaultf3Ux1bmZvHOAce7lRDD/qIfaz9Tl3uJv7xyvE9EuYxSWg6eexw==</Modulus><Exponent>AQAB</Exponent><P>76dZ3NUj5EuPamoQm4fzLqbxbR6H2xkv99EA73zW8avwI5tiFlUJP9UQ4dCZGRVljliUy1xr7x54Ke0FXN790L7z0Le8UNVESHQij0WyPhsWlH+hyng4WQDqw9fuKkRxJr72ZqXyCBYxfvFrSyOdMWK/CDdzxBRuPcvY/h8XWBE=</P><Q>6hmMJims37tZ3gKL/WOwxhY9a3GbxBWrtmqPA/euKiuhvXNhibj1jU6GmBObJMFhb0wwl1NqbM3kmYcf44OSrkpBhQNPuak4ByQ0szm0stCGgiKzhssRzUKpSvH4IDBZswAjfaqcMvdzMZhfgMADNMRlj9bpj/ukpBanZ2T2oVc=</Q><DP>Cwovho++/oZIjgNiznddyXlhR8CPS5WGcykKnP2oPSvJfSpsQ1EZgvpCs9RTKSemLP+BoziXtEU4Dd5gT93p3VLekm/UWfjpE1leOjFgu6Gt0ZtrjZMqLVdweSMaUpIikEFdwm7EjoDPOOTQJ371f8/nsu4zBAZY6bnZPiOahLE=</DP><DQ>fAnfVZU9cSqO+nB1BmTdFIhSMOz4cNResIATmTGSSevmfkB1jQjAqwfRjyDMUpRYcSV4laXwPQh3ONX9EorznH/h6X2Qr7o24qnPdqt70EdnDesfHqvYmd7ZXsmJBF06GftX0s0kiGjO05d9+vVCfaIWgjmIde8LFJqgRsubVm8=</DQ><InverseQ>rN/tGvIfYcw8DvnHraDdrHKFC46TwY7o843dFX64HOzfHETFPXf2ecRQ9Vp8fiB9EPTix/l2uDfgcMtPOkwjflxZJnEqUr0pJM6d9Wgj5O5CNyRvsafPG3wlUdWXRacZVVKTUjuKDGbLU/ccGjsQ/57PnzOkbRBpsHiUnS8iufw=</InverseQ><D>CKAJKpTOPwd+d6ULJdA/gQVsbuxa0BNZRV9k5pSQIDWOlT6F9Rgz+MUoxDoo7d7K9nbZq3w1m9ehxsg2lwXynTpEskx4N89AEzklXZtEGkyj0m8cXMaPLhrCahLkTSfoKH8QwCe1S5sdCrdo3pyZ2oSGrZJV0OmWF1yevyM38SJWtP2glHtWMI6Mu/3XH9VuVrrvUSf88V2H3DuFgJ83meinSpsgC8QA1AvJqR+pxxf15g0crdtHBRdk3ZecA46Vu+H9Yhc2t+oxzuv7EdK8vWmo1qaP69IDucqUWv+a1P0l3+oXnlYC8k6nYTBTrAbiQpsIKgzzShHCn7TgEM89QQ==</D></RSAKeyValue>";

        const string DefaultDropChances = "[" +
            "{\"it\":\"wofResourcesGems\",\"dc\":10,\"dcx\":8,\"dcx3\":6,\"a\":5}," +
            "{\"it\":\"wofResourcesTea\",\"dc\":20,\"dcx\":16,\"dcx3\":12,\"a\":10}," +
            "{\"it\":\"wofResourcesSp0\",\"dc\":15,\"dcx\":12,\"dcx3\":10,\"a\":3}," +
            "{\"it\":\"wofResourcesSp1\",\"dc\":15,\"dcx\":12,\"dcx3\":10,\"a\":3}," +
            "{\"it\":\"wofResourcesSp2\",\"dc\":15,\"dcx\":12,\"dcx3\":10,\"a\":3}," +
            "{\"it\":\"wofResourcesCard0\",\"dc\":13,\"dcx\":20,\"dcx3\":24,\"a\":1}," +
            "{\"it\":\"wofResourcesCard1\",\"dc\":7,\"dcx\":11,\"dcx3\":15,\"a\":1}," +
            "{\"it\":\"wofResourcesCard2\",\"dc\":3.5,\"dcx\":6,\"dcx3\":8,\"a\":1}," +
            "{\"it\":\"wofResourcesCard3\",\"dc\":1.2,\"dcx\":3,\"dcx3\":4,\"a\":1}," +
            "{\"it\":\"wofResourcesCard4\",\"dc\":0.3,\"dcx\":1,\"dcx3\":1,\"a\":1}]";

        // The wheel's rewards in the game's order (WheelOfFortuneReward) and the counter each one adds to.
        static readonly string[] WheelRewards = { "wofResourcesGems", "wofResourcesTea", "wofResourcesSp0", "wofResourcesSp1", "wofResourcesSp2",
            "wofResourcesCard0", "wofResourcesCard1", "wofResourcesCard2", "wofResourcesCard3", "wofResourcesCard4" };
        static readonly string[] WheelCounters = { "h", "e", "sp0", "sp1", "sp2" };

        // The doubled odds, where the player's stored general balance has no row: their gems ("wofcoic"), the
        // spins they cover ("wofdcoi") and the odds multiplier ("coddsm", 3 or more draws from "dcx3").
        static readonly Dictionary<string, int> WheelBalance = new Dictionary<string, int> { ["wofcoic"] = 10, ["wofdcoi"] = 1, ["coddsm"] = 2 };

        static partial void AnswerAvatar(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            if (kind == "getDropChancesBalance")
            {
                payload["dropChancesBalance"] = DropChances(data);
            }
            else if (kind == "getGeneralBalance")
            {
                // after the rows kept for the player, which the game reads first
                foreach (KeyValuePair<string, int> wheel in WheelBalance)
                {
                    var row = new JSONObject();
                    row["id"] = wheel.Key;
                    row["v"] = wheel.Value;
                    payload["generalBalance"].Add(row);
                }
            }
            else if (kind == "spinWheel")
            {
                SpinWheel(player, data, p, payload);
                // the basicSync of the same call answers the keys left after the spin
                if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            }
        }

        static JSONArray DropChances(JSONObject data)
        {
            JSONNode stored = data["DropChancesBalance"]?["dropChancesBalance"];
            return stored != null && stored.IsArray ? stored.AsArray : (JSONArray)JSON.Parse(DefaultDropChances);
        }

        static int GeneralBalance(JSONObject data, string id) => StoredGeneralBalance(data, id)?.AsInt ?? 0;

        /// <summary>The value of the player's stored general balance row, or null.</summary>
        static JSONNode StoredGeneralBalance(JSONObject data, string id)
        {
            JSONNode rows = data["GeneralBalance"]?["generalBalance"];
            foreach (JSONNode row in rows != null && rows.IsArray ? rows.Children : new JSONNode[0])
            {
                if ((string)row["id"] == id) return row["v"];
            }
            return null;
        }

        /// <summary>The player's general balance row, or the server's own value where the player has none.</summary>
        static int WheelBalanceValue(JSONObject data, string id)
        {
            int stored = GeneralBalance(data, id);
            return stored != 0 ? stored : WheelBalance[id];
        }

        /// <summary>The fields the game sealed under the server's public key ("spld"), or an empty object.</summary>
        static JSONObject OpenSealed(JSONObject p)
        {
            if (p["spld"] == null) return new JSONObject();
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(SpinPayloadKey);
                byte[] plain = rsa.Decrypt(Convert.FromBase64String((string)p["spld"]), false);
                return JSON.Parse(Encoding.ASCII.GetString(plain)) as JSONObject ?? new JSONObject();
            }
        }

        /// <summary>
        /// One spin: spends a key, takes doubled odds when the player asked for them (paid in hard currency)
        /// or still has double-odds spins, draws a reward by the drop chances of the table the game shows,
        /// and adds it to the player's counters (a card reward: a card of that rarity from the cards balance).
        /// </summary>
        static void SpinWheel(string player, JSONObject data, JSONObject p, JSONObject payload)
        {
            if (data["spns"].AsInt <= 0)
            {
                payload["rsl"] = 0;
                return;
            }
            data["spns"] = data["spns"].AsInt - 1;

            if (OpenSealed(p)["dor"].AsInt == 1 && data["h"].AsInt >= WheelBalanceValue(data, "wofcoic"))
            {
                data["h"] = data["h"].AsInt - WheelBalanceValue(data, "wofcoic");
                data["dospns"] = WheelBalanceValue(data, "wofdcoi");
            }
            bool multiplied = data["dospns"].AsInt > 0;
            if (multiplied) data["dospns"] = data["dospns"].AsInt - 1;
            string column = !multiplied ? "dc" : WheelBalanceValue(data, "coddsm") >= 3 ? "dcx3" : "dcx";

            // the cards of each rarity the server can hand out
            var cards = new List<int>[5];
            for (int r = 0; r < 5; r++) cards[r] = new List<int>();
            JSONNode cardRows = data["CardsBalance"]?["cardsBalance"];
            if (cardRows != null && cardRows.IsArray)
            {
                foreach (JSONNode card in cardRows.AsArray.Children)
                {
                    if (card["rar"].AsInt >= 0 && card["rar"].AsInt < 5) cards[card["rar"].AsInt].Add(card["id"].AsInt);
                }
            }

            var rows = new List<JSONNode>();
            double total = 0;
            foreach (JSONNode row in DropChances(data).Children)
            {
                int reward = Array.IndexOf(WheelRewards, (string)row["it"]);
                if (reward < 0 || row[column].AsFloat <= 0 || reward >= 5 && cards[reward - 5].Count == 0) continue;
                rows.Add(row);
                total += row[column].AsFloat;
            }

            // draws are repeatable: the n-th spin of a player always draws the same number
            int spin = data["wofn"].AsInt;
            data["wofn"] = spin + 1;
            Random random;
            using (SHA256 sha = SHA256.Create())
            {
                random = new Random(BitConverter.ToInt32(sha.ComputeHash(Encoding.UTF8.GetBytes(player + "|wof|" + spin)), 0));
            }
            double at = random.NextDouble() * total;
            JSONNode picked = null;
            foreach (JSONNode row in rows)
            {
                picked = row;
                at -= row[column].AsFloat;
                if (at < 0) break;
            }
            if (picked == null)
            {
                payload["rsl"] = 0;
                return;
            }

            int it = Array.IndexOf(WheelRewards, (string)picked["it"]);
            int amount = Math.Max(1, picked["a"].AsInt);
            payload["rsl"] = 1;
            payload["it"] = it;
            payload["a"] = amount;
            if (it < 5)
            {
                data[WheelCounters[it]] = data[WheelCounters[it]].AsInt + amount;
            }
            else
            {
                List<int> ofRarity = cards[it - 5];
                int cid = ofRarity[random.Next(ofRarity.Count)];
                payload["cid"] = cid;
                if (data["colcds"] == null || !data["colcds"].IsArray) data["colcds"] = new JSONArray();
                data["colcds"].Add(cid);
            }
        }
    }
}
