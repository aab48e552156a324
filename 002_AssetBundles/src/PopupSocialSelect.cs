/// <summary>
/// A popup whose button handlers each either open one community page or show or hide the popup
/// itself. Link handlers read their address from AssetsManager.Instance2.lobbyDataAsset at click
/// time and pass it to Application.OpenURL, so a link changed in that asset takes effect without
/// touching this class. Several handlers share the same target field. The Telegram handlers instead
/// pass a language check to GameUtils as a single true/false flag. The show and hide handlers only
/// change the gameObject's active state.
/// </summary>
public class PopupSocialSelect : UnityEngine.MonoBehaviour {
	public void OpenPinterest() {
		// Instance2 and lobbyDataAsset are read on every click, so both must be set by the time a
		// button is pressed.
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.pinterestLink);
	}
	public void OpenFacebook() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}

	/// <summary>
	/// Awake is empty, so this popup loads no state up front; every handler reads what it needs
	/// when it runs.
	/// </summary>
	private void Awake () {
	}

	public void HideSelf () {
		// Deactivating the GameObject hides the popup together with all of its children.
		gameObject.SetActive (false);
	}

	public void OpenFacebookAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}
	public void OpenYoutube() {
		// Each network reads its own field of lobbyDataAsset, and the value is handed to OpenURL
		// exactly as stored there.
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.youtubeLink);
	}
	public void OnCommunityRedditClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.redditLink);
	}
	public void OpenVkontakte() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.vkontakteLink);
	}
	public void OpenVkontakteAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.vkontakteLink);
	}
	public void OnCommunityInstagramClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.instagramLink);
	}
	public void OpenBluesky() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.blueskyLink);
	}
	public void OpenTumblr() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tumblrLink);
	}

	public void SetLanguageEnglish () {
		// Passes true only when the selected language is English. OpenTelegramLink receives
		// nothing else from here, so every other language takes its false path.
		GameUtils.OpenTelegramLink(LanguageManager.GetInstanceEleven().GetSelectedLanguage() == LanguageCode.en);

	}

	public void OnCommunityYoutubeClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.youtubeLink);
	}
	public void OpenThreads() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.threadsLink);
	}
	public void OpenBlueskyAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.blueskyLink);
	}
	public void OpenYoutubeAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.youtubeLink);
	}
	public void OpenPinterestAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.pinterestLink);
	}
	public void OpenReddit() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.redditLink);
	}
	public void HideSelfAlt1 () {
		gameObject.SetActive (false);
	}
	public void OpenTwitter() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.twitterLink);
	}
	public void ShowSelf () {
		// Reactivating shows the popup again. Start is empty, so becoming active runs no setup in
		// this class.
		gameObject.SetActive (true);
	}
	public void OpenRedditAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.redditLink);
	}
	public void OpenThreadsAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.threadsLink);
	}

	public void SetLanguageRussian () {
		// Uses OpenTelegramLinkAlt with a Russian check, so the flag is true only for
		// LanguageCode.ru.
		GameUtils.OpenTelegramLinkAlt(LanguageManager.GetInstanceThree().GetCurrentLanguageOne() == LanguageCode.ru);
	}

	public void OpenFacebookAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}
	public void OpenFacebookAlt3() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}
	public void OpenVkontakteAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.vkontakteLink);
	}
	private void Start () {
	}
	public void OpenYoutubeAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.youtubeLink);
	}

	public void OpenPinterestAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.pinterestLink);
	}
	public void OnCommunityTwitterClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.twitterLink);
	}
	public void OpenThreadsAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.threadsLink);
	}
	public void OpenThreadsAlt3() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.threadsLink);
	}
	public void ShowSelfAlt1 () {
		gameObject.SetActive (true);
	}
	public void OpenThreadsAlt4() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.threadsLink);
	}

	public void SetLanguageEnglishAlt1 () {
		// Makes the same English check as SetLanguageEnglish, but reads the language through a
		// different LanguageManager accessor.
		GameUtils.OpenTelegramLink(LanguageManager.GetInstanceThree().GetCurrentLanguageSix() == LanguageCode.en);
	}

	public void OpenThreadsAlt5() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.threadsLink);
	}

	public void OnCommunityTumblrClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tumblrLink);
	}
	public void OpenYoutubeAlt3() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.youtubeLink);
	}
	public void OpenTiktok() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void OnCommunityTelegramClick () {
		// Makes the same Russian check as SetLanguageRussian, but reads the language through
		// LanguageManager.Instance.
		GameUtils.OpenTelegramLinkAlt(LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru);
	}

	public void OpenTiktokAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void Hide () {
		gameObject.SetActive (false);
	}

	public void SetLanguageRussianAlt1 () {
		// Makes the Russian check through GetInstanceFive, and the flag is true only for
		// LanguageCode.ru.
		GameUtils.OpenTelegramLinkAlt(LanguageManager.GetInstanceFive().GetCurrentLanguageFive() == LanguageCode.ru);
	}

	public void OnCommunityTiktkoClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void OpenInstagram() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.instagramLink);
	}

	public void OpenRedditAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.redditLink);
	}
	public void OpenYoutubeAlt4() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.youtubeLink);
	}
	public void OpenBlueskyAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.blueskyLink);
	}
	public void OpenTiktokAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void SetLanguageEnglishAlt2 () {
		// Like the other English handlers, it passes true to OpenTelegramLink only for
		// LanguageCode.en.
		GameUtils.OpenTelegramLink(LanguageManager.GetInstanceTen().GetCurrentLanguageFour() == LanguageCode.en);
	}

	public void OnCommunityBlueskyClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.blueskyLink);
	}
	public void OpenBlueskyAlt3() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.blueskyLink);
	}
	public void OnCommunityVkontakteClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.vkontakteLink);
	}
	public void OpenThreadsAlt6() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.threadsLink);
	}
	/// <summary>
	/// Has the same effect as ShowSelf and its variants: the whole popup becomes active.
	/// </summary>
	public void Show () {
		gameObject.SetActive (true);
	}
	public void OnCommunityThreadsClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.threadsLink);
	}
	public void HideSelfAlt2 () {
		gameObject.SetActive (false);
	}
	public void OpenTiktokAlt3() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void OpenTwitterAlt1() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.twitterLink);
	}
	public void OpenTwitterAlt2() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.twitterLink);
	}
	public void OpenTiktokAlt4() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void OpenTiktokAlt5() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void OnCommunityFacebookClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}

	public void OnCommunityPinterestClick() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.pinterestLink);
	}
	public void OpenTiktokAlt6() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void OpenTiktokAlt7() {
		UnityEngine.Application.OpenURL (AssetsManager.Instance2.lobbyDataAsset.tiktokLink);
	}
	public void ShowSelfAlt2 () {
		gameObject.SetActive (true);
	}
}
