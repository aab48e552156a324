/*
 * Fixed settings of the game read from many places: the inline sprite tags (TextMeshPro sprite
 * assets asset2, asset4 and asset5) put in front of amounts and rarities, retry counts and
 * timeouts of the backend, ping and geo requests, audio fade times and mixer levels, a few links,
 * and the digests the backend trust anchors are checked against. The backend timeout fields are
 * not read-only: BackendOperationsManager.IncrementSafeToKillRequestPrematureTimeout raises them
 * for the rest of the run.
 */

public static class AppConfig
{
    // Inline sprite tags, one per glyph of the sprite assets.
    public static readonly string Asset2EmojiIndex3 = "<sprite=\"asset2\" index=3>";
    public static readonly string Asset2EmojiIndex5 = "<sprite=\"asset2\" index=5>";
    public static readonly string Asset2EmojiIndex21 = "<sprite=\"asset2\" index=21>";
    public static readonly string Asset2EmojiIndex67 = "<sprite=\"asset2\" index=67>";
    public static readonly string Asset2EmojiIndex69 = "<sprite=\"asset2\" index=69>";
    public static readonly string Asset2EmojiIndex75 = "<sprite=\"asset2\" index=75>";
    public static readonly string Asset2EmojiIndex77 = "<sprite=\"asset2\" index=77>";
    public static readonly string Asset2EmojiIndex108 = "<sprite=\"asset2\" index=108>";
    public static readonly string Asset2EmojiIndex109 = "<sprite=\"asset2\" index=109>";
    public static readonly string Asset4EmojiIndex0 = "<sprite=\"asset4\" index=0>";
    public static readonly string Asset4EmojiIndex1 = "<sprite=\"asset4\" index=1>";
    public static readonly string Asset4EmojiIndex2 = "<sprite=\"asset4\" index=2>";
    public static readonly string Asset4EmojiIndex3 = "<sprite=\"asset4\" index=3>";
    public static readonly string Asset4EmojiIndex4 = "<sprite=\"asset4\" index=4>";
    public static readonly string Asset4EmojiIndex5 = "<sprite=\"asset4\" index=5>";
    public static readonly string Asset4EmojiIndex6 = "<sprite=\"asset4\" index=6>";
    public static readonly string Asset4EmojiIndex7 = "<sprite=\"asset4\" index=7>";
    public static readonly string Asset4EmojiIndex8 = "<sprite=\"asset4\" index=8>";
    public static readonly string Asset4EmojiIndex9 = "<sprite=\"asset4\" index=9>";
    public static readonly string Asset4EmojiIndex10 = "<sprite=\"asset4\" index=10>";
    public static readonly string Asset4EmojiIndex11 = "<sprite=\"asset4\" index=11>";
    public static readonly string Asset4EmojiIndex14 = "<sprite=\"asset4\" index=14>";
    public static readonly string Asset4EmojiIndex15 = "<sprite=\"asset4\" index=15>";
    public static readonly string Asset4EmojiIndex16 = "<sprite=\"asset4\" index=16>";
    public static readonly string Asset4EmojiIndex17 = "<sprite=\"asset4\" index=17>";
    public static readonly string Asset4EmojiIndex18 = "<sprite=\"asset4\" index=18>";
    public static readonly string Asset4EmojiIndex19 = "<sprite=\"asset4\" index=19>";
    public static readonly string Asset4EmojiIndex20 = "<sprite=\"asset4\" index=20>";
    public static readonly string Asset4EmojiIndex21 = "<sprite=\"asset4\" index=21>";
    public static readonly string Asset5EmojiIndex0 = "<sprite=\"asset5\" index=0>";
    public static readonly string Asset5EmojiIndex6 = "<sprite=\"asset5\" index=6>";
    public static readonly string Asset5EmojiIndex7 = "<sprite=\"asset5\" index=7>";
    public static readonly string Asset5EmojiIndex8 = "<sprite=\"asset5\" index=8>";
    public static readonly string Asset5EmojiIndex9 = "<sprite=\"asset5\" index=9>";
    public static readonly string Asset5EmojiIndex10 = "<sprite=\"asset5\" index=10>";
    public static readonly string Asset5EmojiIndex11 = "<sprite=\"asset5\" index=11>";
    public static readonly string Asset5EmojiIndex12 = "<sprite=\"asset5\" index=12>";
    public static readonly string Asset5EmojiIndex13 = "<sprite=\"asset5\" index=13>";

    /// <summary>One glyph per card rarity (CardRarity rarity0..rarity4).</summary>
    public static readonly string[] Asset2EmojiGroupA = { "<sprite=\"asset2\" index=110>", "<sprite=\"asset2\" index=111>", "<sprite=\"asset2\" index=112>", "<sprite=\"asset2\" index=113>", "<sprite=\"asset2\" index=114>" };
    /// <summary>One glyph per card look level.</summary>
    public static readonly string[] Asset5EmojiGroupA = { "<sprite=\"asset5\" index=14>", "<sprite=\"asset5\" index=15>", "<sprite=\"asset5\" index=16>", "<sprite=\"asset5\" index=17>", "<sprite=\"asset5\" index=18>" };
    /// <summary>One glyph per skin rarity.</summary>
    public static readonly string[] Asset5EmojiGroupB = { "<sprite=\"asset5\" index=19>", "<sprite=\"asset5\" index=20>", "<sprite=\"asset5\" index=21>", "<sprite=\"asset5\" index=22>", "<sprite=\"asset5\" index=23>" };
    /// <summary>Wardrobe count glyphs for counts 6 to 10 (index count - 6).</summary>
    public static readonly string[] Asset5EmojiGroupC = { "<sprite=\"asset5\" index=24>", "<sprite=\"asset5\" index=25>", "<sprite=\"asset5\" index=26>", "<sprite=\"asset5\" index=27>", "<sprite=\"asset5\" index=28>" };
    /// <summary>Wardrobe count glyphs for counts 11 to 15 (index count - 11).</summary>
    public static readonly string[] Asset5EmojiGroupD = { "<sprite=\"asset5\" index=29>", "<sprite=\"asset5\" index=30>", "<sprite=\"asset5\" index=31>", "<sprite=\"asset5\" index=32>", "<sprite=\"asset5\" index=33>" };

    // Backend requests (App42Manager): attempts per request on a connection failure.
    public const int ReviewPromptCount = 3;

    // Seconds after which a request may be dropped early, per request group, and the steps by
    // which each grows after a drop (BackendOperationsManager.GetSafeToKillRequestPrematureTimeout).
    public static float LongTimeoutSeconds = 30f;
    public static float FadeSeconds = 10f;
    public static float TimeoutSeconds = 20f;
    public static float ShortTimeoutSeconds = 5f;
    public static float PromptDelaySeconds = 15f;
    public static float DefaultScale = 5f;
    public static float RetryDelaySeconds = 6f;
    public static float ShortDelaySeconds = 2f;

    // SHA-256 digests of the trust-anchor moduli assembled in BackendOperationsManager.
    public static readonly byte[] KeyMaterialA = new byte[] { 0x07, 0x4e, 0xde, 0x57, 0x58, 0x2a, 0x2b, 0xbe, 0x9b, 0x3d, 0x15, 0x54, 0xe6, 0xf6, 0xe0, 0xb2, 0xcc, 0x52, 0xd9, 0x84, 0xcc, 0x42, 0x00, 0x65, 0xc0, 0x87, 0xe5, 0xa3, 0x8c, 0x94, 0x43, 0xfd };
    public static readonly byte[] KeyMaterialB = new byte[] { 0x2a, 0xe1, 0xfe, 0x26, 0xaf, 0x36, 0x5b, 0x35, 0x7e, 0x1a, 0xf1, 0x7f, 0xed, 0x14, 0x6d, 0x1e, 0xa2, 0xad, 0x23, 0x2f, 0x79, 0x2a, 0xd2, 0xd2, 0xe8, 0xfc, 0x0a, 0x6b, 0x37, 0x2c, 0x0c, 0xcd };
    public static readonly byte[] KeyMaterialC = new byte[] { 0x3c, 0xb5, 0xba, 0x8c, 0x0a, 0x95, 0x9f, 0x7c, 0xa2, 0x97, 0x5d, 0x56, 0x60, 0x09, 0x2b, 0xa8, 0x7f, 0xd6, 0x63, 0x63, 0xae, 0x5b, 0x51, 0x4b, 0x9b, 0xdf, 0x62, 0x49, 0xae, 0x71, 0x79, 0x3e };

    // Depot pings (UrlPingManager.StartPing): resource path, parallel pings, base timeout and
    // timeout step in milliseconds, expected size (0: any).
    public const string PingUrlPath = "ping.txt";
    public const int RowCount = 2;
    public const int MaxBufferSize = 3000;
    public const int MinBufferSize = 1000;
    public const int PingPort = 0;
    /// <summary>Milliseconds the lobby waits for the pings.</summary>
    public const int MaxCacheSize = 5000;

    // Geo location lookups: rounds, request timeout (seconds) and its growth per round, pause
    // between rounds, failures taken as a blocked network, cache lifetime.
    public const int MaxSlotCount = 3;
    public const int MaxItemCount = 5;
    public const int MaxPageCount = 5;
    public const float SaveIntervalSeconds = 2f;
    public const int RetryAttempts = 3;
    public const int ThirtyDaysSeconds = 30 * 24 * 3600;
    /// <summary>Seconds before the cached IP address is fetched again.</summary>
    public const float OneHourSeconds = 3600f;

    // Failed downloads retried silently before the retry popup shows.
    public const int PageSize = 3;
    public const int Padding = 3;
    public const int Spacing = 3;
    /// <summary>Seconds of download or auto-read waiting before the long-wait notice.</summary>
    public const float TargetFrameRate = 60f;

    // Audio: fade seconds and mixer levels in decibels.
    public const float ZeroWeight = 0f;
    public const float ZeroFloat = 0f;
    public const float ZeroOffset = 0f;
    public const float FullWeight = 1f;
    public const float UnitScale = 1f;
    public const float UnitAlpha = 1f;
    public const float MaxVolume = 1f;
    public const float DefaultVolume = 0.5f;
    public const float MinVolume = 0f;
    public const float MinDecibels = -80f;

    // Game rules.
    public const int MaxPercent = 100;
    public const int ReconnectAttempts = 10;
    public const int MaxMessageLength = 1000;
    public const int SnapshotIntervalCount = 3;
    public const int WeekDays = 7;
    public const int SixteenCount = 16;
    public const int ThirtyTwoCount = 32;
    public const int Stride = 4;
    public const int SixCount = 6;
    public const int BitsPerChannel = 8;
    public const int TextureWidth = 1080;
    public const int TextureHeight = 1920;
    public const string PassTierToken = "ZZZ";

    // Links.
    public const string ProjectUrl = "https://example.com/";
    public const string TermsOfUseUrl = "https://example.com/terms";
    public const string SupportEmail = "support@example.com";
}
