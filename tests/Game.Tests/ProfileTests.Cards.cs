// The card jobs of the profile and the lobby's rewards popover, from the start: a locked card
// volume unlocked with special currency, a wished card crafted with a craft token, and the gem exchange's
// tiles. What the server keeps is set by writing its data, as an operator would, between the player's lines.
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public partial class ProfileTests
{
    static void SetServerValue(GameRun run, string key, JSONNode value)
    {
        JSONObject data = Server(run, Me);
        data[key] = value;
        SetServer(run, data, Me);
    }

    /// <summary>The player leaves the game and comes back: the server's values come again with the focus sync.</summary>
    static readonly string[] AwayAndBack = { "pause", "resume 20", "wait 60" };

    [Fact]
    public void ALockedCardVolumeIsUnlockedWithSpecialCurrencyAndItsMoneyButtonOpensItsLink()
    {
        using var run = new GameRun();
        // the volume's price is 10 of the first special currency (the server's card volume table); 15 to spend
        StartInTheLobby(run, data => data["sp0"] = 15, read: true);
        OpenProfile();
        string[] locked = { "tap ProfileItem2.OnSendGiftByUID", "wait 60", "tap PopupCardOptions.sendGiftLocked", "wait 60" };
        // the first card gift explains the gifts; the card has no gift copy, so its send is locked, and the
        // offer's money button opens the volume's product link
        LobbyTests.Do("tap ProfileItem2.OnSendGiftByUID", "wait 60", "tap GenericPopupManager.buttonPositive", "wait 60",
            "tap PopupCardOptions.sendGiftLocked", "wait 60", "tap GenericPopupManager.buttonPositive", "wait 60", "tap PopupOnlineResources.OnProceedClick", "wait 30");
        Assert.Equal(new[] { "https://shop.example/cardvolume0?uid=" + Account.Instance2.DeviceId }, EngineHost.OpenedUrls);

        // 5 left on the server: its special currency button is refused with the game's popup, nothing taken
        SetServerValue(run, "sp0", 5);
        LobbyTests.Do(locked);
        LobbyTests.Do("tap GenericPopupManager.buttonNegative", "wait 120");
        Assert.Equal(LocalizationManager2.Instance.GetLocalizedText("specialcurrencyoptionnotenough"), LobbyTests.ShownPopup().textBody.text);
        Assert.True(Server(run, Me)["gftcds"] == null);

        // 15 again: the volume is unlocked, a gift copy of its card is the player's, and the card can be sent
        SetServerValue(run, "sp0", 15);
        LobbyTests.Do(new[] { "tap GenericPopupManager.buttonPositive", "wait 30", "tap PopupCardOptions.OnCloseClick", "wait 30" }.Concat(AwayAndBack).Concat(locked).ToArray());
        LobbyTests.Do("tap GenericPopupManager.buttonNegative", "wait 120");
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/connectingAnimation").Single());
        Assert.Equal("shown", Show(run, "PopupCardOptions.sendGift").Single());
        Assert.Equal(5, Server(run, Me)["sp0"].AsInt);
        Assert.Equal("[0]", Server(run, Me)["gftcds"].ToString());
    }

    [Fact]
    public void AWishedCardIsCraftedWithACraftTokenOfItsRarity()
    {
        using var run = new GameRun();
        // a card the player doesn't have, and a craft token of its rarity (0)
        StartInTheLobby(run, data =>
        {
            data["colcds"] = new JSONArray();
            data["cdtk"] = JSON.Parse("[0]");
        }, read: true);
        OpenProfile();
        string[] craft = { "tap ProfileItem2.OnWishedCardClickFromMyProfile 0", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30",
            "tap GenericPopupManager.buttonPositive", "wait 120" };
        // the token gone on the server: the craft is refused and the card's popup comes back, with no craft button now
        SetServerValue(run, "cdtk", new JSONArray());
        LobbyTests.Do(craft);
        Assert.Equal("[]", Server(run, Me)["colcds"].ToString());
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/connectingAnimation").Single());
        GenericPopupManager card = LobbyTests.ShownPopup();
        Assert.Equal(LocalizationManager2.Instance.GetLocalizedText("socialremovewishedcard"), card?.textButtonPositive.text);
        Assert.False(card.buttonNegative.gameObject.activeInHierarchy);

        // the token again: crafted, the card is the player's and its view offers to collect it
        SetServerValue(run, "cdtk", JSON.Parse("[0]"));
        LobbyTests.Do(new[] { "tap GenericPopupManager.Hide", "wait 30" }.Concat(AwayAndBack).Concat(craft).ToArray());
        Assert.Equal("[0]", Server(run, Me)["colcds"].ToString());
        Assert.Equal("[]", Server(run, Me)["cdtk"].ToString());
        Assert.Equal("shown", Show(run, "PopupCardOptions.collectCard").Single());
    }

    [Fact]
    public void AnExchangeTileTradesGemsForItsCraftTokenAndCoolsDown()
    {
        using var run = new GameRun();
        StartInTheLobby(run, data => data["h"] = 30);
        const string Tiles = "/SceneLobbyManager2/rewardsPopover/exchangeTilesRow/";
        // the footer's rewards popover shows the server's two tiles: 10 and 20 gems, a token each
        LobbyTests.Do("tap SceneLobbyManager2.OnFooterRewardsClick", "wait 10");
        Assert.Equal(new[] { "shown | +1 | ", "shown | +1 | ", "hidden", "hidden" }, Show(run, "LobbyRewardsPopover.exchangeTiles").Select(t => t.Split("<sprite")[0]));
        // the first tile, confirmed: 10 gems for a token of rarity 0, the overlay goes, the tile cools down for 14 days
        LobbyTests.Do("tap " + Tiles + "tile0", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60");
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/connectingAnimation").Single());
        Assert.Equal(LocalizationManager2.Instance.GetLocalizedText("rewardtitle"), LobbyTests.ShownPopup().textTitle.text);
        Assert.Equal(20, Server(run, Me)["h"].AsInt);
        Assert.Equal("[0]", Server(run, Me)["cdtk"].ToString());
        Assert.StartsWith("\"<size=-1>14", Show(run, "LobbyRewardsPopover.exchangeCosts")[0]);
        // the cooling tile tapped again: the cooling popup, as from the popover's tile
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 30", "tap SceneLobbyManager2.OnTileTapped 0", "wait 30");
        Assert.Equal(LocalizationManager2.Instance.GetLocalizedTextById(1380), LobbyTests.ShownPopup().textBody.text);

        // 5 gems left on the server: the second tile (20) is refused with the game's popup, nothing taken
        SetServerValue(run, "h", 5);
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 30", "tap " + Tiles + "tile1", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60");
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/connectingAnimation").Single());
        Assert.Equal(LocalizationManager2.Instance.GetLocalizedText("nomorediamonds"), LobbyTests.ShownPopup().textBody.text);
        Assert.Equal(5, Server(run, Me)["h"].AsInt);
        Assert.Equal("[0]", Server(run, Me)["cdtk"].ToString());
    }
}
