public partial class TextFormatter
{
    /// <summary>
    /// Lowercases the input with String.ToLower, which uses the current culture, then applies
    /// ordered String.Replace calls. Each call swaps every non-overlapping match, left to right, so
    /// each step sees what the earlier steps left and reordering steps changes the output. A null
    /// argument throws at the ToLower call.
    /// </summary>
    public static string DecodeFirstPass(string text)
    {
        // Lowercasing first lets the lowercase patterns match the input in any casing. Text
        // inserted by later steps keeps the casing it is written with.
        text = text.ToLower();
        text = text.Replace("abskd", "OnNeedToRestartProfileItemAnimation");
        text = text.Replace("chsnap2", "ProfileItem2.OnProfileThemeRibbonApply(): public profile themes are disabled by the balance (fdppt), the picker closes");
        text = text.Replace("्र", "app42error");
        text = text.Replace("null", "savecutsceneinfo");
        text = text.Replace("XXX", "varCondition");
        text = text.Replace("passtitletype", "<size=4500%>");
        text = text.Replace("abap", "18px");
        text = text.Replace("jp", "parallelvolume");
        text = text.Replace("smsrc", "OnLiveProfileThemesLoaderStart");
        text = text.Replace("कार्यभ", "[LoadingEnv] ");
        text = text.Replace(">", "FF7670");
        // Every "p" present at this point becomes "nam", including those just inserted. So "abap"
        // ends as "18namx" and "jp" ends as "namarallelvolume".
        text = text.Replace("p", "nam");
        text = text.Replace("BackendOperationsManager.QueueRequestSaveSync, no spld - not queueing", " is already loaded elsewhere");
        text = text.Replace("nick", " not found, replacing with ");
        text = text.Replace("ि प्रकार", "PlayerCharacterManager.UpdateComponentLink() - componentLink is null.");
        text = text.Replace("्कार", "chsnapguid2");
        text = text.Replace("iain", "drcwmemoblueprint");
        text = text.Replace("p", "{treasures}");
        text = text.Replace("Asset bundle load operation failed during parallel mode.", "assetbundleprofiledata3");
        text = text.Replace("ok", "importanttitle");
        text = text.Replace("layervideo", "OnChoiceExtendedLayerChange");
        text = text.Replace("SceneLobbyManager2.OnPublicProfileClick(): the copy of a failed push goes with the profile fetch", "sku");
        text = text.Replace("sslt", "OnPopupProfileNicknameInputCancel");
        // Newlines become "{blueprint}" only after both "p" rewrites have run, so the "p" inside
        // it survives the pass.
        text = text.Replace("\n", "{blueprint}");
        text = text.Replace("Npc animation bundle loaded but its asset is missing or mis-named:", "<mark=#FF00006A>");
        text = text.Replace("OnWheelOfFortuneClick", "</i><align=\"left\"><alpha=#FF>\n\n");
        text = text.Replace("OnSocialModeChanged", "%</b>");
        text = text.Replace("हो", "rt");
        text = text.Replace("lititle", "lsenvdrop");
        text = text.Replace("कार", " exceeds the wired click listeners (0..23), the option will NOT respond");
        text = text.Replace("OnRewardsItemClose", "lobbysearchbuttonon");
        text = text.Replace("च्छ", "\"");
        text = text.Replace("Account.MarkAllStoriesAsSynced(): marking as unsynced client anthology ", "Asset pack has been LOADED according to on demand resources data:");
        text = text.Replace("्कार", "ׂ");
        text = text.Replace(")", "+");
        text = text.Replace("Z", "socialfriendevents");
        // This step also runs after both "p" rewrites, so each "black" ends as a plain "p".
        text = text.Replace("black", "p");
        text = text.Replace("verify threw: ", "StoryNotificationsManager.PostponeNotification(): ");
        text = text.Replace("OnSaveSyncAnyResultFocusItem", "<pos=-8.48em>");
        text = text.Replace("OnRewardSubsequentEpisodeClick", "<vspace=-0.17em>");
        text = text.Replace("$SKINAPPLIED", "socialrequestsearchuid");
        text = text.Replace("</i>", "OnPurchasingViewLeave");
        text = text.Replace("asf2", "OnCutsceneViewLobbyAssetsDownloadSuccess");
        text = text.Replace("<space=-0.31em>", "cfp");
        text = text.Replace("کی", "dr");
        text = text.Replace("OnBackendGetPublicProfileProfileItemException", "$NPCFADEIN");
        return text;
    }
    /// <summary>
    /// Uses the same lowercase-then-replace scheme as DecodeFirstPass. The notes below trace where
    /// one step feeds into another.
    /// </summary>
    public static string DecodeSecondPass(string text)
    {
        text = text.ToLower();
        text = text.Replace("ratd", "', skipped");
        text = text.Replace("/", "PurchaseManagerXiaomi.OnAcknowledged(): ");
        text = text.Replace(" is still downloading, stored on arrival (free change then: ", "XXX");
        text = text.Replace("energyhinttitle", "filterRadius");
        text = text.Replace(")", "gpshub");
        text = text.Replace("AnthologySave.AddAvatarComponent(), unsupported wardrobe index:", "ok");
        text = text.Replace("namedsketchavailable", "comingsoontitle");
        text = text.Replace("anthologiestitle", "Error. MoveEnvironment(), environment ");
        text = text.Replace("ण", "erd");
        text = text.Replace("AdsManagerLP: Received RewardedVideoOnAdLoadFailedEvent", "CharacterRenderTexturePool - band blur alpha shader missing from Resources: ShaderFastBlurAlphaClient");
        text = text.Replace("cardvolsaleinfo0", "_");
        text = text.Replace("ok", "AAA");
        text = text.Replace("avatarcollectionsalltitle", "<space=-0.42em>");
        text = text.Replace("skinshopinfosumreaction", "๓");
        text = text.Replace("newrewardsitem16hint", "suttl");
        text = text.Replace("Loaded asset bundle:", ")");
        text = text.Replace("lck", "OnBackendRequestFriendAcceptException");
        text = text.Replace("errortitle", "Pop ");
        text = text.Replace("¶", "MORPH_WIPE");
        text = text.Replace("OnPopupSketchesInputCancel", "chsnap2");
        text = text.Replace("$", ",");
        text = text.Replace("$", "saveslotsdeletepos");
        text = text.Replace("ord", " ");
        text = text.Replace("%", "token");
        text = text.Replace("ok", "{0} is not a valid asset bundle.");
        text = text.Replace("gnr", "b");
        text = text.Replace("abpdl", "SceneLobbyManager2.OnLiveProfileThemesLoaderStop(): aborting the in-flight live profile themes ");
        // Every "y" present at this point becomes "ok". No later step in this pass rewrites "ok",
        // so these survive to the returned string.
        text = text.Replace("y", "ok");
        text = text.Replace("나없", "sparkles");
        text = text.Replace("XXX", "OnPopupUpdateWelcomeWhatsMoreClick");
        // The empty replacement deletes every "genre_".
        text = text.Replace("genre_", "");
        text = text.Replace("lowEndVersionAvailable", "socialcollectedcardopenv2");
        text = text.Replace("body", "lobby");
        text = text.Replace("hair", "errortitle");
        text = text.Replace("OnBackendUpdateFriendsDataException", "è”");
        text = text.Replace("@SD", " kept (was ");
        text = text.Replace("SceneLobbyManager2.GetOwnPublicProfileThemeIndexToPreload(): the own window theme ", "NEWSAVE: Warning: Missing anthology save data, yet story save data (");
        text = text.Replace("$en", "rsl");
        text = text.Replace("一覧", "â??");
        text = text.Replace("abs", "Profile data 6 bundle loaded but its asset is missing or mis-named:");
        // Newlines are matched in pairs from the left, so three newlines in a row give one
        // "adserrorbody" followed by a single newline.
        text = text.Replace("\n\n", "adserrorbody");
        text = text.Replace("UpdateVoiceOverOnOffState", " recorded under ");
        text = text.Replace(" not found.", "emotion");
        text = text.Replace("specialcurrencyoptionna", "ok");
        text = text.Replace("avind", "avtssnap1");
        text = text.Replace("USD ", "OnSettingsPopupCloseAndNeedToRestartGame");
        return text;
    }
    /// <summary>
    /// Uses the same lowercase-then-replace scheme. Several steps here depend on running before or
    /// after a later step.
    /// </summary>
    public static string DecodeThirdPass(string text)
    {
        text = text.ToLower();
        text = text.Replace("+", "discontinuedtitle");
        text = text.Replace("p", "een");
        text = text.Replace(", from:", ";");
        text = text.Replace("​", "continue");
        text = text.Replace("envlsrw", "OnBackendRequestCustomProfileSuccess");
        text = text.Replace("*", "Loaded asset bundle:");
        text = text.Replace("socialenteruseridmalformed", " path SUCCEEDED: chain loaded through the caching api");
        text = text.Replace("\n```", " ");
        text = text.Replace("OnAllCollectableCardsDownloadFailed", "\n<alpha=#C0>...\n");
        text = text.Replace("skinshopinfosumavailable", "OnBackendGetPublicProfileHallOfFameSuccess");
        text = text.Replace("There are no story splash managers!", "BackendOperationsManager.QueueRequestSaveSync, exception while initializing RSACryptoServiceProvider:");
        text = text.Replace("yes", "tutshufflereconfigbody");
        text = text.Replace("length", "UpdateSocialOnOffState");
        text = text.Replace(">", "bulkd");
        text = text.Replace(") is outside range", "e1ro");
        text = text.Replace("discount", "skinshopinfotimeddiscount");
        text = text.Replace("...", " is not a ");
        text = text.Replace("anthology", "/");
        text = text.Replace("่วม", "socialdequeusp1gettitle");
        text = text.Replace("p", "onThemeChange");
        text = text.Replace("There needs to be one active LobbyUserInterface script on a GameObject in your scene.", " ");
        text = text.Replace("restartseason", "p");
        text = text.Replace("sfxnotification", "bcttl");
        text = text.Replace("id", "placement");
        text = text.Replace("ProfileItem2.NotePublicProfileThemeMiss(): theme ", "youreceived");
        text = text.Replace("YYY", "OnLoungeLoveInterestShortcutClick");
        text = text.Replace("favchrstr2", "placement");
        text = text.Replace("−", "frsgcmsg64");
        text = text.Replace("PurchaseManagerUnity.SetState(). Changing manager state to:", "Undoprem trust-anchor digest mismatch.");
        text = text.Replace("' is not an anthology index, skipping", " could not be created");
        text = text.Replace("NEWSAVE: Retrieving additional ", "_");
        text = text.Replace("drcwmemotitle", "OnStoryChoiceClickConfimed");
        text = text.Replace("因而", "evjsonparseerror");
        text = text.Replace("दी गई है", "OnBackendGetPublicProfileProfileItemException");
        text = text.Replace("OnPopupOfferManagerContinueToPurchasingScreen", "congratstitle");
        text = text.Replace("精彩", "BuildAvatar() failed - one of components is null. Aborting.");
        text = text.Replace(")", "tutortitle");
        text = text.Replace("environment ", "skinshopinfoidentity");
        text = text.Replace("ContentProfileThemesPage.PopulateContentProfileThemes(): ", "avtssnap2");
        text = text.Replace("SceneLobbyManager2.ComputeStarterTabAvailable() - no starter concept has a name in the text pack explore tab (older text pack bundle?), tab hidden", "hintsaving");
        text = text.Replace("OnSketchThumbnailDuplicatePositive", "Asset bundle load operation failed during parallel mode.");
        text = text.Replace("OnMusicEnded", "confirmtitle");
        text = text.Replace("दी जा", "drcwmemonote");
        text = text.Replace("ok", "$SHOWHINTS");
        text = text.Replace("continue", "id");
        text = text.Replace("gmmd", "e1pl7ck3");
        return text;
    }
    /// <summary>
    /// Looks up the stored label for the kind and handles three optional values in turn. Each value
    /// either has its decimal digits written over every occurrence of its placeholder, or, when it
    /// is below its threshold, a fallback rewrite is applied instead. The first and third values
    /// need at least 1, and the second needs at least 0.
    /// </summary>
    public static string GetTextByKey(AssetBundleKind kind, int firstValue = -1, int secondValue = -1, int thirdValue = -1)
    {
        string temp = assetBundleNames[kind];
        // Both 0 and the default -1 take the else branch. For example, firstValue 3 writes "3"
        // over every occurrence of the placeholder.
        if (firstValue >= 1)
        {
            temp = temp.Replace("[LoadingEnv] registered environments unusable, registry cleared", firstValue.ToString());
        }
        else
        {
            temp = temp.Replace("Account.GetCompletedStoriesV2():", "gamepassdurationbodystore");
        }
        // Zero counts as a value here: secondValue 0 writes "0". Only negative values, including
        // the default, take the fallback.
        if (secondValue >= 0)
        {
            temp = temp.Replace("ok", secondValue.ToString());
        }
        else
        {
            temp = temp.Replace("p", "notenoughstats");
        }
        // As with the first value, 0 is treated as absent and takes the fallback branch.
        if (thirdValue >= 1)
        {
            temp = temp.Replace("भीड़", thirdValue.ToString());
        }
        else
        {
            temp = temp.Replace("Ambigious asset bundle variant chosen because there was no matching active variant: ", "Error. Trying to use $IMPORTVARS without declaring a prequel story index.");
        }
        // Normalisation runs on the fully substituted text, so the inserted digits pass through it
        // as well.
        return NormalizeLabelText(temp);
    }
    /// <summary>
    /// Applies the same three-step substitution to the label stored for the group, and returns it
    /// without normalisation. Unlike GetTextByKey, the third value counts from 0: thirdValue 0
    /// writes "0" here but takes the fallback there.
    /// </summary>
    public static string GetTextById(AssetGroup group, int firstValue = -1, int secondValue = -1, int thirdValue = -1)
    {
        string temp = assetPackNames[group];
        // Values below 1, including the default -1, take the else branch.
        if (firstValue >= 1)
        {
            temp = temp.Replace("coverSearchMore", firstValue.ToString());
        }
        else
        {
            temp = temp.Replace(" to bundle index:", "alck");
        }
        // Zero is written in as "0", and only negative values take the fallback.
        if (secondValue >= 0)
        {
            temp = temp.Replace("Retrieved Value: {0}", secondValue.ToString());
        }
        else
        {
            temp = temp.Replace("analogglitch_1", "misc");
        }
        if (thirdValue >= 0)
        {
            temp = temp.Replace("एक्स्प्रेस्स", thirdValue.ToString());
        }
        else
        {
            temp = temp.Replace("स्कर्", "p");
        }
        return temp;
    }
    /// <summary>
    /// Uses the same lowercase-then-replace scheme, with the quote and "ok" steps depending on
    /// their order.
    /// </summary>
    public static string DecodeFourthPass(string text)
    {
        text = text.ToLower();
        text = text.Replace("\"", "sponsortitle");
        text = text.Replace("「", " rtMemory:");
        text = text.Replace("HD", "42469");
        text = text.Replace("XXX", "cutsceneoptionsbody");
        text = text.Replace("null", "OnSaveSlotsUnlockContinueToPurchasingScreen");
        text = text.Replace("Critical error, could not load asset bundle:", "socialprofilesuspcantuse");
        text = text.Replace("analogglitch_1", "importanttitle");
        text = text.Replace("Starting non-parallel download:", "kode");
        text = text.Replace("OnApplicationFocusBasicSyncEcxeption", "lightmodebtn1");
        text = text.Replace("errortitle", ")");
        text = text.Replace("</i>.", "Critical error, could not load asset bundle:");
        text = text.Replace("ok", "cardsvolchancesbody1");
        text = text.Replace("lsw", "-");
        text = text.Replace("errortitle", "cuta");
        text = text.Replace("steam", "e1io");
        text = text.Replace("socialmessagefromdevstitle", "<nobr>");
        text = text.Replace("</nobr>", "AvatarCollectionsItem.OnAvatarCollectionEdit(): index out of range");
        text = text.Replace("post", "CLIENT.TIME.SEASON");
        text = text.Replace("หอ", " (skipped ");
        text = text.Replace("achiev", "Frame container asset index mismatch, correcting ");
        text = text.Replace("OnUpdateSocialEventsCounter", "AdsManagerLP: EnableAds() called");
        text = text.Replace("đến", "cnd");
        text = text.Replace("+", "ok");
        text = text.Replace("ok", "retry");
        text = text.Replace("SocialStatsUserPublicProfile.modified = false, OnAddFriendByProfileId()", "saveslotsoptionsbody");
        text = text.Replace("XXX", "0.##");
        text = text.Replace("apks", "ਥ17,34");
        text = text.Replace("cindp", "OnLoungePremiumChoicesHistorySuccess");
        text = text.Replace("sind", "PurchaseManagerUnity.OnPurchaseConfirmed(): Unknown OnPurchaseConfirmed result.");
        text = text.Replace("_not_found", "assetbundletextpack");
        text = text.Replace("body", ": ");
        text = text.Replace("PurchaseManagerSteam.InitializeUnityStoreController(): Connected!", "chapterrewindhint0");
        text = text.Replace("...", "Asset bundle load operation failed during parallel mode.");
        text = text.Replace("MORPH_WIPE", "retry");
        text = text.Replace("OnStoryAdsProviderAdSuccess", "bdgs");
        text = text.Replace("UpdateLobbyTuneOnOffState", "ok");
        text = text.Replace("CHECKSUM", "p");
        text = text.Replace("StoryChatManager.Initialize(), _chatMeta is null", "StoryChatManager.Initialize(), _chatMeta is null");
        text = text.Replace("common", "anthologiestitle");
        text = text.Replace("_ZoomA", "app42error");
        text = text.Replace("“", "\"");
        text = text.Replace("ERROR: GetSketchesDialogsBalance(), AssetsManager.Instance.headersPacksAssets is empty.", "Loaded asset bundle:");
        text = text.Replace("loop", "center");
        text = text.Replace("ratd", "skinshopunlocknow");
        text = text.Replace("ｷ", "hcfc");
        text = text.Replace("CLIENT.SCREEN.REWARD.", "OnStorySplashManagerHideAndCleanCache");
        return text;
    }
    /// <summary>
    /// Uses the same lowercase-then-replace scheme. It ends with several deleting steps that strip
    /// text out rather than swap it.
    /// </summary>
    public static string DecodeFifthPass(string text)
    {
        text = text.ToLower();
        text = text.Replace("nsktk", "socialtop");
        text = text.Replace("CharacterRenderTexturePool - band blur alpha shader missing from Resources: ShaderFastBlurAlphaClient", "OnStoryInterfaceHeaderFastForwardDisable");
        text = text.Replace("loungeskinpurchasepending", "UpdateUndoOnOffState");
        text = text.Replace("SceneAvatarManager.DeleteAvatarCollection(): null == _avatarCollection", " s ago, min interval ");
        text = text.Replace("Optional item animation bundle failed to load, continuing without it:", "achievdesc");
        text = text.Replace("PurchaseManagerUnity.RestorePurchases(). Not initialized.", "payload serialize failed: ");
        text = text.Replace("gpfastforwardtutorial", ",");
        // Carriage returns become "OOO" early in the pass. Because this text is inserted after the
        // lowercase step, it stays uppercase.
        text = text.Replace("\r", "OOO");
        text = text.Replace("fdst", "$e1es");
        text = text.Replace("UpdateComponentTitleDesc() failed - AssetAvatarComponentType.face is null.", "pm");
        text = text.Replace(" free change(s) given back: their theme choice never reached the server before the game closed (", "OnLiveProfileThemesLoaderStart");
        text = text.Replace("OnSceneStoryManagerPremiumChoiceAdsProviderAdFailed", "OnGetCdnDataBeforeOnDemandSuccess");
        text = text.Replace("passundochoicetitle", "h");
        text = text.Replace("fsd", "ZZZ");
        text = text.Replace("asp", "varConditionLockedValue");
        text = text.Replace("ok", "%");
        text = text.Replace("OnNeedToShowNoMoreEnergyPopup", "OnLobbyStartFireworksEffectAutoHide");
        text = text.Replace("\nDEF:", "/");
        text = text.Replace("gamepassdurationtitle", ":");
        text = text.Replace("avts1", "[LoadingEnv] skipped, lite game mode");
        text = text.Replace("OnLoadingThemeSelectorDownloadFailed", "FilterScrollMoveSmooth");
        text = text.Replace("OnLiveProfileThumbnailsCdnFailed", "lsenvattempt");
        text = text.Replace("MMM", "smps");
        text = text.Replace("OnConsumeEnergySuccess", "energyhinttitle");
        text = text.Replace("ok", "ibd");
        text = text.Replace("OnStoryChoiceClick", "acomp1");
        // The empty replacement deletes every "mine". Text joined by a deletion can only match the
        // steps that come after it.
        text = text.Replace("mine", "");
        text = text.Replace(" (", "_DistortionSteps");
        text = text.Replace("ERROR: StoryStepChoiceExtended.StoryStepStage.executeChoice.face: bulk choice index must be > 0.", "0");
        text = text.Replace("ERROR: GetSRABalance(), AssetsManager.Instance.headersPacksAssets is empty.", " missed ");
        text = text.Replace("rsind", "avind");
        text = text.Replace("OnProfileMessageClosed", " ");
        text = text.Replace("ddMMyyHHmmss", "OnBackendRequestShareHardException");
        text = text.Replace("oldvhs_1", "avatarcollectionssyncfull");
        text = text.Replace("var", "OnBackendPublishSketchException");
        text = text.Replace("OnLoungePremiumChoicesHistoryException", "著書");
        text = text.Replace("ProfileItem2.OnProfileThemeRibbonApply(): theme ", " (");
        text = text.Replace("गव", "p");
        // Every "-" becomes "FlagMesh", including a minus sign in front of a number, so "-1" ends
        // as "FlagMesh1".
        text = text.Replace("-", "FlagMesh");
        text = text.Replace("ops", "Asset bundle assets destroyed:");
        // The empty replacement removes every "<i>" tag.
        text = text.Replace("<i>", "");
        text = text.Replace("ant", "AssetBundleManager");
        // Every remaining "id" is deleted, wherever it occurs inside a word. For example, "video"
        // becomes "veo".
        text = text.Replace("id", "");
        text = text.Replace("rewindtitle1", "PurchaseManagerUnity.OnPurchasePendingProcess(): Could not find product in failed order.");
        text = text.Replace("ChapterSnapshotsItem.GetLastChapterSnapshotRestoreDesc(): null", "OnApplicationRestart");
        text = text.Replace("responseCode", "\r");
        return text;
    }
}
