/*
 * Forwards UI taps and notices from an empty sketch thumbnail slot to the shared EventDispatcher
 * singleton, each as a fixed string key paired with a fixed number. Every method is a
 * parameterless public void, so it can be bound directly to a Unity UI event, and none of them
 * keeps state, so calls are independent and may come in any order. Some methods use Dispatch and
 * others TriggerOrQueueD, and a few keys are sent by more than one method with different numbers.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SketchThumbnailEmpty : MonoBehaviour
{
	/// <summary>
	/// Kept as a constant so listeners can subscribe to exactly the same key that
	/// OnSketchThumbnailEmptyClick sends.
	/// </summary>
	public const string onSketchThumbnailEmptyClick = "OnSketchThumbnailEmptyClick";


	public void ClickLessThan() => EventDispatcher.Instance.Dispatch("<", 1657f);


	public void ReportProfileSuspendedOffline() => EventDispatcher.Instance.Dispatch("profilecommonbacksuspendedoffline", 715f);


	public void ReportNoOption() => EventDispatcher.Instance.Dispatch("no", 788f);


	public void ReportTransactionId() => EventDispatcher.Instance.Dispatch("TransactionID", 989f);


	/// <summary>
	/// Sent through TriggerOrQueueD rather than Dispatch, like the other methods that use that
	/// call.
	/// </summary>
	public void ReportAtSymbol() => EventDispatcher.Instance.TriggerOrQueueD("@", 927f);


	public void ReportYesOption() => EventDispatcher.Instance.Dispatch("yes", 777f);


	/// <summary>
	/// The C# escapes make this key two backslash characters, not four.
	/// </summary>
	public void ReportDoubleBackslash() => EventDispatcher.Instance.Dispatch("\\\\", 1623f);


	public void ReportYyyKey() => EventDispatcher.Instance.Dispatch("YYY", 636f);


	public void ReportEmptyNotice() => EventDispatcher.Instance.TriggerOrQueueD("", 407f);


	public void ReportUpdateSfxOnOffState() => EventDispatcher.Instance.TriggerOrQueueD("UpdateSfxOnOffState", 677f);


	public void ReportAmplitude() => EventDispatcher.Instance.TriggerOrQueueD("Amplitude", 1884f);


	public void ReportSpaceNotice() => EventDispatcher.Instance.TriggerOrQueueD(" ", 825f);


	public void ReportCameraEnvironmentsBack() => EventDispatcher.Instance.Dispatch("CameraEnvironmentsBack", 892f);


	public void ReportImportantTitle() => EventDispatcher.Instance.TriggerOrQueueD("importanttitle", 506f);


	public void ReportE1fr() => EventDispatcher.Instance.TriggerOrQueueD("e1fr", 986f);


	public void ReportAssetTitle() => EventDispatcher.Instance.Dispatch(") assettitle(", 232f);


	public void ReportCollectionsPath() => EventDispatcher.Instance.TriggerOrQueueD("Collections/", 1113f);


	public void ReportLoungeAssetsDownloadFailed() => EventDispatcher.Instance.TriggerOrQueueD("OnLoungeScreenAssetsDownloadFailed", 1885f);


	public void ReportCongratsTitle() => EventDispatcher.Instance.Dispatch("congratstitle", 1571f);


	public void ReportAmount() => EventDispatcher.Instance.Dispatch("Amount", 128f);


	/// <summary>
	/// The only method that sends 0f as its number, and the only one whose key comes from the
	/// shared constant.
	/// </summary>
	public void OnSketchThumbnailEmptyClick() => EventDispatcher.Instance.Dispatch
	(
		onSketchThumbnailEmptyClick,
		0f
	);


	/// <summary>
	/// Uses the same single-space key as ReportSpaceNotice, but through Dispatch and with a
	/// different number.
	/// </summary>
	public void ReportSpaceTap() => EventDispatcher.Instance.Dispatch(" ", 232f);


	/// <summary>
	/// Shares the "no" key with ReportNoOption, so a listener can tell the two apart only by the
	/// number, 1908 here versus 788.
	/// </summary>
	public void ReportNoOptionAlt() => EventDispatcher.Instance.Dispatch("no", 1908f);


	public void ReportDcKey() => EventDispatcher.Instance.TriggerOrQueueD("dc", 1598f);


	public void ReportEmptyAlt() => EventDispatcher.Instance.TriggerOrQueueD("", 667f);


	public void ReportSprKey() => EventDispatcher.Instance.Dispatch("spr", 1004f);


	public void ReportSkinShopCardSelected() => EventDispatcher.Instance.Dispatch("OnSkinShopCardSelected", 1532f);


	/// <summary>
	/// The whole sentence is the key, so a listener must match it character for character.
	/// </summary>
	public void ReportAvatarCollectionsScopeMissing() => EventDispatcher.Instance.TriggerOrQueueD("SceneAvatarManager.ProcessBackendGetAvatarCollectionsResponse(): entry is missing scope fields, skipping", 1792f);


	public void ReportUid() => EventDispatcher.Instance.TriggerOrQueueD("uid", 115f);


	public void ReportEmptyThird() => EventDispatcher.Instance.TriggerOrQueueD("", 631f);


	public void ReportTradeWishCardOption1() => EventDispatcher.Instance.Dispatch("tradewishcardoption1", 403f);


	public void ReportAmt() => EventDispatcher.Instance.Dispatch("amt", 1004f);
}
