/*
 * Reads one string entry from a SimpleJSON object and keeps it in a single public field. Every
 * Read method looks up its own fixed key in the object it is given and overwrites that field, so
 * the field holds the result of the latest Read call only. The methods share no other state and
 * can be called in any order. A caller runs the Read method it needs and then reads LookupValue.
 */
using SimpleJSON;
public class JsonStringReader {
/// <summary>
/// Null until a Read method runs, since the constructor sets nothing. Each Read replaces the value,
/// so after ReadOk and then ReadCommon it holds the "common" entry, not the "ok" one.
/// </summary>
public string LookupValue;
/// <summary>
/// The indexer returns a JSONNode, and SimpleJSON's implicit conversion turns it into the string
/// stored here. Every Read method below works the same way.
/// </summary>
public void ReadOnPremiumChoiceExecutedHardBased(JSONObject json){LookupValue=json["OnPremiumChoiceExecutedHardBased"];}
public void ReadAvatarCollectionStutorBody(JSONObject json){LookupValue=json["avatarcollectionstutor5body"];}
/// <summary>
/// Keys must match exactly, spaces included, so this looks up " themes listed from " with its
/// leading and trailing space, not "themes listed from".
/// </summary>
public void ReadThemesListed(JSONObject json){LookupValue=json[" themes listed from "];}
public void ReadColl2(JSONObject json){LookupValue=json["coll2"];}
/// <summary>
/// ReadEmptyKeyOne through ReadEmptyKeySeven all use the same key, so for a given object any of
/// them leaves the same value in LookupValue.
/// </summary>
public void ReadEmptyKeyOne(JSONObject json){LookupValue=json[""];}
public void ReadOk(JSONObject json){LookupValue=json["ok"];}
public void ReadAindas1(JSONObject json){LookupValue=json["aindas1"];}
public void ReadAbld2(JSONObject json){LookupValue=json["abld2"];}
/// <summary>
/// Uses the same "ok" key as ReadOk, so both give the same result for the same object.
/// </summary>
public void ReadOkConfirm(JSONObject json){LookupValue=json["ok"];}
public void ReadCommon(JSONObject json){LookupValue=json["common"];}
public void ReadOnBackendExchangeGemsException(JSONObject json){LookupValue=json["OnBackendExchangeGemsException"];}
/// <summary>
/// ReadSpaceKeyTwo and ReadSpaceKeyThree use the same single-space key as this method, so all three
/// give the same result.
/// </summary>
public void ReadSpaceKey(JSONObject json){LookupValue=json[" "];}
public void ReadSae(JSONObject json){LookupValue=json["sae"];}
public void ReadOnLoungePremiumChoiceException(JSONObject json){LookupValue=json["OnLoungePremiumChoiceException"];}
public void ReadGroupsPlannedFrom(JSONObject json){LookupValue=json[" group(s) planned from "];}
public void ReadSrvt(JSONObject json){LookupValue=json["srvt"];}
public void ReadNotificationManager(JSONObject json){LookupValue=json["NotificationManager"];}
public void ReadEmptyKeyTwo(JSONObject json){LookupValue=json[""];}
public void ReadOnPurchasingNotInitialized(JSONObject json){LookupValue=json["OnPurchasingNotInitialized"];}
public void ReadNo(JSONObject json){LookupValue=json["no"];}
public void ReadH(JSONObject json){LookupValue=json["h"];}
public void ReadPid(JSONObject json){LookupValue=json["pid"];}
public void ReadLiveOfferId(JSONObject json){LookupValue=json["liveOfferId"];}
public void ReadEmptyKeyThree(JSONObject json){LookupValue=json[""];}
public void ReadErrorTitle(JSONObject json){LookupValue=json["errortitle"];}
public void ReadSaveSlotsTitle(JSONObject json){LookupValue=json["saveslotstitle"];}
public void ReadSpns(JSONObject json){LookupValue=json["spns"];}
public void ReadVideoGlitchesLink(JSONObject json){LookupValue=json["http://www.ibuprogames.com/2015/07/02/video-glitches/ \u200e"];}
public void ReadLtwt(JSONObject json){LookupValue=json["ltwt"];}
public void ReadNeedToRestartGeneric(JSONObject json){LookupValue=json["needtorestartgeneric"];}
public void ReadSpectrumOvr(JSONObject json){LookupValue=json["spectrumovr"];}
/// <summary>
/// Reads no JSON and leaves LookupValue at its default.
/// </summary>
public JsonStringReader(){}
public void ReadLoungeBonus(JSONObject json){LookupValue=json["loungebonus"];}
public void ReadNewSaveNotice(JSONObject json){LookupValue=json["NEWSAVE: Using new save system."];}
public void ReadRemoveSentQueuedSubRequestsNotice(JSONObject json){LookupValue=json["RemoveSentQueuedSubRequests() - keeping sub-requests queued while the failed envelope was in flight:"];}
public void ReadSpaceKeyTwo(JSONObject json){LookupValue=json[" "];}
/// <summary>
/// The key is a single newline character, so only an entry stored under exactly that key matches.
/// </summary>
public void ReadNewlineKey(JSONObject json){LookupValue=json["\n"];}
public void ReadWasItFunTitle(JSONObject json){LookupValue=json["wasitfuntitle"];}
public void ReadAbpft(JSONObject json){LookupValue=json["abpft"];}
public void ReadSpaceKeyThree(JSONObject json){LookupValue=json[" "];}
public void ReadEmptyKeyFour(JSONObject json){LookupValue=json[""];}
public void ReadExplore(JSONObject json){LookupValue=json["explore"];}
public void ReadEmptyKeyFive(JSONObject json){LookupValue=json[""];}
/// <summary>
/// The whole message text is the key, colon and trailing space included, so any change to the
/// wording means the entry is no longer found.
/// </summary>
public void ReadStoreDisconnectedDetails(JSONObject json){LookupValue=json["PurchaseManagerSteam.OnStoreDisconnected(): Store disconnected details: "];}
public void ReadAvatarPackSkipped(JSONObject json){LookupValue=json["Avatar pack has been SKIPPED:"];}
public void ReadClearAvatarPacksWardrobeIndexError(JSONObject json){LookupValue=json["StorySaveBody.ClearAvatarPacksHiddenExposedWardrobe(), unsupported wardrobe index:"];}
public void ReadEmptyKeySix(JSONObject json){LookupValue=json[""];}
public void ReadSaveSlotsCopyMarked(JSONObject json){LookupValue=json["saveslotscopymarked"];}
public void ReadOnPopupCardOptionsUnlockWithSpException(JSONObject json){LookupValue=json["OnPopupCardOptionsUnlockWithSpException"];}
public void ReadOnStoryInterfaceAutoReaderActivate(JSONObject json){LookupValue=json["OnStoryInterfaceAutoReaderActivate"];}
public void ReadAsv(JSONObject json){LookupValue=json["asv"];}
public void ReadEmptyKeySeven(JSONObject json){LookupValue=json[""];}
/// <summary>
/// The full sentence, with its apostrophe and punctuation, is the lookup key. The message is only
/// used for the lookup here and is not shown or logged.
/// </summary>
public void ReadCompressedFunctionsNotice(JSONObject json){LookupValue=json["Can't use compressed functions. You need include the SharpZipLib and uncomment the define at the top of SimpleJSON"];}
}
