/// <summary>
/// Analytics event ids in blank-line groups, such as the mntOffer and mntRemAds show, close and
/// cont triples, the cdn members whose names read as one place To another, and the d1 sequence.
/// Blank lines do not affect values, and numbering runs on from mntOfferShow at 0. The members
/// under3 to under100000 are thresholds in ascending order, so their values rise with the
/// threshold; dur1m to dur12m rise in the order 1, 3, 6, 12. Inserting a member shifts every later
/// id, and renaming one changes its ToString text.
/// </summary>
public enum AnalyticsEventId
{
    mntOfferShow,
    mntOfferClose,
    mntOfferCont,

    mntRemAdsShow,
    mntRemAdsClose,
    mntRemAdsCont,

    cdnLbyLoad,
    cdnLbyLoadPt1,
    cdnLbyLoadPt2,

    cdnSplToSty,
    cdnStyToAvt,
    cdnStyToRew,
    cdnStyOnDemand,
    cdnLbyToAvt,
    cdnLbyToSpl,

    d1Open,
    d1NewUsr,
    d1BackendSt,
    d1CdnSt,
    d1LobbyOpen,
    d1LobbyOfrC0,
    d1LobbyOfrC1,
    d1LobbyOfrC2,
    d1LobbyLoaded,
    d1SigninSt,
    d1SplashCdnSt,
    d1StoryCdnSt,
    d1ChaptSt,
    d1ChaptStOfr,
    d1ChaptStOld,
    d1ChaptEnd,
    d1ChaptEndOfr,
    d1ChaptEndOld,
    d1Reward,
    d1AdSplashSt,
    d1AdSplashEnd,
    d1AdStorySt,
    d1AdStoryEnd,
    d1StoryTap,
    
    bugCmeta0Ch,
    bugDupStr,
    bugCdnDdlck,
    
    gmLocOnb,
    gmLocSett,
    gnrLocOnb,

    vidsup,
    vidnosup,

    resloadalw,
    resloadskp,

    postsup,
    postnosup,

    socEditName,
    socEditCredo,
    socEditLove,
    socEditPic,

    cdnLbyToPrf,
    cdnPrfToCut,
    
    socCutSave,
    socCutView,
    
    slt,
    cdnPrfToCrd,
    cdnLbyToWof,
    cdnWofToCut,
    cdnWofToSkt,
    cdnWofToCrd,
    cdnWofToLpt,
    
    under3,
    under10,
    under30,
    under50,
    under100,
    under500,
    under1000,
    under5000,
    under10000,
    under100000,

    bugPrgrReset,
    lbySrvTry,
    lbyCdnTry,
    bugSltOutOfRng,

    cdnStyToLng,
    cdnLbyToLng,
    cdnLbyToSks,
    
    nofw,
    dur1m,
    dur3m,
    dur6m,
    dur12m,
    subHint,
    subAvColl,
    subLdgTheme,
    subLook,
    subLngLook,
    subFwd,
    subAuto,
    subRewind,
    subUndo,
    subChpSnap,
    subSaveSlt,
    cdnLbyToSkt,
    cdnLbyToLdt,
    cens,
    intl,
    subPpTheme,
    sp,
    spins,
    gp,

    AccountSignInStart,
    FEATURE_UNAVAILABLE,
    MessageEdited,
    Show,
    accountCreated,
    activeSaveSlotOutOfRange,
    cwnabt,
    d0CliLobby,
    free,
    lba,
    liteSelected,
    progresstext1m,
    storyRestart,
    sub90,
    suggestions,
    techDefSignIn,
    unwishCard
}
