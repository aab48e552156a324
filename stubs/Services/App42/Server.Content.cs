// Stands in for the game server's card tables (part of the App42 server stand-in, see App42.cs):
// getCardsBalance answers the cards (rows in card id order {"id", "env": environment the card shows, "ant": anthology,
// "eps": story, "epi": the story's asset pack holding the environment, "rev": first game revision,
// "vol": card volume, "rar": rarity, "isv": listed, "mid": the music its view plays, none here}) and getCardVolumesBalance the card volumes (rows by
// volume {"rev", "cbp": sold, "sp0".."sp2": its price in special currency, Server.Exchange.cs}), the player's stored tables (data["CardsBalance"], data["CardVolumesBalance"])
// or else the server's own below: one card of the sample story, whose street environment stands in
// the story's asset pack 1 (Anthology1/assetbundlestory0assetpack1). A new player owns that card
// (the card ids basicSync answers in "colcds").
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
        }
    }
}
