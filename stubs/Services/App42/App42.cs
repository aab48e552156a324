// Stands in for the App42 cloud SDK (namespaces com.shephertz.app42.paas.sdk.csharp and
// .customCode) and for the game's App42 server behind it. The server address is the setting
// GAME_SERVER_URL; the stand-in server runs in this process (any address a caller passes to
// SetBaseURL is only recorded) and keeps each player's data in
// GAME_DATA_DIR/server/<player>.json (GAME_DATA_DIR defaults to ./gamedata).
//
// A custom-code call carries one request (the custom-code name is the request name and the body
// its parameters) or several (body {"req":[{"rt":name,"p":{...}}, ...]}). The reply is
// {"res":[{"rt":name,"p":{...}}, ...]}: each "p" holds the server time "srvt" (ms since 1970), plus
// what the request kind reads back (a result "rsl" only where the server decides one; the game reads
// a missing one as 0, which grants nothing): the stored cloud save "sd" (one account object, as saveSync
// stores it below) on sign-in and sync requests, what a save request stored on the matching get request, the content
// depot address (setting GAME_CONTENT_URL) on getDepot, and the chapter key "sk" at chapter start
// (Server.Story.cs). A request name the server does not
// know is answered with an App42Exception (HTTP 404, app error code 1401).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public interface App42CallBack
    {
        void OnSuccess(object response);
        void OnException(Exception ex);
    }

    public class App42Exception : Exception
    {
        public int HttpErrorCode { get; }
        public int AppErrorCode { get; }
        public App42Exception(string message, int httpErrorCode, int appErrorCode) : base(message)
        {
            HttpErrorCode = httpErrorCode; AppErrorCode = appErrorCode;
        }
        public int GetHttpErrorCode() => HttpErrorCode;
        public int GetAppErrorCode() => AppErrorCode;
    }

    public static class App42Log
    {
        public static bool Debug { get; private set; }
        public static void SetDebug(bool debug) { Debug = debug; }
        internal static void Write(string message) { if (Debug) UnityEngine.Debug.Log("App42: " + message); }
    }

    public static class App42API
    {
        public static string ApiKey { get; private set; }
        public static string BaseUrl { get; private set; }
        static string loggedInUser;

        public static void Initialize(string apiKey, string secretKey) { ApiKey = apiKey; }

        /// <summary>Recorded only: requests go to the GAME_SERVER_URL server.</summary>
        public static void SetBaseURL(string url) { BaseUrl = url; }

        public static void SetLoggedInUser(string userName) { loggedInUser = userName; }
        public static string GetLoggedInUser() => loggedInUser;

        public static customCode.CustomCodeService BuildCustomCodeService() => new customCode.CustomCodeService();
    }

    /// <summary>The game's App42 server, run in this process.</summary>
    public static partial class App42Server
    {
        static readonly HashSet<string> Requests = new HashSet<string>
        {
            "registerUser", "processTransaction", "changeOwner", "signIn", "signInOrRegister", "getPurchasingBalance",
            "getDepot", "getDefaultBundles", "storyChapterComplete", "basicSync", "saveSync", "startPlayChapter",
            "restartChapterOrStory", "premiumChoice", "getGeneralBalance", "checkForUpdates", "accountSuspended",
            "getIncentAdReward", "getStartedChapters", "getLiveEvents", "getStoryRankings", "rateChapter", "forgetAccount",
            "consumePromoCode", "getSocialStatsAvatar", "getUserPublicProfile", "achievementsSync", "emailSubscribe",
            "emailUnsubscribe", "startFreePass", "consumeEnergy", "getHallOfFame", "getCardsBalance", "getCardVolumesBalance",
            "getDropChancesBalance", "breakCard", "spinWheel", "unlockCardsVolume", "unlockNpcSkin", "upgradeToGiftCard",
            "updateUserPublicProfileFriends", "getMessagingHistory", "getSketchesBalance", "getUserSketches", "publishUserSketch",
            "getLiveOffers", "undoPremiumChoice", "saveChapterSnapshots", "getChapterSnapshots", "saveAvatarCollections",
            "getAvatarCollections", "backendMaintenance", "getPremiumChoicesHistory", "getNpcSkinShopBalance", "prepareOfferwall",
            "getOfferwallRewards", "convertOfferwallPoints", "convertOfferwallPointsPass", "getDailyRewards", "exchangeGems",
            "craftCard", "collectDailyRewardCalendar"
        };

        /// <summary>GAME_SERVER_URL, or the in-process address when it is unset.</summary>
        public static string Url
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                return string.IsNullOrEmpty(url) ? "inproc://app42" : url;
            }
        }

        static string DataDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return Path.Combine(string.IsNullOrEmpty(dir) ? "gamedata" : dir, "server");
            }
        }

        static string PlayerFile(string player)
        {
            var safe = new StringBuilder();
            foreach (char c in string.IsNullOrEmpty(player) ? "player" : player)
            {
                safe.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_');
            }
            return Path.Combine(DataDir, safe + ".json");
        }

        static JSONObject LoadPlayer(string player)
        {
            string path = PlayerFile(player);
            if (File.Exists(path))
            {
                JSONObject data = JSON.Parse(File.ReadAllText(path)) as JSONObject;
                if (data != null) return data;
            }
            return new JSONObject();
        }

        static void SavePlayer(string player, JSONObject data)
        {
            Directory.CreateDirectory(DataDir);
            File.WriteAllText(PlayerFile(player), data.ToString());
        }

        /// <summary>Answers one custom-code call of the given player; throws App42Exception for an unknown request.</summary>
        public static JSONObject Handle(string player, string name, JSONObject body)
        {
            var requests = new List<KeyValuePair<string, JSONObject>>();
            if (body != null && body["req"] != null && body["req"].IsArray)
            {
                foreach (JSONNode r in body["req"].AsArray.Children)
                {
                    requests.Add(new KeyValuePair<string, JSONObject>((string)r["rt"], r["p"] as JSONObject ?? new JSONObject()));
                }
            }
            else
            {
                requests.Add(new KeyValuePair<string, JSONObject>(name, body ?? new JSONObject()));
            }

            foreach (var r in requests)
            {
                if (r.Key == null || !Requests.Contains(r.Key))
                {
                    throw new App42Exception("{\"app42Fault\":{\"httpErrorCode\":404,\"appErrorCode\":1401,\"message\":\"Not Found\",\"details\":\"Custom code '" + r.Key + "' does not exist.\"}}", 404, 1401);
                }
            }

            // a device with no id yet registers in this call: every request of it is answered for the new player
            foreach (var r in requests)
            {
                if (string.IsNullOrEmpty(player) && r.Key == "signInOrRegister") player = NewPlayer(r.Value);
            }

            JSONObject data = LoadPlayer(player);
            var res = new JSONArray();
            foreach (var r in requests)
            {
                res.Add(Answer(player, data, r.Key, r.Value));
            }
            SavePlayer(player, data);
            var reply = new JSONObject();
            reply["res"] = res;
            return reply;
        }

        // What the server does for one part's requests stands in that part's file (Server.<part>.cs):
        // each reads the request "p" and the player's stored data, and fills the reply's payload.
        static partial void AnswerSync(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);
        static partial void AnswerContent(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);
        static partial void AnswerStory(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);
        static partial void AnswerAvatar(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);
        static partial void AnswerShop(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);
        static partial void AnswerProfile(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);
        static partial void AnswerExchange(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);
        static partial void AnswerSketches(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);
        static partial void AnswerSocial(string player, JSONObject data, string kind, JSONObject p, JSONObject payload);

        static JSONObject Answer(string player, JSONObject data, string kind, JSONObject p)
        {
            var payload = new JSONObject();
            payload["srvt"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();

            if (kind == "saveSync" && p["sd"] != null)
            {
                // The game sends its account (element 0, stories left out) and, for each anthology and save slot
                // it changed, that group's stories ({"ind", "sto"}). The server keeps each group until it is
                // sent again and stores the account with all its stories under "sto" (each story names its
                // slot, "sslind"), the one object a cloud save is loaded from.
                if (data["sdg"] == null) data["sdg"] = new JSONObject();
                for (int i = 1; i < p["sd"].Count; i++) data["sdg"][(string)p["sd"][i]["ind"]] = p["sd"][i]["sto"];
                var stories = new JSONArray();
                foreach (JSONNode group in data["sdg"].Children)
                {
                    foreach (JSONNode story in group.Children) stories.Add(story);
                }
                data["sd"] = p["sd"][0];
                data["sd"]["sto"] = stories;
            }
            else if (kind.StartsWith("save", StringComparison.Ordinal))
            {
                data[kind.Substring(4)] = p;
            }
            else if (kind.StartsWith("get", StringComparison.Ordinal) && data[kind.Substring(3)] != null)
            {
                foreach (KeyValuePair<string, JSONNode> f in data[kind.Substring(3)].AsObject)
                {
                    payload[f.Key] = f.Value;
                }
            }

            if ((kind == "signIn" || kind == "signInOrRegister" || kind == "basicSync") && data["sd"] != null)
            {
                payload["sd"] = data["sd"];
            }
            if (kind == "registerUser" || kind == "signIn" || kind == "signInOrRegister")
            {
                // the player's id on the server: the user the request was made for, or the one registered
                payload["uid"] = player;
            }
            if (kind == "forgetAccount")
            {
                data.Remove("sd");
                payload["rsl"] = 1;
            }
            if (kind == "getDepot")
            {
                // The content depot is this machine's content address (setting GAME_CONTENT_URL).
                string depot = Environment.GetEnvironmentVariable("GAME_CONTENT_URL") ?? "";
                payload["cdndu"] = depot.Length == 0 || depot.EndsWith("/", StringComparison.Ordinal) ? depot : depot + "/";
                payload["cdnsd"] = new JSONArray();
            }

            AnswerSync(player, data, kind, p, payload);
            AnswerContent(player, data, kind, p, payload);
            AnswerStory(player, data, kind, p, payload);
            AnswerAvatar(player, data, kind, p, payload);
            AnswerShop(player, data, kind, p, payload);
            AnswerProfile(player, data, kind, p, payload);
            AnswerExchange(player, data, kind, p, payload);
            AnswerSketches(player, data, kind, p, payload);
            AnswerSocial(player, data, kind, p, payload);

            var entry = new JSONObject();
            entry["rt"] = kind;
            entry["p"] = payload;
            return entry;
        }
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.customCode
{
    public class CustomCodeService
    {
        /// <summary>Runs the named custom code on the server and answers through the callback, before returning.</summary>
        public void RunJavaCode(string name, JSONObject jsonBody, App42CallBack callBack)
        {
            JSONObject reply;
            try
            {
                reply = RunJavaCode(name, jsonBody);
            }
            catch (Exception e)
            {
                callBack?.OnException(e);
                return;
            }
            callBack?.OnSuccess(reply);
        }

        public JSONObject RunJavaCode(string name, JSONObject jsonBody)
        {
            App42Log.Write("custom code " + name + " -> " + App42Server.Url);
            return App42Server.Handle(App42API.GetLoggedInUser(), name, jsonBody);
        }
    }
}
