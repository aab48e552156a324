// Stands in for the game server's sketch custom code (part of the App42 server stand-in, see App42.cs):
// - getSketchesBalance answers the sketch table, rows {"sid", "rev": first game revision, "def": 1 free,
//   "drop": the card whose owner it is unlocked for, -1 none}: the player's stored one
//   (data["SketchesBalance"]["sketchesBalance"]) or else the server's own below, sketch 1 free and sketch 2
//   unlocked by card 1, which a new player does not own;
// - the general balance hands out the gems a sketch's publishing costs ("skpc");
// - publishUserSketch (the sketch "ugsk", and sealed in "spld" the user id "uid" and the sketch's id "suid")
//   charges skpc from the player's gems (sp0), as the basicSync of the same call answers them, and keeps the
//   sketch among the player's published ones (data["ugsks"]), answering rsl 1 and those sketches; gems that
//   fall short are refused with err 2 (the game's text "skpublisherr2");
// - getUserSketches answers the page the game asks for (sealed "src", the game's SketchesPageId) from the
//   sketches the server's players published ({"src", "sketches": {"coff", "sketches"}}): those of the sealed
//   user id (the published page 11 and a user's page 40), everyone's newest first (explore 20 to 23), or one
//   entry per player who published, the player's public profile (creators 30).
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static partial class App42Server
    {
        const string DefaultSketches = "[{\"sid\":1,\"rev\":0,\"def\":1,\"drop\":-1},{\"sid\":2,\"rev\":0,\"def\":0,\"drop\":1}]";
        const int SketchPublishGems = 20;

        static partial void AnswerSketches(string player, JSONObject data, string kind, JSONObject p, JSONObject payload)
        {
            if (kind == "getSketchesBalance" && payload["sketchesBalance"] == null)
            {
                payload["sketchesBalance"] = JSON.Parse(DefaultSketches);
            }
            else if (kind == "getGeneralBalance")
            {
                payload["generalBalance"].Add(BalanceRow("skpc", SketchPublishGems));
            }
            else if (kind == "publishUserSketch")
            {
                int price = BalanceOr(data, "skpc", SketchPublishGems);
                if (data["sp0"].AsInt < price || !(p["ugsk"] is JSONObject sketch))
                {
                    payload["rsl"] = 0;
                    payload["err"] = 2;
                    return;
                }
                data["sp0"] = data["sp0"].AsInt - price;
                if (!(data["ugsks"] is JSONArray published)) data["ugsks"] = published = new JSONArray();
                sketch["pat"] = Now;
                published.Add(sketch);
                payload["rsl"] = 1;
                payload["sketches"] = SketchPage(published.Children);
                if (ReferenceEquals(syncData, data)) FillSync(data, syncPayload);
            }
            else if (kind == "getUserSketches")
            {
                JSONObject sealedParams = OpenSealedQuietly(p);
                int src = sealedParams["src"].AsInt;
                string uid = sealedParams["uid"];
                var publishers = new List<KeyValuePair<string, JSONObject>> { new KeyValuePair<string, JSONObject>(player, data) };
                publishers.AddRange(OtherPlayers(player));
                publishers.RemoveAll(other => !(other.Value["ugsks"] is JSONArray list) || list.Count == 0);
                IEnumerable<JSONNode> sketches = src == 11 || src == 40
                    ? publishers.Where(other => other.Key == uid).SelectMany(other => other.Value["ugsks"].Children)
                    : src == 30 ? publishers.Select(other => (JSONNode)Compact(other.Key, other.Value))
                    : src >= 20 && src <= 23 ? publishers.SelectMany(other => other.Value["ugsks"].Children).OrderByDescending(s => s["pat"].AsDouble)
                    : Enumerable.Empty<JSONNode>();
                payload["src"] = src;
                payload["sketches"] = SketchPage(sketches);
            }
        }

        static JSONObject SketchPage(IEnumerable<JSONNode> sketches)
        {
            var list = new JSONArray();
            foreach (JSONNode sketch in sketches) list.Add(sketch);
            var page = new JSONObject();
            page["coff"] = 0;
            page["sketches"] = list;
            return page;
        }
    }
}
