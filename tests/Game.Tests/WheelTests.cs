// The wheel of fortune: a spin spends a key, and the server's spinWheel answer names the reward;
// WheelItem then stops the wheel on that reward's slot (ten slots of 36 degrees). The server stand-in
// draws the reward by the drop-chance table it sends the game (getDropChancesBalance) and grants it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using com.shephertz.app42.paas.sdk.csharp;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class WheelTests
{
    static readonly BindingFlags Own = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>A WheelItem with every serialized field given an object of its type, as in the lobby prefab.</summary>
    static (WheelItem wheel, GameObject rotor) Wheel()
    {
        var go = new GameObject("Wheel");
        go.SetActive(false);
        var wheel = go.AddComponent<WheelItem>();
        foreach (FieldInfo f in typeof(WheelItem).GetFields(Own))
        {
            if (f.GetCustomAttribute<SerializeField>() == null) continue;
            var part = new GameObject(f.Name);
            part.transform.SetParent(go.transform);
            if (f.FieldType == typeof(GameObject)) f.SetValue(wheel, part);
            else if (f.FieldType == typeof(ImageFrameAnimation))
            {
                part.AddComponent<UnityEngine.UI.Image>();
                f.SetValue(wheel, part.AddComponent<ImageFrameAnimation>());
            }
            else f.SetValue(wheel, part.AddComponent(f.FieldType));
        }
        return (wheel, (GameObject)typeof(WheelItem).GetField("wheelAnimation", Own).GetValue(wheel));
    }

    [Fact]
    public void TheLobbysWheelSpendsAKeyASpinAndGrantsTheRewardTheServerDraws()
    {
        using var run = new GameRun();
        // the server's promo code for two spins, which the player redeems in the lobby
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(Path.Combine(run.DataDir, "server", "promocodes.json"), "{\"SPINS\":{\"spns\":2}}");
        var seen = new List<string>();
        Action note = () => seen.Add(Account.Instance2.Keys.Value() + " keys, server " + ServerData(run)["spns"].AsInt + ", reward "
            + (WheelOfFortuneReward)WheelItem.spinWheelReward + " x" + WheelItem.spinWheelAmount + ", server counter " + ServerData(run)[Counter()].AsInt);
        string[] spin = { "tap WheelItem.OnSpinWheelButtonPointerDown", "tap WheelItem.OnSpinWheelButtonPointerUp", "wait 300" };
        LobbyTests.PlayOnboarded(new object[] { "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput spins", "tap PopupPromoCodes.OnEndEdit", "wait 30",
            "tap SceneLobbyManager2.OnWheelOfFortuneClick", "wait 100", "tap GenericPopupManager.buttonPositive" } // the wheel's tutorial
            .Concat(spin).Append(note).Append("tap GenericPopupManager.buttonPositive").Concat(spin).Append(note)
            .Append("tap GenericPopupManager.buttonPositive").Concat(spin).Append("quit").ToArray());

        // each spin: the key count stays the server's, and the drawn reward is added to the server's counter of it
        Assert.Equal(2, seen.Count);
        Assert.Matches("^1 keys, server 1, reward wofResources\\w+ x(\\d+), server counter \\1$", seen[0]);
        Assert.StartsWith("0 keys, server 0, reward ", seen[1]);
        // no key left: the third press offers spins and sends no spin
        Assert.Equal(2, ServerData(run)["wofn"].AsInt);
        Assert.Contains(run.Log.Skip(run.Log.FindLastIndex(l => l.Contains("OnSpinWheelButtonPointerDown"))), l => l.StartsWith("popup: ") && l.Contains("spinsbodymorespins"));
        SheetTable.Instance.SetRows(null);
        WheelItem.spinWheelReward = 0; WheelItem.spinWheelCardIndex = -1; WheelItem.spinWheelResult = 0;
    }

    /// <summary>The server counter of the reward the last spin drew (no cards balance: a counter reward).</summary>
    static string Counter() => new[] { "h", "e", "sp0", "sp1", "sp2" }[WheelItem.spinWheelReward];

    /// <summary>The player's data file of the server stand-in (App42.cs keeps it under GAME_DATA_DIR/server).</summary>
    internal static string ServerFile(GameRun run)
    {
        var safe = new StringBuilder();
        foreach (char c in App42API.GetLoggedInUser() ?? "player")
            safe.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_');
        return Path.Combine(run.DataDir, "server", safe + ".json");
    }

    internal static JSONObject ServerData(GameRun run) =>
        File.Exists(ServerFile(run)) ? (JSONObject)JSON.Parse(File.ReadAllText(ServerFile(run))) : new JSONObject();

    internal static void SetServerData(GameRun run, string key, JSONNode value)
    {
        JSONObject data = ServerData(run);
        data[key] = value;
        Directory.CreateDirectory(Path.GetDirectoryName(ServerFile(run)));
        File.WriteAllText(ServerFile(run), data.ToString());
    }

    /// <summary>The lobby's data bundles the wheel reads (star frames, theme count), as the lobby has them loaded.</summary>
    static void LoadWheelPacks()
    {
        AssetsManager.Instance2.profileDataAsset4 = ScriptableObject.CreateInstance<AssetProfileData4>();
        AssetsManager.Instance2.profileDataAsset4.wheelStarsSprites = new List<Sprite>();
        AssetsManager.Instance2.lobbyDataAsset = ScriptableObject.CreateInstance<AssetLobbyData>();
    }

    static string Text(WheelItem wheel, string field) => ((TMPro.TextMeshProUGUI)typeof(WheelItem).GetField(field, Own).GetValue(wheel)).text;

    /// <summary>The started game with the wheel open on the given drop-chance table (the server's) and spin keys.</summary>
    static (WheelItem wheel, GameObject rotor) OpenWheel(GameRun run, string dropChances, int keys)
    {
        run.Play("wait 300");
        SetServerData(run, "DropChancesBalance", JSON.Parse("{\"dropChancesBalance\":" + dropChances + "}"));
        SetServerData(run, "GeneralBalance", JSON.Parse("{\"generalBalance\":[{\"id\":\"wofcoic\",\"v\":10},{\"id\":\"wofdcoi\",\"v\":1}]}"));
        SetServerData(run, "spns", keys);
        SetServerData(run, "h", 25);
        BackendOperationsManager.Instance2.RequestBasicSync("", "", false);
        LoadWheelPacks();
        BackendOperationsManager.Instance2.RequestGetDropChancesBalance("", "");
        EngineHost.Steps(5);
        var made = Wheel();
        made.wheel.gameObject.SetActive(true);
        EngineHost.Steps(2);
        return made;
    }

    static void Spin(WheelItem wheel)
    {
        wheel.OnSpinWheelButtonPointerDown();
        wheel.OnSpinWheelButtonPointerUp();
        EngineHost.Steps(300);
    }

    [Fact]
    public void DoubledOddsDrawFromTheDoubledColumnForTheSpinsTheyCover()
    {
        using var run = new GameRun();
        var (wheel, _) = OpenWheel(run, "[{\"it\":\"wofResourcesGems\",\"dc\":100,\"dcx\":0,\"a\":2},{\"it\":\"wofResourcesTea\",\"dc\":0,\"dcx\":100,\"a\":3}]", 2);
        // the odds shown: plain column, then doubled once the player holds double-odds spins
        Assert.Equal("100%", Text(wheel, "wofResourcesGems"));
        Assert.Equal("0.00%", Text(wheel, "wofResourcesTea"));

        // the player pays for doubled odds (hard currency 25 >= wofcoic 10): one spin (wofdcoi) on the dcx column
        Player.Execute("tap WheelItem.OnDoubleCardsOddsClick");
        Player.Execute("tap GenericPopupManager.buttonPositive");
        Assert.Equal("0.00%", Text(wheel, "wofResourcesGems"));
        Assert.Equal("100%", Text(wheel, "wofResourcesTea"));
        Spin(wheel);
        Assert.Equal(WheelOfFortuneReward.wofResourcesTea, (WheelOfFortuneReward)WheelItem.spinWheelReward);
        Assert.False(WheelItem.doubleOddsRequested);
        JSONObject data = ServerData(run);
        Assert.Equal(15, data["h"].AsInt);
        Assert.Equal(3, data["e"].AsInt);

        // the next spin is back on the plain column
        Spin(wheel);
        Assert.Equal(WheelOfFortuneReward.wofResourcesGems, (WheelOfFortuneReward)WheelItem.spinWheelReward);
        Assert.Equal(17, ServerData(run)["h"].AsInt);
        SheetTable.Instance.SetRows(null);
        WheelItem.spinWheelReward = 0; WheelItem.spinWheelCardIndex = -1; WheelItem.spinWheelResult = 0;
    }

    [Fact]
    public void DoubledOddsOnAServerWithNoBalanceOfItsOwnChargeTheirGemsAndDrawFromTheDoubledColumn()
    {
        using var run = new GameRun();
        // the server's promo code for two spins and 25 gems, and its drop chances; no general balance stored
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(Path.Combine(run.DataDir, "server", "promocodes.json"), "{\"SPINS\":{\"spns\":2,\"h\":25}}");
        Action chances = () => SetServerData(run, "DropChancesBalance", JSON.Parse("{\"dropChancesBalance\":["
            + "{\"it\":\"wofResourcesGems\",\"dc\":100,\"dcx\":0,\"a\":2},{\"it\":\"wofResourcesTea\",\"dc\":0,\"dcx\":100,\"a\":3}]}"));
        LobbyTests.PlayOnboarded(chances, "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput spins", "tap PopupPromoCodes.OnEndEdit", "wait 30",
            "tap SceneLobbyManager2.OnWheelOfFortuneClick", "wait 100", "tap GenericPopupManager.buttonPositive",
            "tap WheelItem.OnDoubleCardsOddsClick", "tap GenericPopupManager.buttonPositive", "wait 10", "show WheelItem.wofResourcesTea",
            "tap WheelItem.OnSpinWheelButtonPointerDown", "tap WheelItem.OnSpinWheelButtonPointerUp", "wait 300", "quit");

        // the doubled odds shown and drawn (the tea), and their gems (the server's wofcoic, 10) taken
        Assert.Contains("show WheelItem.wofResourcesTea: \"100%\"", run.Log);
        Assert.Equal(WheelOfFortuneReward.wofResourcesTea, (WheelOfFortuneReward)WheelItem.spinWheelReward);
        Assert.Equal(15, ServerData(run)["h"].AsInt);
        SheetTable.Instance.SetRows(null);
        WheelItem.spinWheelReward = 0; WheelItem.spinWheelCardIndex = -1; WheelItem.spinWheelResult = 0;
    }

    [Fact]
    public void CardRewardsGiveACardOfTheirRarityAndARefusedSpinStopsOnGems()
    {
        using var run = new GameRun();
        var (wheel, rotor) = OpenWheel(run, "[{\"it\":\"wofResourcesCard2\",\"dc\":60},{\"it\":\"wofResourcesCard3\",\"dc\":40}]", 1);
        // the server's cards: only rarity 2 has one, so the rarity-3 chance can't be drawn
        SetServerData(run, "CardsBalance", JSON.Parse("{\"cardsBalance\":[{\"id\":7,\"rar\":2},{\"id\":8,\"rar\":1}]}"));
        Assert.Equal("60%", Text(wheel, "wofResourcesCard2"));
        Spin(wheel);
        Assert.Equal(WheelOfFortuneReward.wofResourcesCard2, (WheelOfFortuneReward)WheelItem.spinWheelReward);
        Assert.Equal(7, WheelItem.spinWheelCardIndex);
        Assert.Equal("[0,7]", ServerData(run)["colcds"].ToString()); // after the card a new player owns

        // out of keys on the server (the game still showed one): refused, the wheel stops on gems
        Account.Instance2.Keys.SetValue(1);
        Spin(wheel);
        Assert.Equal(0, WheelItem.spinWheelResult);
        Assert.Equal(0f, rotor.transform.localEulerAngles.z % 360f, 1);
        Assert.Equal("[0,7]", ServerData(run)["colcds"].ToString());

        // no key left in the game: the spin button offers spin packs instead of spinning
        Account.Instance2.Keys.SetValue(0);
        wheel.OnSpinWheelButtonPointerDown();
        Assert.Equal(0, (int)typeof(WheelItem).GetField("spinRequestCount", Own).GetValue(wheel) - (int)typeof(WheelItem).GetField("spinProcessedCount", Own).GetValue(wheel));
        SheetTable.Instance.SetRows(null);
        WheelItem.spinWheelReward = 0; WheelItem.spinWheelCardIndex = -1; WheelItem.spinWheelResult = 0;
    }
}
