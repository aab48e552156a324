/*
 * Keeps every story save in ChapterLists, an array of per-slot lists. Lookups pick a slot from the
 * anthology's active save slot when none is given. Copies between slots serialize the source,
 * strip snapshot and undo data with StripSnapshotFields, and rebuild the save. Cloud sync first
 * packs the account object plus one entry per anthology and slot, keyed by ComposeId. It then
 * reads back backend ids, decoded with ModuloBundleIndex and GetPageFromId, to mark the matching
 * saves. Pending cloud JSON in accountJson waits until ProcessPendingCloudData consumes it and
 * then clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using UnityEngine.Networking;
using System.Linq;

public partial class Account
{
/// <summary>
/// In C# the remainder takes the sign of the dividend and ignores the divisor's sign, so this
/// equals value % 77. For example, 160 gives 6 and -160 gives -6. ApplyCloudSaveArray uses it to
/// get the anthology index back from a backend id.
/// </summary>
public static int ModuloBundleIndex ( int value ){
return value % -77 ;
}


/// <summary>
/// True once ProcessPendingCloudData has consumed the pending account JSON, or when none ever
/// arrived.
/// </summary>
public bool IsPendingEmpty ( ) {
return accountJson == null ;
}


/// <summary>
/// Replaces FavoriteIds2 as a whole rather than merging into it.
/// </summary>
public void ApplyJsonArrayState ( SimpleJSON.JSONArray jsonArray ){
FavoriteIds2 = GameUtils . JsonToIntList ( jsonArray ) ;
}


/// <summary>
/// Lists anthologies that are not fully available but whose first available story has a save
/// with progress in some slot. If an exception is thrown, for example from an empty
/// availableStories list, it is logged and the indices gathered so far are returned.
/// </summary>
public List < int > GetAvailableAnthologyIndices ( ) {
 List<int> fullyAvailable = GetFullyAvailableAnthologies (); List<int> result = new List<int> ();


try {
for ( int assetIdx = 0 ; assetIdx < AssetsManager . Instance2 . anthologyAssets . Count ; assetIdx ++ ){

if ( null != AssetsManager . Instance2 . anthologyAssets [ assetIdx ] ){


if ( !fullyAvailable . Contains ( AssetsManager . Instance2 . anthologyAssets [ assetIdx ] . header.index ) ){

bool found = false;
// A save with no progress yet (IsProgressUnset: no chapter played, as the save the lobby makes for a
// story only looked at) only ends the search in its own slot. Later slots are still scanned, so a save
// of the same story with progress in another slot still counts (the profile's ongoing count).
for ( int slot = 0 ; slot < ChapterLists . Length ; slot ++ ){


for ( int saveIdx = 0 ; saveIdx < ChapterLists [ slot ] . Count ; saveIdx ++ ){
if ( ChapterLists [ slot ] [ saveIdx ] . Header.Index == AssetsManager . Instance2 . anthologyAssets [ assetIdx ] . header.availableStories [ 0 ] ){

if ( ChapterLists [ slot ] [ saveIdx ] . Header.IsProgressUnset () ){
break;
}
// The Contains guard keeps each anthology index once, even when several assets report the same
// index.
if ( !result . Contains ( AssetsManager . Instance2 . anthologyAssets [ assetIdx ] . header.index ) ){
result . Add ( AssetsManager . Instance2 . anthologyAssets [ assetIdx ] . header.index );
}
found = true;
break;
}

}


if ( found ){
break;
}

}


}

}

}
}
catch ( Exception exception ){

GameUtils . LogException3 ( exception);
}


return result;
}


/// <summary>
/// Counts how often itemId appears in RecentIds and allows one more only while that count is below
/// score.RewardCount. For example, with RewardCount 2, one earlier occurrence gives true and two
/// give false.
/// </summary>
public bool CanAddLimitedItem ( int itemId , AnthologyScore score ){

if ( score == null ){
return false;
}
int count = 0;
for ( int idx = 0 ; idx < RecentIds . Count ; idx ++ ){
if ( RecentIds [ idx ] == itemId ){
count ++;
}
}


if ( count < score . RewardCount ){
return true;
}

return false;
}


/// <summary>
/// Resolves the slot before searching. With a negative slot it uses the story's anthology
/// ActiveSaveSlot, falling back to slot 1 when there is no anthology or no active slot. Returns the
/// save found or null, and never creates a save, unlike GetStorySaveSafe.
/// </summary>
public StorySaveData FindStorySave2 ( int storyIndex , int slotIndex = -1 ){

if ( slotIndex < 0 ){

AssetAnthology anthologyAsset = AssetLookup . GetAnthologyByStoryUnsafe ( storyIndex , false );
if ( null != anthologyAsset ){

AnthologySave anthologySave = FindAnthologyEntry ( anthologyAsset . header.index );
if ( anthologySave != null ){
slotIndex = anthologySave.ActiveSaveSlot;
}

if ( slotIndex < 0 ){
slotIndex = 1;
}

}else{

GameUtils.LogDebugLineIfEnabled("tmd");

slotIndex = 1;
}

}

// Explicit slot indexes get the same range check as resolved ones, and bad values are redirected
// to slot 1.
if ( slotIndex < 0 || slotIndex > ChapterLists . Length - 1 ){

slotIndex = 1;
GameUtils.LogDebugLineIfEnabled(" ");
}

for ( int idx = 1 ; idx < ChapterLists [ slotIndex ] . Count ; idx ++ ){
if ( ChapterLists [ slotIndex ] [ idx ] . Header.Index == storyIndex ){
return ChapterLists [ slotIndex ] [ idx ];
}
}


return null;
}


/// <summary>
/// Walks the array from last to first. Entries with the same Hobbies key are deduplicated through
/// SeenKeys, so the later array entry is the one kept. Each entry gets "cmec" set to 1 before
/// LoadCompact reads it, which changes the caller's JSON. A per-entry try lets the remaining
/// entries load after one fails.
/// </summary>
public void ParseCloudSaveEntries ( SimpleJSON.JSONArray entries ){
try {
for ( int entryIdx = entries.Count - 1 ; entryIdx >= 0 ; entryIdx -- ){
try {
JSONObject entry = entries[entryIdx].AsObject;
entry.Add("cmec", 1);

LobbyStoryData storyData = new LobbyStoryData();
storyData.LoadCompact ( entry , Instance . Profile );
if ( storyData.Hobbies.Length > 0 && !SeenKeys . Contains ( storyData.Hobbies ) ){
Anthologies . Add ( storyData );
SeenKeys . Add ( storyData.Hobbies );
}
}
catch ( Exception entryException ){

GameUtils . LogException3 ( entryException);
}

}
}
catch ( Exception exception ){
GameUtils . LogException3 ( exception);
}
}


/// <summary>
/// The target slot must be 1 or higher, so slot 0 can only be a source here. Counters in the copy
/// are reset to 1, and the source is invalidated only after the copy is stored and its progress
/// applied.
/// </summary>
public StorySaveData CopyStoryToSlot ( int storyIndex , int fromSlot , int toSlot ){

if ( fromSlot < 0 || fromSlot > ChapterLists . Length - 1 ||
toSlot < 1 || toSlot > ChapterLists . Length - 1 ){
GameUtils.LogDebugTextIfEnabled("s, " + fromSlot.ToString() + "" + toSlot.ToString());
return null;
}

if ( fromSlot == toSlot ){
GameUtils.LogDebugLineIfEnabled("fog" + fromSlot.ToString());
return null;
}


StorySaveData source = FindStorySave ( storyIndex , fromSlot );
if ( source == null ){
return null;
}


try {

// Serializing and reparsing gives the copy its own JSON nodes, so clearing fields on it does not
// touch the source save.
JSONObject copyJson =(JSONObject) JSON.Parse ( source . ToJsonObject ( true ) . ToString() );
if ( copyJson == null ){
GameUtils.LogDebugLineIfEnabled("FlagMesh" + storyIndex.ToString());
return null;
}

// Stripping happens before the constructor runs, so snapshot and undo fields are never loaded into
// the copy, and "sslind" already names the target slot.
StripSnapshotFields ( copyJson , toSlot );

StorySaveData copy = new StorySaveData ( copyJson , true );
copy . ChapterIndex = toSlot;

copy . ChapterSnapshots . Clear ();
copy . ChapterSnapshotGuids . Clear ();
copy . Body . TimelineIds . Clear ();
copy . Body . TimelineStarts . Clear ();
copy . Body . TimelineEnds . Clear ();
copy . Body . Priority = 1;
copy . Body . Weight = 1;
copy . Body . Tick = 1;
copy . ClearSnapUndo ();

bool replaced = false;

for ( int idx = 0 ; idx < ChapterLists [ toSlot ] . Count ; idx ++ ){
if ( ChapterLists [ toSlot ] [ idx ] . Header.Index == storyIndex ){
// OR-ing keeps flag bits already set on the save being replaced. For example, 0b01 on the copy and
// 0b10 on the old save become 0b11.
copy . Header.CachedChoice = copy . Header.CachedChoice | ChapterLists [ toSlot ] [ idx ] . Header.CachedChoice;
ChapterLists [ toSlot ] [ idx ] = copy;
replaced = true;
break;
}
}

if ( !replaced ){
ChapterLists [ toSlot ] . Add ( copy );
}

ApplyStoryProgress ( copy , 0 );
source . ClearExtraDataAndMark ();
return copy;
}catch ( Exception exception ){

GameUtils . LogExceptionWithPrefix ( exception);

}


return null;
}


/// <summary>
/// Does anything only while a commit is pending. It keeps the current Profile as PreviousStory
/// before clearing it.
/// </summary>
public void ClearBackendPassResources ( ) {
if ( IsPendingCommit ){
PreviousStory = Profile;
Profile = null;
IsPendingCommit = false;

GameUtils.LogDebugIfEnabled("OnBackendPassResourcesChangedType0");
}
}


public bool HasPendingPromotion ( ) {

bool expected =  true ;
// True when Tier is nonzero or when the balance data reports IsFdsmSet.
return Tier != 0 || GameBalance . GetInstance() . IsFdsmSet() == expected;
}


/// <summary>
/// Allowed only once days since install reach AppConfig.WeekDays and the record's SecondaryBucket
/// is not positive. It is then allowed while the label appears fewer than record.Rank times in
/// RecentEvents; for example, with Rank 3 and two earlier occurrences it returns true.
/// </summary>
public bool CanTriggerEvent ( RemoteConfigRecord record ) {

if ( GetDaysSinceInstall() >= AppConfig . WeekDays ){

if ( record . SecondaryBucket . GetValue() > 0 ){
return false;
}

int count = 0;
for ( int idx = 0 ; idx < RecentEvents . Count ; idx ++ ){
if ( RecentEvents [ idx ] . Equals ( record . Label ) ){
count ++;
}
}


if ( count < record . Rank ){
return true;
}

return false;
}


return false;
}


/// <summary>
/// Follows the same steps as CopyStoryToSlot, with these differences: slot 0 may be the target, the
/// counters are reset to 0, and the source is refreshed rather than invalidated.
/// </summary>
public StorySaveData DuplicateStorySave ( int storyIndex , int fromSlot , int toSlot ){

if ( fromSlot < 0 || fromSlot > ChapterLists . Length - 1 ||
toSlot < 0 || toSlot > ChapterLists . Length - 1 ){
GameUtils . LogDebugIfOn ( "Account.DuplicateStorySave(), slot index out of bounds, from:" + fromSlot.ToString () + ", to:" + toSlot.ToString () );
return null;
}

if ( fromSlot == toSlot ){
GameUtils . LogDebugIfOn ( "Account.DuplicateStorySave(), source and target slots are the same:" + fromSlot.ToString () );
return null;
}


StorySaveData source = FindStorySave ( storyIndex , fromSlot );
if ( source == null ){
return null;
}


try {
JSONObject copyJson = (JSONObject)JSON . Parse ( source . ToJsonObject ( true ) . ToString () );
if ( copyJson == null ){
GameUtils . LogDebugIfOn ( "Account.DuplicateStorySave(), could not parse the serialized source save, story:" + storyIndex.ToString() );
return null;
}

StripSnapshotFields ( copyJson , toSlot );

StorySaveData copy = new StorySaveData ( copyJson , true );
copy . ChapterIndex = toSlot;

copy . ChapterSnapshots . Clear ();
copy . ChapterSnapshotGuids . Clear ();
copy . Body . TimelineIds . Clear ();
copy . Body . TimelineStarts . Clear ();
copy . Body . TimelineEnds . Clear ();
copy . Body . Priority = 0;
copy . Body . Weight = 0;
copy . Body . Tick = 0;
copy . ClearSnapUndo ();

bool replaced = false;

for ( int idx = 0 ; idx < ChapterLists [ toSlot ] . Count ; idx ++ ){
if ( ChapterLists [ toSlot ] [ idx ] . Header.Index == storyIndex ){

copy . Header.CachedChoice = copy . Header.CachedChoice | ChapterLists [ toSlot ] [ idx ] . Header.CachedChoice;
ChapterLists [ toSlot ] [ idx ] = copy;
replaced = true;
break;
}
}

if ( !replaced ){
ChapterLists [ toSlot ] . Add ( copy );
}

ApplyStoryProgress ( copy , 0 );
source . ClearSnapUndo ();
return copy;
}catch ( Exception exception ){

GameUtils . LogException3 ( exception);
return null;
}

}


/// <summary>
/// Resolves the slot like FindStorySave2 but falls back to slot 0 and scans the whole slot. When no
/// save matches, it creates and appends one, so callers always get a save back.
/// </summary>
public StorySaveData GetStorySaveSafe ( int storyIndex , int slotIndex = -1 ){

if ( slotIndex < 0 ){

AssetAnthology anthologyAsset = AssetLookup . GetAnthologyByStoryUnsafe ( storyIndex , true );
if ( null != anthologyAsset ){

AnthologySave anthologySave = FindAnthologyEntry ( anthologyAsset . header.index );
if ( anthologySave != null ){
slotIndex = anthologySave.ActiveSaveSlot;
}

if ( slotIndex < 0 ){
slotIndex = 0;
}

}else{
 GameUtils . LogDebugIfOn ( "Account.GetStorySaveSafe(), tempAnthologyAsset is null, using default slot index." ); slotIndex = 0;
}

}


if ( slotIndex < 0 || slotIndex > ChapterLists . Length - 1 ){
slotIndex = 0;
GameUtils . LogDebugIfOn ( "Account.GetStorySaveSafe(), _slotIndex out of bounds." );
}


for ( int idx = 0 ; idx < ChapterLists [ slotIndex ] . Count ; idx ++ ){


if ( ChapterLists [ slotIndex ] [ idx ] . Header.Index == storyIndex ){
return ChapterLists [ slotIndex ] [ idx ];
}

}



// A new save gets the story index as both its header story index and its body anthology index.
StorySaveData created = new StorySaveData ( slotIndex );
created . Header.Index = storyIndex;
created . Body.ItemId = storyIndex;

ChapterLists [ slotIndex ] . Add ( created );

return created;
}


/// <summary>
/// Steps DailyTimer forward one mode, and any value reaching 8 wraps to HolidayMode.vacation; for
/// example, a mode of 7 becomes vacation.
/// </summary>
public HolidayMode AdvanceReadingMode ( ) {
DailyTimer = ( HolidayMode )((int) DailyTimer+ 1);
if ( ( int )DailyTimer >= 8 ){
	DailyTimer = HolidayMode . vacation;
}
return DailyTimer;
}


public bool IsStoryUnlocked ( int storyId ){

// This check is the same GiftBoxIds test that IsStoryCompleted uses, so both always agree.
return GiftBoxIds.Contains( storyId );
}


/// <summary>
/// Indexes outside 1 to Length-1, including 0, are redirected to slot 1 before the count is tested.
/// </summary>
public bool IsSlotPopulated ( int slotIndex ){
if ( slotIndex < 1 || slotIndex > ChapterLists . Length - 1 ){
slotIndex = 1;
GameUtils . LogDebugLineIfEnabled ( "Asset bundle load operation failed during parallel mode." );
}


if ( ChapterLists [ slotIndex ] . Count > 0 ){
return true;
}

return false;
}


/// <summary>
/// Element 0 of the result is the account object with its per-slot story arrays removed. Slot 0
/// reads its stories from "sto" and slot N from "sto"+N. Each further element groups one slot's
/// stories for one anthology under ComposeId(anthology, slot).
/// </summary>
public SimpleJSON.JSONArray ToCloudSaveArray ( ) {
 SimpleJSON.JSONArray result = new JSONArray ();


 SimpleJSON.JSONObject accountObject = ToJsonObject ( false );


result.Add ( accountObject );




int anthologyCount = 0;

for ( int slot = 0 ; slot < ChapterLists . Length ; slot ++ ){

List<int> anthologyIndices = new List<int>();

SimpleJSON.JSONArray stories = null;
if ( slot == 0 ){

stories = accountObject["sto"].AsArray;


accountObject.Remove("sto");
}else if ( null != accountObject ["sto" + slot.ToString()] ){

stories = accountObject["sto" + slot.ToString()].AsArray;


accountObject.Remove("sto" + slot.ToString());

}


if ( null != stories && stories.Count > 0 ){

for ( int storyIdx = 0 ; storyIdx < stories.Count ; storyIdx ++ ){


SimpleJSON.JSONObject header = stories[storyIdx].AsObject["hdr"].AsObject;
int synced = header["syn"].AsInt;
int storyIndex = header["ind"].AsInt;

// Only stories with "syn" at 0 mark their anthology as changed. A changed anthology is then sent
// with all of its stories in that slot, synced or not.
if ( 0 == synced ){

AssetAnthology anthologyAsset = AssetLookup . GetAnthologyByStoryUnsafe ( storyIndex , false );
if ( null != anthologyAsset ){
 bool alreadyListed = false; 
for ( int listIdx = 0 ; listIdx < anthologyIndices . Count ; listIdx ++ ){
if ( anthologyIndices [ listIdx ] == anthologyAsset . header.index ){
alreadyListed = true;
break;
}
}

if ( !alreadyListed ){


anthologyCount++;
anthologyIndices . Add ( anthologyAsset . header.index );
}


}else{

GameUtils . LogDebugIfEnabled ( "NEWSAVE: (save slot " + slot.ToString () + " ) Account.ToJSONArray() AssetAnthology for story index " + storyIndex.ToString() + " not found, skipping saving this story to cloud. This can happen when user changes from a language where the story is avaiable to where it is not." );
}

}



// Every story is marked synced, including ones skipped because their anthology is missing. The
// change lands in the detached story nodes that go out in the result.
header [ "syn" ] = "1";
}


// The second pass rescans the slot's full story list to gather every story belonging to each
// changed anthology.
for ( int listIdx = 0 ; listIdx < anthologyIndices . Count ; listIdx ++ ){

JSONArray anthologyStories  = new JSONArray ();


for ( int storyIdx = 0 ; storyIdx < stories.Count ; storyIdx ++ ){
SimpleJSON.JSONObject story = stories[storyIdx].AsObject;

AssetAnthology anthologyAsset = AssetLookup . GetAnthologyByStoryUnsafe ( story [ "hdr" ].AsObject [ "ind" ].AsInt , false );

if ( null != anthologyAsset && anthologyIndices[listIdx] == anthologyAsset.header.index ){
anthologyStories.Add ( story );
}

}


if ( anthologyStories.Count > 0 ){
SimpleJSON.JSONObject anthologyObject = new JSONObject ();

anthologyObject.Add ( "ind", ComposeId ( anthologyIndices[listIdx] , slot ) );

anthologyObject.Add ( "sto", anthologyStories );

result.Add ( anthologyObject );

GameUtils.LogDebugIfEnabled ( "NEWSAVE: New anthology with backend index " + ComposeId ( anthologyIndices[listIdx] , slot ).ToString() + " sent to cloud save sync." );
}

}
}
}


return result;
}


/// <summary>
/// Clears the cloud state on every save first, so only saves matched by the ids in this array end
/// up marked. Element 0 is skipped, and ids below zero are ignored.
/// </summary>
public void ApplyCloudSaveArray ( SimpleJSON.JSONArray cloudEntries ){


for ( int slot = 0 ; slot < ChapterLists . Length ; slot ++ ){
for ( int saveIdx = 0 ; saveIdx < ChapterLists [ slot ] . Count ; saveIdx ++ ){
ChapterLists [ slot ] [ saveIdx ] . Header.SetSyncLevel (0);
}
}


try {


AssetAnthology anthologyAsset = null;

if ( null != cloudEntries && cloudEntries.Count > 1 ){
for ( int entryIdx = 1 ; entryIdx < cloudEntries . Count ; entryIdx ++ ){
int backendId = cloudEntries [ entryIdx ] . AsInt;
if ( backendId >= 0 ){


int anthologyIndex = ModuloBundleIndex ( backendId );


FirebaseAnalyticsManager . GetManager() . LogParallelEvent ( false , ( ( TelemetryEventCode ) ( -4 ) ) . ToString () , ClientEventCode . gmFull . ToString (), "" + anthologyIndex.ToString() , false ,true );

int page = GetPageFromId ( backendId );

// Ids decoding to an anthology below 1, or to a page outside ChapterLists, are logged to analytics
// but change no save.
if ( anthologyIndex >= 1 && page >= 0 && page < ChapterLists . Length ){

for ( int saveIdx = 0 ; saveIdx < ChapterLists [ page ] . Count ; saveIdx ++ ){
if ( ChapterLists [ page ] [ saveIdx ] . Header.Index >= 1 ){
anthologyAsset = AssetLookup . GetAnthologyByStoryUnsafe ( ChapterLists [ page ] [ saveIdx ] . Header.Index , true );
if ( null != anthologyAsset && anthologyAsset.header.index == anthologyIndex ){


ChapterLists [ page ] [ saveIdx ] . Header.SetSyncLevel (1);

GameUtils.LogDebugIfEnabled("sfxtimeoutwarning"+ backendId.ToString() + "spectrumovr_2" + anthologyIndex + "lgbtq" + page + "There needs to be one active BackendOperationsManager script on a GameObject in your scene." + ChapterLists [ page ] [ saveIdx ] . Header.Index);

// When a save in a slot other than 0 is confirmed, slot-0 saves of the same story get their state
// reset to 0.
if ( page != 0 ){

for ( int baseIdx = 0 ; baseIdx < ChapterLists [ 0 ] . Count ; baseIdx ++ ){




if ( ChapterLists [ 0 ] [ baseIdx ] . Header.Index == ChapterLists [ page ] [ saveIdx ] . Header.Index ){
ChapterLists [ 0 ] [ baseIdx ] . Header.SetSyncLevel ( 0 );

GameUtils.LogDebugIfEnabled(" " + anthologyIndex.ToString() + "hp" + ChapterLists [ page ] [ saveIdx ] . Header.Index.ToString());


}

}
}
}
}

}

}
}
}

}
}catch ( Exception exception ){
GameUtils.LogException3(exception);

 }


}


public JsonStringReader FindFirstActiveShopItem ( ) {

// Returns the first record whose LookupValue names a product with Tickets at 1, or null when there
// is none.
for ( int idx = 0 ; idx < ChapterRecords . Count ; idx ++ ){
ProductInfo product = EntryRanking . Instance . FindEntryByNameAlpha ( ChapterRecords [ idx ] . LookupValue );
if ( product != null && product.Tickets.Value() == 1 ){
return ChapterRecords [ idx ];
}
}


return null;
}


public void LoadRangeState ( SimpleJSON.JSONObject rangeJson ){
// A null object resets both indices to -1 rather than leaving the old values.
if ( null != rangeJson ){

LastRewardIndex = rangeJson["e"].AsInt;
CurrentRankIndex = rangeJson["h"].AsInt;

}else{

LastRewardIndex = -1;
CurrentRankIndex = -1;

}

}


/// <summary>
/// Resets the state of every save in every slot to 0.
/// </summary>
public void ResetAllStoryStates ( ) {

for ( int slot = 0 ; slot < ChapterLists . Length ; slot ++ ){
for ( int saveIdx = 0 ; saveIdx < ChapterLists [ slot ] . Count ; saveIdx ++ ){
ChapterLists [ slot ] [ saveIdx ] . Header . SetSyncLevel ( 0 );
}
}

}


public void ApplyRemoteState ( SimpleJSON.JSONArray jsonArray ){
// The id list is replaced first and RemoveOwnedPendingCards is called afterwards.
AvailableIds = GameUtils . JsonToIntList ( jsonArray );
RemoveOwnedPendingCards ();
}


public void SetRewardCounter ( int counterIndex ){
// Indexes below 30 set that bit in StoryFlagsA; for example, 5 sets bit 5.
if ( counterIndex < 30 ){
GameUtils . SetBit ( ref StoryFlagsA , counterIndex );
}else if ( counterIndex < 60 ){ GameUtils . SetBit ( ref StoryFlagsB , counterIndex - 30 ); }else{ GameUtils . SetBit ( ref StoryFlagsC , counterIndex - 60); } }


public void RecordRecentEvent2 ( RemoteConfigRecord record ) {
// Labels go in arrival order with the oldest at index 0, and CanTriggerEvent counts them there.
if ( record . SecondaryBucket . GetValue() < 1900 ){


if ( RecentEvents.Count > 24 ){
RecentEvents . RemoveAt ( 0 );
}
RecentEvents . Add ( record.Label );
}
}


public void RecordRecentStory ( int storyId ) {
// Keeps a short recency list with no duplicates. When more than two ids are stored, the oldest is
// dropped before adding, so [4,5,6] plus 7 becomes [5,6,7]. An id already present is not moved.
if ( !AmbientMixerIds.Contains( storyId ) ){


if ( AmbientMixerIds.Count > 2 ){
AmbientMixerIds.RemoveAt ( 0 );
}
AmbientMixerIds.Add ( storyId );
}
}


/// <summary>
/// ShopRefreshCount is saved before loading and restored afterwards, so loaded JSON cannot
/// overwrite it. Slots are resolved before LoadFromJson reads the data. accountJson is cleared even
/// when it was empty, so an empty payload is dropped rather than retried.
/// </summary>
public void ProcessPendingCloudData ( ) {
if ( null != accountJson && accountJson.Count > 0 ){
int refreshCount = ShopRefreshCount;
isLoaded = true;
ResolveSaveSlots ( accountJson );
LoadFromJson ( accountJson, false, false );
if ( IsSyncPending ){ClearInvalidStories();IsSyncPending = false;}
ShopRefreshCount = refreshCount;
SaveAll ();
}

accountJson = null;
}


public double GetElapsedSeconds ( ) {
// Uses local wall-clock time, so a change to the device clock shifts the result.
return ( System.DateTime.Now - LastSaveTime ).TotalSeconds;
}


public bool IsStoryCompleted ( int storyId ){
return GiftBoxIds.Contains ( storyId );
}


public void RemoveSceneChoice ( int sceneId , int choiceId ){
// The key takes the form "s{scene}c{choice}"; for example, scene 12 and choice 3 give "s12c3".
// Only the first match is removed.
string choiceKey = "s" + sceneId.ToString () + "c" + choiceId.ToString ();

for ( int idx = 0 ; idx < startedChapters . Count ; idx ++ ){
if ( startedChapters [ idx ] . Equals ( choiceKey ) ){
startedChapters . RemoveAt ( idx );
return;
}
}

}


/// <summary>
/// Edits the node in place. Any object holding both "hdr" and "body" gets "sslind" set to the slot
/// and its snapshot and undo fields removed. The walk then recurses into every child of objects and
/// arrays, so nested saves are stripped too.
/// </summary>
private static void StripSnapshotFields ( SimpleJSON.JSONNode node , int slotIndex ){
if ( node == null ){
return;
}

if ( node.IsObject ){

if ( node["hdr"] != null && node["body"] != null ){

node["sslind"] = slotIndex;

node.Remove("chsnap2");
node.Remove("chsnapguid2");


SimpleJSON.JSONNode body = node["body"];
SimpleJSON.JSONNode header = node["hdr"];

if ( header.IsObject ){
header.Remove("snapundo");
header.Remove("snapundocosth");
header.Remove("snapundocostp");
header.Remove("suttl");
header.Remove("sutta");
}


if ( body.IsObject ){
body.Remove("snapundo");
body.Remove("acli20");
body.Remove("acli21");
body.Remove("acli22");
body.Remove("acliffbw20");
body.Remove("acliffbw21");
body.Remove("acliffbw22");
}

}
for ( int childIdx = 0 ; childIdx < node.Count ; childIdx ++ ){
StripSnapshotFields ( node[childIdx], slotIndex );
}
return;
}


if ( node.IsArray ){
for ( int childIdx = 0 ; childIdx < node.Count ; childIdx ++ ){
StripSnapshotFields ( node[childIdx], slotIndex );
}
return;
}
}

/// <summary>
/// Keeps the low six digits; for example, 3000042 becomes 42, and negative input keeps its sign.
/// </summary>
public static int ToBaseStoryIndex(int storyIndex) { return storyIndex % 1000000; }

/// <summary>
/// Compares the card with the first owned card whose text matches, and failing that the first
/// wished card. It returns 0 when the card's SecondNumber is higher, -1 when lower and 1 when
/// equal. With no match, it returns 0 for SecondNumber above 1 when either list has entries, and 1
/// otherwise. Any exception returns 0.
/// </summary>
public int CompareStoryPriority ( TextJoiner card ) {
try {
for ( int idx = 0 ; idx < OwnedCards.Count ; idx ++ ){

if ( card.StringifyText().Equals ( OwnedCards [ idx ] . WeaveText() ) ){
if ( card.SecondNumber > OwnedCards [ idx ] . SecondNumber ){ return 0;
}else if ( card.SecondNumber < OwnedCards [ idx ] . SecondNumber ){ return -1;
}else{ return 1; }

}
}

for ( int idx = 0 ; idx < WishedCards.Count ; idx ++ ){

if ( card.CombineText().Equals ( WishedCards [ idx ] . WeaveText() ) ){
if ( card.SecondNumber > WishedCards [ idx ] . SecondNumber ){ return 0;
}else if ( card.SecondNumber < WishedCards [ idx ] . SecondNumber ){ return -1;
}else{ return 1; }

}
}

if ( card.SecondNumber > 1 ){

if ( OwnedCards.Count > 0 || WishedCards.Count > 0 ){ return 0; }
}

}catch ( Exception exception ){

GameUtils . LogExceptionWithPrefix ( exception );
return 0;

 }
return 1;

}


public float GetCurrentProgress ( ) {
// Returns CooldownSeconds as a float.
return CooldownSeconds;
}


/// <summary>
/// Slots 0 to 4 each set their own field. Every slot inside CooldownBuffer's range is timestamped,
/// even when no field matches it, and negative slots change nothing.
/// </summary>
public void SetSlotValue ( int slot , int value ){
if ( slot == 0 ){
OverdueAmount = value;
}else if ( 1 == slot ){ PendingQuestId = value; }else if ( 2 == slot ){ DiscountLevel = value;
}else if ( 3 == slot ){ MinimumStock = value;
}else if ( 4 == slot ){ ProgressValueE = value; }

if ( slot >= 0 && slot < CooldownBuffer . Length ){CooldownBuffer [ slot ] = UnityEngine . Time . realtimeSinceStartup;}
}


public HolidayMode GetCurrentReadingMode ( ) {
return DailyTimer;
}


public void SetTimedValue ( int timerIndex , int value ){
// Index 0 is rejected along with out-of-range indexes. CooldownStartTimes must be at least as long
// as CooldownSeconds2 for the write below.
if ( timerIndex < 1 || timerIndex >= CooldownSeconds2 . Length ){return;}

CooldownSeconds2 [ timerIndex ] = value;
CooldownStartTimes [ timerIndex ] = UnityEngine . Time . realtimeSinceStartup;
}
}
