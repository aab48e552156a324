// Stands in for the game server's account custom code (part of the App42 server stand-in, see App42.cs):
// registering a new player, answering basicSync with the account values the server keeps for the
// player (as they stand after all the requests of the call), checking user-name sign-ins, redeeming
// promo codes, charging a chapter's energy (consumeEnergy) and refusing to forget an account it never
// registered. The player's counters are kept
// in the player's stored data under the keys basicSync answers them with (h, e, sp0..sp2, spns, dospns,
// colcds, ...). Server data files under GAME_DATA_DIR/server:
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
            if (kind == "signInOrRegister" && string.IsNullOrEmpty(player))
            {
                // a device with no id yet: the server registers a new player, whose id it makes from the request
                using (SHA256 sha = SHA256.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(p.ToString()));
                    payload["uid"] = "p" + BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLowerInvariant();
                }
            }
            else if (kind == "signIn" && (string)OpenSealed(p)["sgm"] == "token")
            {
                SignInWithPassword(player, (string)OpenSealed(p)["sgk"]);
            }
            else if (kind == "basicSync")
            {
                syncData = data;
                syncPayload = payload;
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

        static void FillSync(JSONObject data, JSONObject payload)
        {
            foreach (string key in SyncKeys)
            {
                if (data[key] != null) payload[key] = data[key];
            }
        }

        /// <summary>
        /// A user name and password ("name$password"): the first sign-in links the name to the player;
        /// a later one with another password is refused (HTTP 401, as the App42 SDK reports it).
        /// </summary>
        static void SignInWithPassword(string player, string key)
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
