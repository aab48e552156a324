/*
 * Fills one shared set of fields from a parsed SimpleJSON object. Each ReadFieldSetNN method reads
 * one integer with no check, reads three more only when a guard key is present, and then tries to
 * decode a base64 text into Text. Every variant writes the same four integers and one string, so
 * the object holds whatever the latest call set. Values from an earlier call survive for any guard
 * a later call finds missing. Only the text step is wrapped in a try: a decode failure stores a
 * fixed fallback and passes the exception to one of two GameUtils loggers. The variants can be
 * called in any order.
 */
using SimpleJSON;
using System;

/// <summary>
/// Callers read the public fields directly after a call. No reference to the JSON is kept, and
/// nothing resets the fields, so one instance reused for several records can carry values from
/// earlier records in any field whose guard was absent.
/// </summary>
public class FeaturedCardRecord {
	/// <summary>
	/// Starts at 0 and is overwritten on every call, because every variant reads it without a
	/// presence check.
	/// </summary>
	public int FirstValue;
	/// <summary>
	/// Starts at 0 and changes only when the calling variant's guard key is present.
	/// </summary>
	public int SecondValue;
	public int ThirdValue;
	/// <summary>
	/// Decodes the text with DecodeBase64Utf8 and logs failures with LogException3. Each guard key
	/// differs from the key read after it, so the guard alone decides whether that read happens,
	/// whatever the read key holds.
	/// </summary>
	public void ReadFieldSet01(JSONObject json) {
		// No guard here, so FirstValue is replaced even when this key is absent from the record.
		FirstValue = json["ant"].AsInt;
		// A missing key in SimpleJSON gives a node that compares equal to null, so this test works
		// as a presence check rather than a value check.
		if(json["$NOTESHOW body("] != null){
			SecondValue = json["PurchaseManagerUnity.OnPurchaseFailed(): Could not find product in failed order."].AsInt;
		}
		if(json[" • "] != null){
			ThirdValue = json["specialcurrencyoptionnotenough"].AsInt;
		}
		if(json["Could not parse string container json:"] != null){
			FourthValue = json["BackendCacheManager: "].AsInt;
		}
		// The try covers only the text. An exception from the string cast or the decode skips the
		// assignment and goes to the catch, while the integers already set above keep their new
		// values.
		try {
			if(json["XXX"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["), skipped: last saveSync ack was "]);
			}
		} catch (Exception e) {
			// The fallback replaces any Text left by an earlier call, so after a failed decode
			// Text holds this fixed string and never a partial result.
			Text = "OnBackendSavePublicProfileSuccess";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Same steps as ReadFieldSet01, but the text goes through DecodeBase64Text and failures go to
	/// LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet02(JSONObject json) {
		FirstValue = json["genre_"].AsInt;
		if(json["ContentProfileThemesPage.UpdateHeaderStatus(): applied theme "] != null){
			SecondValue = json["areyousure"].AsInt;
		}
		if(json["abld"] != null){
			ThirdValue = json["socialcollectedcardopenv2"].AsInt;
		}
		if(json[""] != null){
			FourthValue = json["Critical error, could not load asset bundle:"].AsInt;
		}
		try {
			if(json[""] != null){
				// The (string) cast uses SimpleJSON's implicit conversion of the node to its
				// string value before decoding.
				Text = GameUtils.DecodeBase64Text((string) json["OnPopupStoryRestartManagerRestartStory2"]);
			}
		} catch (Exception e) {
			Text = "ProfileItem2.OnProfileThemesButtonClick(): public profile themes are disabled by the balance (fdppt)";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs failures through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet03(JSONObject json) {
		FirstValue = json["en"].AsInt;
		if(json["profilethemefreechangebody"] != null){
			SecondValue = json["importanttitle"].AsInt;
		}
		if(json["OnLoungePremiumChoicesHistorySuccess"] != null){
			ThirdValue = json["Avatar pack has been kept:"].AsInt;
		}
		if(json["msh"] != null){
			FourthValue = json["yes"].AsInt;
		}
		try {
			if(json["anthologiestitle"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["NO BUNDLE"]);
			}
		} catch (Exception e) {
			Text = "cardsvolchancesbtn1";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogException3, the same pairing as
	/// ReadFieldSet01.
	/// </summary>
	public void ReadFieldSet04(JSONObject json) {
		FirstValue = json[""].AsInt;
		if(json["no"] != null){
			SecondValue = json["["].AsInt;
		}
		if(json[">"] != null){
			ThirdValue = json["OnSketchesItemClose"].AsInt;
		}
		if(json[" "] != null){
			FourthValue = json["Asset bundle load operation failed during parallel mode."].AsInt;
		}
		try {
			if(json["OnCutsceneViewAssetsDownloadFailed"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json[" far card(s), unloading unused assets"]);
			}
		} catch (Exception e) {
			Text = "wofbutton1";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Pairs DecodeBase64Utf8 with LogExceptionWithPrefix, a combination not used by the first four
	/// variants.
	/// </summary>
	public void ReadFieldSet05(JSONObject json) {
		FirstValue = json[""].AsInt;
		if(json["Repeat Notification"] != null){
			SecondValue = json["..."].AsInt;
		}
		if(json["Plate"] != null){
			ThirdValue = json["importanttitle"].AsInt;
		}
		if(json["lf1"] != null){
			FourthValue = json["spld"].AsInt;
		}
		try {
			if(json["p"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["{gems}"]);
			}
		} catch (Exception e) {
			Text = ", clamping to ";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogException3.
	/// </summary>
	public void ReadFieldSet06(JSONObject json) {
		FirstValue = json["ltwt"].AsInt;
		if(json["apb"] != null){
			SecondValue = json["ach"].AsInt;
		}
		if(json["SceneLobbyManager2.OpenPublicProfile(): the own window theme "] != null){
			ThirdValue = json["AVATAR.CLIENT.TRINKET"].AsInt;
		}
		if(json["stat6long"] != null){
			FourthValue = json["</i>"].AsInt;
		}
		try {
			if(json["%"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["aindas1"]);
			}
		} catch (Exception e) {
			Text = "OnBackendPremiumChoiceRetry";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Pairs DecodeBase64Text with LogException3.
	/// </summary>
	public void ReadFieldSet07(JSONObject json) {
		FirstValue = json["Asset bundle assets destroyed:"].AsInt;
		if(json["areyousure"] != null){
			SecondValue = json["hoursshort"].AsInt;
		}
		if(json["idmr"] != null){
			ThirdValue = json["continue"].AsInt;
		}
		if(json["err"] != null){
			FourthValue = json["Textures/Noise256"].AsInt;
		}
		try {
			if(json["newseasonawaits"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["$cz"]);
			}
		} catch (Exception e) {
			Text = "noisedigitalovr_2";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet08(JSONObject json) {
		FirstValue = json["CLIENT.POSTEFFECTS.ANALOGGLITCH20.OVR"].AsInt;
		if(json["SceneLobbyManager2.ParkSearchFilterItem() - chip still on after restore (restore target missing?), forcing off"] != null){
			SecondValue = json["Asset bundle load operation failed during parallel mode."].AsInt;
		}
		if(json["SceneLobbyManager.ShowStorySplash() - Body index is negative."] != null){
			ThirdValue = json["CLIENT.POSTEFFECTS.ANALOGGLITCH"].AsInt;
		}
		if(json["LastUseItemStep() - could not find a give item step."] != null){
			FourthValue = json["cat"].AsInt;
		}
		try {
			if(json["sfxchatnotification"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["OnBackendAddFriendByUIDException"]);
			}
		} catch (Exception e) {
			Text = "Set Value For {0}";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet09(JSONObject json) {
		FirstValue = json["nick"].AsInt;
		if(json["cmetaotm"] != null){
			SecondValue = json["PurchaseManagerUnity.OnBackendValidateTransactionFailed()."].AsInt;
		}
		if(json["OnBackendPremiumChoiceException"] != null){
			ThirdValue = json[""].AsInt;
		}
		if(json["OnSaveSlotDuplicateRequested"] != null){
			FourthValue = json["Account.DuplicateAnthologySaveSlot(), a story save could not be copied, the target slot was cleared, anthology:"].AsInt;
		}
		try {
			if(json["signature is invalid"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["Speed"]);
			}
		} catch (Exception e) {
			Text = "aindas2";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogException3.
	/// </summary>
	public void ReadFieldSet10(JSONObject json) {
		FirstValue = json["short"].AsInt;
		if(json["\""] != null){
			SecondValue = json[""].AsInt;
		}
		if(json["$e1tr"] != null){
			ThirdValue = json["en"].AsInt;
		}
		if(json["common"] != null){
			FourthValue = json["ym"].AsInt;
		}
		try {
			if(json["/"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json[") - a cycle is already running, restart requested"]);
			}
		} catch (Exception e) {
			Text = "OnSaveSyncAnyResultFocusItem";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogException3.
	/// </summary>
	public void ReadFieldSet11(JSONObject json) {
		FirstValue = json[""].AsInt;
		if(json["SceneLobbyManager2.ResetSearchBarToHidden() - searchButton / bar row not wired, the search bar stays visible"] != null){
			SecondValue = json["+"].AsInt;
		}
		if(json["drft"] != null){
			ThirdValue = json["p"].AsInt;
		}
		if(json["StoriesSearchBalance - root key '"] != null){
			FourthValue = json["hcfc3"].AsInt;
		}
		try {
			if(json["*"] != null){
				Text = GameUtils.DecodeBase64Text((string) json[""]);
			}
		} catch (Exception e) {
			Text = "<i>";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet12(JSONObject json) {
		FirstValue = json[" via "].AsInt;
		if(json["p"] != null){
			SecondValue = json["PurchaseManagerSteam.GetProductData(): Not initialized."].AsInt;
		}
		if(json["friendsplusdetailsbody"] != null){
			ThirdValue = json["SceneLobbyManager2: daily return rewards window waits for the portrait "].AsInt;
		}
		if(json["inkr"] != null){
			FourthValue = json["getUserPublicProfile"].AsInt;
		}
		try {
			if(json["abs"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["badges"]);
			}
		} catch (Exception e) {
			// An empty fallback makes a failed decode look the same as an empty message to readers
			// of Text, so the log entry is the only sign of the failure.
			Text = "";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Starts at -1 rather than the 0 the other integers get. On a fresh instance it stays -1 until
	/// some variant finds its guard key for this field.
	/// </summary>
	public int FourthValue = -1;
	/// <summary>
	/// Starts empty and stays unchanged whenever a variant's text guard key is absent, so the read
	/// key alone never triggers a decode.
	/// </summary>
	public string Text = "";
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet13(JSONObject json) {
		FirstValue = json["OnRewardScreenAssetsDownloadSuccess"].AsInt;
		if(json["), the full themes load as before"] != null){
			SecondValue = json["fstr"].AsInt;
		}
		if(json["aind"] != null){
			ThirdValue = json["rsl"].AsInt;
		}
		if(json["_Color"] != null){
			FourthValue = json[" components from body "].AsInt;
		}
		try {
			if(json[" for "] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["cardoptionsloadingthemelostlite"]);
			}
		} catch (Exception e) {
			Text = "Asset bundle load operation failed during parallel mode.";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet14(JSONObject json) {
		FirstValue = json["gpshub"].AsInt;
		if(json["[LOG] "] != null){
			SecondValue = json["' ("].AsInt;
		}
		if(json["storyloaderr0"] != null){
			ThirdValue = json["' pending='"].AsInt;
		}
		if(json["/"] != null){
			FourthValue = json["p"].AsInt;
		}
		try {
			if(json[""] != null){
				Text = GameUtils.DecodeBase64Text((string) json["anthologiestitle"]);
			}
		} catch (Exception e) {
			Text = "love";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogException3.
	/// </summary>
	public void ReadFieldSet15(JSONObject json) {
		FirstValue = json["GeoLocationManager - could not resolve the country, using the cached one:"].AsInt;
		if(json["skinshopowned"] != null){
			SecondValue = json["fstr"].AsInt;
		}
		if(json["newuseraddrequest0"] != null){
			ThirdValue = json["(pad)"].AsInt;
		}
		if(json["plht"] != null){
			FourthValue = json["OnStoryInterfaceHeaderHideComplete"].AsInt;
		}
		try {
			if(json["Vol"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["ProfileItem.MarkAsModified() - marking user profile as modified."]);
			}
		} catch (Exception e) {
			Text = "app42error";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogException3.
	/// </summary>
	public void ReadFieldSet16(JSONObject json) {
		FirstValue = json["'"].AsInt;
		if(json["yes"] != null){
			SecondValue = json["saveslotscopyof"].AsInt;
		}
		if(json["$CHOICEMETAONETOMANY"] != null){
			ThirdValue = json["SceneRewardManager.OnEnable() - storyHeader is null."].AsInt;
		}
		if(json[" -"] != null){
			FourthValue = json[""].AsInt;
		}
		try {
			if(json["cdnerror"] != null){
				Text = GameUtils.DecodeBase64Text((string) json[" not found."]);
			}
		} catch (Exception e) {
			Text = "comp";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet17(JSONObject json) {
		FirstValue = json["ibd"].AsInt;
		if(json["</align>"] != null){
			SecondValue = json["+"].AsInt;
		}
		if(json["rows"] != null){
			ThirdValue = json["love"].AsInt;
		}
		if(json["p"] != null){
			FourthValue = json[""].AsInt;
		}
		try {
			if(json["importanttitle"] != null){
				Text = GameUtils.DecodeBase64Text((string) json[")"]);
			}
		} catch (Exception e) {
			Text = "startPlayChapter";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogException3.
	/// </summary>
	public void ReadFieldSet18(JSONObject json) {
		FirstValue = json["Critical error, could not load asset bundle:"].AsInt;
		if(json["storyAssetPackManager[i].environmentsBackList[j] is null!"] != null){
			SecondValue = json["lastFilter"].AsInt;
		}
		if(json["production"] != null){
			ThirdValue = json["retry"].AsInt;
		}
		if(json["YYY"] != null){
			FourthValue = json[""].AsInt;
		}
		try {
			if(json["OnBackendGetDropChancesException"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json[""]);
			}
		} catch (Exception e) {
			Text = "YYY";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet19(JSONObject json) {
		FirstValue = json["<line-height="].AsInt;
		if(json[""] != null){
			SecondValue = json["XXX"].AsInt;
		}
		if(json["socialgiftcollectinfodone2"] != null){
			ThirdValue = json["GeneralBalance.SearchKeyStr() - could not find key:"].AsInt;
		}
		if(json["socialrequestsharegr"] != null){
			FourthValue = json["OnPopupSaveSlotInputEndEdit"].AsInt;
		}
		try {
			if(json["NEWSAVE: Warning: Missing anthology save data, yet story save data ("] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["OnBackendRequestFriendRejectException"]);
			}
		} catch (Exception e) {
			Text = "SceneLobbyManager2.BuildStarterSpecs() - concept ";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet20(JSONObject json) {
		FirstValue = json["\""].AsInt;
		if(json["lstm"] != null){
			SecondValue = json["cmeta"].AsInt;
		}
		if(json["prw"] != null){
			ThirdValue = json[""].AsInt;
		}
		if(json["blur"] != null){
			FourthValue = json["OnChoiceExtendedPanelSlideHidden"].AsInt;
		}
		try {
			if(json[" failed after "] != null){
				Text = GameUtils.DecodeBase64Text((string) json["Video:"]);
			}
		} catch (Exception e) {
			Text = "OnBackendPremiumChoiceSuccess";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet21(JSONObject json) {
		FirstValue = json["OnAvatarScreenAssetsDownloadSuccess"].AsInt;
		if(json["{ "] != null){
			SecondValue = json["chass"].AsInt;
		}
		if(json[""] != null){
			ThirdValue = json[""].AsInt;
		}
		if(json["socialenteruseridmalformed2"] != null){
			FourthValue = json["Loaded asset bundle:"].AsInt;
		}
		try {
			if(json["YYY"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["serversync"]);
			}
		} catch (Exception e) {
			Text = "OnBackendPremiumChoiceException";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Here each guard tests the same key it reads, so a field changes exactly when its own key
	/// exists. Example on a fresh instance with {"type":3,"h":5}: FirstValue becomes 3 and
	/// SecondValue 5. ThirdValue stays 0, FourthValue stays -1 and Text stays empty, because "e",
	/// "c" and "msg64" are absent.
	/// </summary>
	public void ReadFieldSet22(JSONObject json) {
		// Read unguarded, so a record without "type" still overwrites FirstValue.
		FirstValue = json["type"].AsInt;
		if(json["h"] != null){
			SecondValue = json["h"].AsInt;
		}
		if(json["e"] != null){
			ThirdValue = json["e"].AsInt;
		}
		if(json["c"] != null){
			FourthValue = json["c"].AsInt;
		}
		try {
			// The text is decoded only when "msg64" exists. The decoder is DecodeBase64Text and
			// failures go to LogException3.
			if(json["msg64"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["msg64"]);
			}
		} catch (Exception e) {
			// On failure Text becomes empty instead of keeping a message from a previous record.
			Text = "";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogException3.
	/// </summary>
	public void ReadFieldSet23(JSONObject json) {
		FirstValue = json["errortitle"].AsInt;
		if(json[""] != null){
			SecondValue = json["energyhinttitle"].AsInt;
		}
		if(json["+"] != null){
			ThirdValue = json[""].AsInt;
		}
		if(json["ratethankyou"] != null){
			FourthValue = json[" arrived after the window moved on, not applied"].AsInt;
		}
		try {
			if(json["OnFriendsPopupSendPremClick"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["ProfileItem2._UnloadUnusedAssetsAfterPublicProfileThemeTrim(): unloading unused assets after the theme trim"]);
			}
		} catch (Exception e) {
			Text = "SceneLoungeManager.Show() failed - anthologyHeader is null.";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet24(JSONObject json) {
		FirstValue = json["QueueCustomCode() already contains this request:"].AsInt;
		if(json["lititle"] != null){
			SecondValue = json["_"].AsInt;
		}
		if(json[""] != null){
			ThirdValue = json[""].AsInt;
		}
		if(json["suttl"] != null){
			FourthValue = json["minRevision"].AsInt;
		}
		try {
			if(json[""] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json[""]);
			}
		} catch (Exception e) {
			Text = "OnCaptersSnapshotsGamePassSubscribePositive";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet25(JSONObject json) {
		FirstValue = json[" "].AsInt;
		if(json["ffd496"] != null){
			SecondValue = json["errortitle"].AsInt;
		}
		if(json["frsgcnick"] != null){
			ThirdValue = json["credo"].AsInt;
		}
		if(json["tk"] != null){
			FourthValue = json["s"].AsInt;
		}
		try {
			if(json["p"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["loungeofferexpired"]);
			}
		} catch (Exception e) {
			Text = "ok";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet26(JSONObject json) {
		FirstValue = json[""].AsInt;
		if(json["passpremiumlockeddescX"] != null){
			SecondValue = json["ok"].AsInt;
		}
		if(json["errortitle"] != null){
			ThirdValue = json["OnGetCdnDataForAvatarScreenException"].AsInt;
		}
		if(json["lobby"] != null){
			FourthValue = json["OnBackendGetPublicProfileHallOfFameMoreException"].AsInt;
		}
		try {
			if(json["creature"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["\""]);
			}
		} catch (Exception e) {
			Text = "_";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Text and logs through LogException3.
	/// </summary>
	public void ReadFieldSet27(JSONObject json) {
		FirstValue = json[" to bundle index:"].AsInt;
		if(json["OnBackendGetPublicProfileProfileItemSuccess"] != null){
			SecondValue = json["socialrequestwarnyou"].AsInt;
		}
		if(json["OnApplicationFocusBasicSyncEcxeption"] != null){
			ThirdValue = json["$cs"].AsInt;
		}
		if(json["StorySave.UpdateChapterSnapshotGuid(), chapterSnapshots/chapterSnapshotsGuids length unsync"] != null){
			FourthValue = json["InitTopMatchDataCloud()"].AsInt;
		}
		try {
			if(json["s"] != null){
				Text = GameUtils.DecodeBase64Text((string) json["OnUserpassLoginSuccess"]);
			}
		} catch (Exception e) {
			Text = "errortitle";
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Decodes with DecodeBase64Utf8 and logs through LogExceptionWithPrefix.
	/// </summary>
	public void ReadFieldSet28(JSONObject json) {
		FirstValue = json["ok"].AsInt;
		if(json["congratstitle"] != null){
			SecondValue = json["OnBackendGetIncentRewardAdSuccess"].AsInt;
		}
		if(json["odrci"] != null){
			ThirdValue = json["abcf"].AsInt;
		}
		if(json["e1es"] != null){
			FourthValue = json["OnPurchasingViewLeave"].AsInt;
		}
		try {
			// The text guard is the same key that FirstValue is read from, so a decode is
			// attempted only for records that carry that key.
			if(json["ok"] != null){
				Text = GameUtils.DecodeBase64Utf8((string) json["_TileSize"]);
			}
		} catch (Exception e) {
			Text = "Starting parallel download:";
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
}
