/*
 * Keeps two lookup tables, built once when the class is first used, that map each asset group and
 * each asset bundle kind to a name template in which XXX and YYY mark where numbers go.
 * GetAssetPackName reads a pack template and swaps each marker for the caller's number or removes
 * it, giving names such as SceneStory12AssetPack3. ShortenAssetBundleName does not read the
 * tables; it passes any bundle name through a fixed chain of text replacements to get a short
 * code. Both tables are filled before any static method runs, so callers need no setup call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class TextFormatter {
	private static Dictionary<AssetGroup, string> assetPackNames;

	private static Dictionary<AssetBundleKind, string> assetBundleNames;
	
	/// <summary>
	/// Runs once, before the first use of the class. Dictionary.Add throws on a repeated key, so
	/// adding a group or kind twice here makes type initialisation fail, and every later use of the
	/// class then throws.
	/// </summary>
	static TextFormatter() {
		// Pack templates hold either no marker (a fixed name), XXX alone, or XXX followed by YYY.
		Dictionary<AssetGroup, string> packNames = new Dictionary<AssetGroup, string>();
		packNames.Add(AssetGroup.AssetAvatarPack, "assetAvatarPackXXX");
		packNames.Add(AssetGroup.AssetKeepAlivePack, "assetKeepAlivePackXXX");
		packNames.Add(AssetGroup.AssetHeadersPack2, "assetHeadersPack2");
		packNames.Add(AssetGroup.AssetHeadersPack, "assetHeadersPack");
		packNames.Add(AssetGroup.AssetAvatarExtensionPack, "assetAvatarExtensionPackXXX");
		packNames.Add(AssetGroup.AssetTextPack, "assetTextPack");
		packNames.Add(AssetGroup.SceneStory, "SceneStoryXXX");
		packNames.Add(AssetGroup.SceneStorySplash, "SceneStoryXXXSplash");
		packNames.Add(AssetGroup.ScenePurchasingView, "ScenePurchasingView");
		packNames.Add(AssetGroup.SceneCutsceneView, "SceneCutsceneView");
		packNames.Add(AssetGroup.SceneSketchView, "SceneSketchView");
		// The first index fills XXX and the second fills YYY, so the indices (12, 3) give
		// SceneStory12AssetPack3.
		packNames.Add(AssetGroup.SceneStoryAssetPack, "SceneStoryXXXAssetPackYYY");
		packNames.Add(AssetGroup.SceneStoryAssetPackSharedClient, "SceneStoryAssetPackSharedClient");
		packNames.Add(AssetGroup.SceneAnthologyAvatar, "SceneAnthologyXXXAvatar");
		packNames.Add(AssetGroup.SceneAnthologyLounge, "SceneAnthologyXXXLounge");
		packNames.Add(AssetGroup.SceneAnthologyReward, "SceneAnthologyXXXRewardYYY");
		packNames.Add(AssetGroup.AssetAnthologyPreview2, "assetAnthologyXXXPreview2");
		packNames.Add(AssetGroup.AssetLobbyData, "assetLobbyData");
		packNames.Add(AssetGroup.AssetSketchesData, "assetSketchesData");
		packNames.Add(AssetGroup.AssetLiveEventContent, "assetLiveEventContentXXX");
		packNames.Add(AssetGroup.AssetCollectableCard, "assetCollectableCardXXX");
		packNames.Add(AssetGroup.AssetLiveOfferContent, "assetLiveOfferContentXXX");
		packNames.Add(AssetGroup.AssetSketchThumbnail, "assetSketchThumbnailXXX");
		packNames.Add(AssetGroup.AssetSketchActors, "assetSketchActorsXXX");
		packNames.Add(AssetGroup.AssetLiveProfileTheme, "assetLiveProfileThemeXXX");
		packNames.Add(AssetGroup.AssetCustomFader, "assetCustomFaderXXX");
		packNames.Add(AssetGroup.AssetCustomEffects, "assetCustomEffectsXXX");
		packNames.Add(AssetGroup.AssetNpcAnimationPack, "assetNpcAnimationPackXXX");
		packNames.Add(AssetGroup.AssetItemAnimationPack, "assetItemAnimationPackXXX");
		packNames.Add(AssetGroup.AssetFrameContainer, "assetFrameContainerXXX");
		packNames.Add(AssetGroup.AssetPublicProfileTheme, "assetPublicProfileThemeXXX");
		packNames.Add(AssetGroup.AssetPublicProfileThemePreview, "assetPublicProfileThemePreviewXXX");
		packNames.Add(AssetGroup.AssetLobbyData2, "assetLobbyData2");
		packNames.Add(AssetGroup.AssetProfileData, "assetProfileData");
		packNames.Add(AssetGroup.AssetProfileData2, "assetProfileData2");
		packNames.Add(AssetGroup.AssetProfileData3, "assetProfileData3");
		packNames.Add(AssetGroup.AssetProfileData4, "assetProfileData4");
		packNames.Add(AssetGroup.AssetProfileData5, "assetProfileData5");
		packNames.Add(AssetGroup.AssetProfileData6, "assetProfileData6");
		packNames.Add(AssetGroup.AssetProfileData7, "assetProfileData7");
		packNames.Add(AssetGroup.AssetProfileDataLocalized, "assetProfileDataLocalizedXXX");
		packNames.Add(AssetGroup.AssetIconsPack, "assetIconsPackXXX");
		packNames.Add(AssetGroup.AssetProfilePack, "assetProfilePackXXX");
		assetPackNames = packNames;
		// Bundle templates are all lower case except the XXX and YYY markers. Their prefixes are
		// the ones that ShortenAssetBundleName abbreviates.
		Dictionary<AssetBundleKind, string> bundleNames = new Dictionary<AssetBundleKind, string>();
		bundleNames.Add(AssetBundleKind.AssetBundleStory, "assetbundlestoryXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleStorySplash, "assetbundlestoryXXXsplash");
		bundleNames.Add(AssetBundleKind.AssetBundleAvatarPack, "assetbundleavatarpackXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleKeepAlivePack, "assetbundlekeepalivepackXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleHeadersPack2, "assetbundleheaderspack2");
		bundleNames.Add(AssetBundleKind.AssetBundleHeadersPack, "assetbundleheaderspack");
		bundleNames.Add(AssetBundleKind.AssetBundleAvatarExtensionPack, "assetbundleavatarextensionpackXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleTextPack, "assetbundletextpack");
		bundleNames.Add(AssetBundleKind.AssetBundlePurchasingView, "assetbundlepurchasingview");
		bundleNames.Add(AssetBundleKind.AssetBundleCutsceneView, "assetbundlecutsceneview");
		bundleNames.Add(AssetBundleKind.AssetBundleSketchView, "assetbundlesketchview");
		bundleNames.Add(AssetBundleKind.AssetBundleStoryAssetPack, "assetbundlestoryXXXassetpackYYY");
		bundleNames.Add(AssetBundleKind.AssetBundleAnthologyReward, "assetbundleanthologyXXXrewardYYY");
		bundleNames.Add(AssetBundleKind.AssetBundleAnthologyAvatar, "assetbundleanthologyXXXavatar");
		bundleNames.Add(AssetBundleKind.AssetBundleAnthologyLounge, "assetbundleanthologyXXXlounge");
		bundleNames.Add(AssetBundleKind.AssetBundleAnthologyPreview2, "assetbundleanthologyXXXpreview2");
		bundleNames.Add(AssetBundleKind.AssetBundleLobbyData, "assetbundlelobbydata");
		bundleNames.Add(AssetBundleKind.AssetBundleSketchesData, "assetbundlesketchesdata");
		bundleNames.Add(AssetBundleKind.AssetBundleProfileData, "assetbundleprofiledata");
		bundleNames.Add(AssetBundleKind.AssetBundleProfileData2, "assetbundleprofiledata2");
		bundleNames.Add(AssetBundleKind.AssetBundleProfileData3, "assetbundleprofiledata3");
		bundleNames.Add(AssetBundleKind.AssetBundleProfileData4, "assetbundleprofiledata4");
		bundleNames.Add(AssetBundleKind.AssetBundleProfileData5, "assetbundleprofiledata5");
		bundleNames.Add(AssetBundleKind.AssetBundleProfileData6, "assetbundleprofiledata6");
		bundleNames.Add(AssetBundleKind.AssetBundleProfileData7, "assetbundleprofiledata7");
		bundleNames.Add(AssetBundleKind.AssetBundleProfileDataLocalized, "assetbundleprofiledatalocalizedXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleLiveEventContent, "assetbundleliveeventcontentXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleCollectableCard, "assetbundlecollectablecardXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleLiveOfferContent, "assetbundleliveoffercontentXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleSketchThumbnail, "assetbundlesketchthumbnailXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleSketchActors, "assetbundlesketchactorsXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleLiveProfileTheme, "assetbundleliveprofilethemeXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleCustomFader, "assetbundlecustomfaderXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleCustomEffects, "assetbundlecustomeffectsXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleNpcAnimationPack, "assetbundlenpcanimationpackXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleItemAnimationPack, "assetbundleitemanimationpackXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleFrameContainer, "assetbundleframecontainerXXX");
		bundleNames.Add(AssetBundleKind.AssetBundlePublicProfileTheme, "assetbundlepublicprofilethemeXXX");
		bundleNames.Add(AssetBundleKind.AssetBundlePublicProfileThemePreview, "assetbundlepublicprofilethemepreviewXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleLobbyData2, "assetbundlelobbydata2");
		bundleNames.Add(AssetBundleKind.AssetBundleCommonPack, "assetbundlecommonpackXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleIconsPack, "assetbundleiconspackXXX");
		bundleNames.Add(AssetBundleKind.AssetBundleProfilePack, "assetbundleprofilepackXXX");
		// These last three entries are plain words rather than assetbundle names.
		// ShortenAssetBundleName turns them into vrt, low and mini.
		bundleNames.Add(AssetBundleKind.Variant, "variant");
		bundleNames.Add(AssetBundleKind.LowEndVersion, "lowendversion");
		bundleNames.Add(AssetBundleKind.MiniVersion, "miniversion");
		assetBundleNames = bundleNames;
	}
	
	/// <summary>
	/// Any index below zero, including the default -1, removes its marker instead of filling it.
	/// For example, SceneStoryAssetPack with only firstIndex 5 gives SceneStory5AssetPack, and
	/// SceneAnthologyReward with no indices gives SceneAnthologyReward. Replace swaps every
	/// occurrence of a marker, and a template without that marker passes through that step
	/// unchanged.
	/// </summary>
	public static string GetAssetPackName(AssetGroup group, int firstIndex = -1, int secondIndex = -1, int thirdIndex = -1) {
		// The indexer throws KeyNotFoundException for a group that the static constructor did not
		// add.
		string name = assetPackNames[group];
		if(firstIndex >= 0) {
			name = name.Replace("XXX", firstIndex.ToString());
		} else {
			name = name.Replace("XXX", "");
		}
		if(secondIndex >= 0) {
			name = name.Replace("YYY", secondIndex.ToString());
		} else {
			name = name.Replace("YYY", "");
		}
		if(thirdIndex >= 0) {
			name = name.Replace("ZZZ", thirdIndex.ToString());
		} else {
			name = name.Replace("ZZZ", "");
		}
		return name;
	}
	
	/// <summary>
	/// Bundle name of a kind, its markers filled or removed the same way as GetAssetPackName;
	/// for example AssetBundleStoryAssetPack with 12 and 3 gives assetbundlestory12assetpack3.
	/// </summary>
	public static string GetBundleName(AssetBundleKind kind, int firstIndex = -1, int secondIndex = -1, int thirdIndex = -1) {
		string name = assetBundleNames[kind];
		name = name.Replace("XXX", firstIndex >= 0 ? firstIndex.ToString() : "");
		name = name.Replace("YYY", secondIndex >= 0 ? secondIndex.ToString() : "");
		name = name.Replace("ZZZ", thirdIndex >= 0 ? thirdIndex.ToString() : "");
		return NormalizeLabelText(name);
	}

	public static string GetAssetBundleName(AssetBundleKind kind, int firstIndex = -1, int secondIndex = -1, int thirdIndex = -1) {
		return GetBundleName(kind, firstIndex, secondIndex, thirdIndex);
	}

	public static string BuildAssetBundleName(AssetBundleKind kind, int firstIndex = -1, int secondIndex = -1, int thirdIndex = -1) {
		return GetBundleName(kind, firstIndex, secondIndex, thirdIndex);
	}

	public static string GetAssetName(AssetGroup group, int firstIndex = -1, int secondIndex = -1, int thirdIndex = -1) {
		return GetAssetPackName(group, firstIndex, secondIndex, thirdIndex);
	}

	public static string BuildSceneName(AssetGroup group, int firstIndex = -1, int secondIndex = -1, int thirdIndex = -1) {
		return GetAssetPackName(group, firstIndex, secondIndex, thirdIndex);
	}

	/// <summary>
	/// Asset bundle names are lower case, whatever case a template or caller used.
	/// </summary>
	private static string NormalizeLabelText(string name) {
		return name.ToLowerInvariant();
	}

	/// <summary>
	/// A full bundle name; short codes such as abcp are expanded.
	/// </summary>
	public static string Format(string name) {
		return ExpandAssetBundleAliases(name);
	}

	/// <summary>
	/// Lowercasing first lets mixed-case input match the lower-case patterns. The replacements then
	/// run strictly in order, each on the result of the one before. A pattern matches anywhere in
	/// the string, not only at its start. Whole assetbundle prefixes are replaced first, and short
	/// words left in the middle or at the end are replaced after them.
	/// </summary>
	public static string ShortenAssetBundleName(string name) {
		name = name.ToLower();
		name = name.Replace("assetbundlesketchview", "abskv");
		name = name.Replace("assetbundlesketchesdata", "abskd");
		name = name.Replace("assetbundlesketchthumbnail", "abskt");
		name = name.Replace("assetbundlesketchactors", "abska");
		name = name.Replace("assetbundlecommonpack", "abcp");
		name = name.Replace("assetbundlenpcanimationpack", "abnap");
		name = name.Replace("assetbundleitemanimationpack", "abiap");
		// Example: AssetBundleStory12AssetPack3 is lowered to assetbundlestory12assetpack3,
		// becomes abs12assetpack3 here, and ends as abs12asp3 at the assetpack step.
		name = name.Replace("assetbundlestory", "abs");
		name = name.Replace("assetbundleavatarpack", "abap");
		name = name.Replace("assetbundlekeepalivepack", "abkap");
		name = name.Replace("assetbundleiconspack", "abip");
		name = name.Replace("assetbundleprofilepack", "abpp");
		// This also matches inside assetbundleheaderspack2, leaving abhp2. It must run before the
		// header step, which would otherwise change the text to assetbundlehdrspack so that this
		// pattern no longer matches.
		name = name.Replace("assetbundleheaderspack", "abhp");
		name = name.Replace("assetbundleavatarextensionpack", "abaep");
		name = name.Replace("assetbundletextpack", "abtp");
		name = name.Replace("assetbundlepurchasingview", "abpv");
		name = name.Replace("assetbundlecutsceneview", "abcv");
		// Only the anthology prefix is coded here. The reward, avatar, lounge and preview words
		// after the number are shortened by the later word steps, so assetbundleanthology4reward2
		// ends as aby4rwd2.
		name = name.Replace("assetbundleanthology", "aby");
		name = name.Replace("assetbundlelobbydata2", "abld2");
		// Longer forms are listed first for lobby and profile data. For profiledatalocalized the
		// order matters: if the plain profiledata step ran first, it would leave abpdlocalized
		// instead of abpdl.
		name = name.Replace("assetbundlelobbydata", "abld");
		name = name.Replace("assetbundleprofiledatalocalized", "abpdl");
		name = name.Replace("assetbundleprofiledata7", "abpd7");
		name = name.Replace("assetbundleprofiledata6", "abpd6");
		name = name.Replace("assetbundleprofiledata5", "abpd5");
		name = name.Replace("assetbundleprofiledata4", "abpd4");
		name = name.Replace("assetbundleprofiledata3", "abpd3");
		name = name.Replace("assetbundleprofiledata2", "abpd2");
		name = name.Replace("assetbundleprofiledata", "abpd");
		name = name.Replace("assetbundleliveeventcontent", "ablec");
		name = name.Replace("assetbundlecollectablecard", "abcc");
		name = name.Replace("assetbundleliveoffercontent", "abloc");
		name = name.Replace("assetbundleliveprofiletheme", "ablpt");
		name = name.Replace("assetbundlecustomfader", "abcf");
		name = name.Replace("assetbundlecustomeffects", "abce");
		name = name.Replace("assetbundleframecontainer", "abfc");
		// This also matches the start of assetbundlepublicprofilethemepreview7, which becomes
		// abpftpreview7 here and abpftprw7 at the preview step.
		name = name.Replace("assetbundlepublicprofiletheme", "abpft");
		// The steps from here on replace single words in whatever text remains. They must follow
		// the prefix steps: the avatar step, for example, would otherwise turn
		// assetbundleavatarpack into assetbundleavtpack, which no prefix step matches.
		name = name.Replace("assetpack", "asp");
		name = name.Replace("header", "hdr");
		name = name.Replace("reward", "rwd");
		name = name.Replace("avatar", "avt");
		name = name.Replace("lounge", "lng");
		name = name.Replace("preview", "prw");
		// By this point assetbundlestory7splash has become abs7splash, and this step turns it into
		// abs7sph.
		name = name.Replace("splash", "sph");
		name = name.Replace("variant", "vrt");
		name = name.Replace("lowendversion", "low");
		name = name.Replace("miniversion", "mini");
		return name;
	}
	
}
