// Stands in for the game server's account custom code (part of the App42 server stand-in, see App42.cs):
// registering a new player, answering basicSync with the account values the server keeps for the
// player (as they stand after all the requests of the call), checking user-name sign-ins, redeeming
// promo codes, charging a chapter's energy (consumeEnergy), refilling it as the lobby does and refusing to
// forget an account it never registered. The player's counters are kept
// in the player's stored data under the keys basicSync answers them with (h, e, sp0..sp2, spns, dospns,
// colcds, ...). A user-name sign-in answers the id and stored save of the player the name was first
// signed in on, so another device comes back on that account. Server data files under GAME_DATA_DIR/server:
// - userpass.json: {"name": {"pw": digest of "name$password", "uid": player}}, the user names signed in;
// - promocodes.json: {"CODE": {"h": 10, "e": 2}, ...}, the promo codes the server knows (in capitals, as
//   the game sends them; each key a counter the code adds to). A player redeems a code once; the codes
//   used are kept in the player's data under "pcu".
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        // The account values basicSync answers (what the game's basicSync reply reads).
        static readonly string[] SyncKeys = { "cfp", "gsec", "drft", "eml", "psk", "off", "dr", "drqw", "rr", "iaps", "colcds",
            "gftcds", "upgcds", "ulsk", "nsktk", "cdtk", "collpt", "colskt", "apb", "h", "isp", "drs2", "e", "eft", "spns",
            "dospns", "sft", "gcdsch", "iat0", "iat1", "iat2", "iat3", "owib", "owt0", "owt1", "owt2", "owt3", "owt4", "ext0",
            "ext1", "ext2", "ext3", "ext4", "adsvc", "sp0", "sp1", "sp2", "owpt", "nspsci", "ahash", "ishof" };

        static partial void AnswerSync(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            // the game reads the server time in seconds since 1970 (Account.SetServerTimeOffset)
            payload["srvt"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            if (kind == "signIn" && (string)OpenSealed(p)["sgm"] == "token")
            {
                // the player the name is linked to: its id, and its stored save when it is another player's
                // (a name just linked to this device's player leaves the device's own save as it is)
                string linked = SignInWithPassword(player, (string)OpenSealed(p)["sgk"]);
                JSONNode save = linked != player ? LoadPlayer(linked)["sd"] : null;
                payload["uid"] = linked;
                payload.Remove("sd");
                if (save != null) payload["sd"] = save;
            }
            else if (kind == "basicSync")
            {
                syncData = data;
                syncPayload = payload;
                RefillEnergy(data);
                FillSync(data, payload);
            }
            else if (kind == "consumePromoCode")
            {
                ConsumePromoCode(data, (string)p["cid"] ?? "", payload);
                // the basicSync of the same call answers the account as it stands after the whole call
                if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            }
            else if (kind == "consumeEnergy")
            {
                // a chapter's start costs one energy (the lobby's tea price): the energy left, or minus the energy
                // missing (nothing is charged then), as the basicSync of the same call answers it
                int left = data["e"].AsInt - 1;
                if (left >= 0) data["e"] = left;
                RefillEnergy(data);
                payload["rsl"] = left;
                if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            }
            else if (kind == "forgetAccount" && string.IsNullOrEmpty(player))
            {
                // no account on the server to forget
                payload["rsl"] = 0;
            }
        }

        // The latest basicSync answer and the stored data of its call (each call loads the data anew).
        static JSONObject syncData, syncPayload;

        /// <summary>A device with no id yet registers (signInOrRegister): the id the server makes for it from the request.</summary>
        static string NewPlayer(JSONObject p)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(p.ToString()));
                // 24 characters, the length of a user id the game takes (a friend request by user id)
                return "p" + BitConverter.ToString(hash, 0, 12).Replace("-", "").Substring(0, 23).ToLowerInvariant();
            }
        }

        // The seconds a tea takes to refill, where the player's stored general balance has no "ert" row.
        const int EnergyRefillSeconds = 3600;

        /// <summary>
        /// The tea refill, by the lobby's rule (SceneLobbyManager2.UpdateEnergyTimer): a player with no energy gets
        /// one once the general balance's refill time ("ert", seconds) has passed since it ran out ("erf", when the
        /// tea is due, seconds since 1970); basicSync answers the seconds left in "eft", which the lobby counts down.
        /// </summary>
        static void RefillEnergy(JSONObject data)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            int refill = GeneralBalance(data, "ert");
            if (data["e"].AsInt <= 0 && data["erf"] == null) data["erf"] = now + (refill != 0 ? refill : EnergyRefillSeconds);
            if (data["e"].AsInt <= 0 && now >= (long)data["erf"].AsDouble) data["e"] = 1;
            if (data["e"].AsInt > 0)
            {
                data.Remove("erf");
                data.Remove("eft");
            }
            else
            {
                data["eft"] = (int)((long)data["erf"].AsDouble - now);
            }
        }

        static void FillSync(JSONObject data, JSONObject payload)
        {
            foreach (string key in SyncKeys)
            {
                if (data[key] != null) payload[key] = data[key];
            }
        }

        /// <summary>
        /// A user name and password ("name$password"): the first sign-in links the name to the player;
        /// a later one with another password is refused (HTTP 401, as the App42 SDK reports it). Answers
        /// the player the name is linked to.
        /// </summary>
        static string SignInWithPassword(string player, string key)
        {
            int cut = key.IndexOf('$');
            string name = cut < 0 ? key : key.Substring(0, cut);
            string password;
            using (SHA256 sha = SHA256.Create())
            {
                password = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(key)));
            }
            string path = Path.Combine(DataDir, "userpass.json");
            JSONObject users = (File.Exists(path) ? JSON.Parse(File.ReadAllText(path)) : null) as JSONObject ?? new JSONObject();
            if (users[name] != null && (string)users[name]["pw"] != password)
            {
                throw new App42Exception("{\"app42Fault\":{\"httpErrorCode\":401,\"appErrorCode\":2002,\"message\":\"Unauthorized\",\"details\":\"Wrong password for '" + name + "'.\"}}", 401, 2002);
            }
            if (users[name] == null)
            {
                users[name]["pw"] = password;
                users[name]["uid"] = player;
                Directory.CreateDirectory(DataDir);
                File.WriteAllText(path, users.ToString());
            }
            return (string)users[name]["uid"];
        }

        /// <summary>A known code not used by this player yet adds its amounts to the player's counters (rsl 1); any other fails (rsl 0).</summary>
        static void ConsumePromoCode(JSONObject data, string code, JSONObject payload)
        {
            string path = Path.Combine(DataDir, "promocodes.json");
            JSONNode grant = File.Exists(path) ? JSON.Parse(File.ReadAllText(path))[code] : null;
            if (data["pcu"] == null || !data["pcu"].IsArray) data["pcu"] = new JSONArray();
            foreach (JSONNode used in data["pcu"].AsArray.Children)
            {
                if ((string)used == code) grant = null;
            }
            if (code.Length == 0 || grant == null || !grant.IsObject)
            {
                payload["rsl"] = 0;
                return;
            }
            foreach (var amount in grant.AsObject)
            {
                data[amount.Key] = data[amount.Key].AsInt + amount.Value.AsInt;
            }
            data["pcu"].Add(code);
            payload["rsl"] = 1;
        }
    }
}
