/*
 * Answers each purchase question from one of three sources, tried in a fixed order: the store
 * order, then the cached receipt record, then the fallback payload builder. A setter chooses which
 * sources are held, and every getter reads those same private fields, so the most recent
 * assignment decides the answer. An order, once held, always wins, even when a cached record is
 * also set. When an order is held but its product cannot be found, or its receipt is empty, each
 * getter returns its own literal instead of trying the next source. Some transaction-id getters
 * first try an override read from ExtraJson.
 */
using System;
using SimpleJSON;
public class PurchaseInfoProvider
{
	/// <summary>
	/// Read only by the transaction-id getters that have a try block. When it is null, those
	/// getters skip straight to the source chain.
	/// </summary>
	public JSONObject ExtraJson;
	/// <summary>
	/// Set to Idle by the constructor; no getter in this class reads it.
	/// </summary>
	public ValidationState State;
	/// <summary>
	/// Stored and returned by the setters and getters, but no lookup here reads it.
	/// </summary>
	UnityEngine.Purchasing.PendingOrder pendingOrder;
	/// <summary>
	/// First source in every lookup. While it is non-null, cachedRecord and fallbackSource are
	/// never consulted.
	/// </summary>
	UnityEngine.Purchasing.Order order;
	/// <summary>
	/// Last source in most lookups. It is dereferenced without a null check, so it must be set
	/// before a lookup reaches it.
	/// </summary>
	PayloadBuilder fallbackSource;
	/// <summary>
	/// Second source, used only while order is null.
	/// </summary>
	PurchaseReceipt cachedRecord;
	public PurchaseReceipt GetCachedRecord()
	{
		return cachedRecord;
	}

	public PayloadBuilder GetFallbackSource()
	{
		return fallbackSource;
	}

	/// <summary>
	/// Never reads fallbackSource, so it returns a literal even when no source has been set.
	/// </summary>
	public string GetCurrencyCode()
	{
		if (order != null)
		{
			// The null check treats a missing product as possible, and that case returns the
			// literal below instead of moving on to the next source.
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.isoCurrencyCode;
			}

			return "gpsasli";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.Currency;
		}

		return "importanttitle";
	}

	public void SetFallbackSource(PayloadBuilder source)
	{
		fallbackSource = source;
	}

	/// <summary>
	/// Takes the product definition id from the order, or ProductKey from the cached record, or the
	/// fallback context Identifier.
	/// </summary>
	public string GetProductId()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.id;
			}

			return "nick";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductKey;
		}

		// Reached only when both order and cachedRecord are null. A null fallbackSource here
		// throws NullReferenceException.
		return fallbackSource.Context.ProductId;
	}

	public void AssignFallbackSource(PayloadBuilder source)
	{
		fallbackSource = source;
	}

	public UnityEngine.Purchasing.PendingOrder GetPendingOrder()
	{
		return pendingOrder;
	}

	/// <summary>
	/// A null or empty receipt on a held order logs an error and returns a literal. It does not
	/// fall through to the cached record.
	/// </summary>
	public string GetReceipt()
	{
		if (order != null)
		{
			if (!string.IsNullOrEmpty(order.Info.Receipt))
			{
				return order.Info.Receipt;
			}

			UnityEngine.Debug.LogError(", because it is already set for ");
			return "...";
		}
		else if (cachedRecord != null)
		{
			// The cached and fallback branches return the ToString of a built object, not a stored
			// receipt string.
			return (cachedRecord.GetLoadedElsewhereMessages()).ToString();
		}

		return (fallbackSource.BuildErrorBody()).ToString();
	}

	/// <summary>
	/// Replaces both orders together. Passing a null newOrder sends later lookups to cachedRecord
	/// or fallbackSource.
	/// </summary>
	public void SetOrders(UnityEngine.Purchasing.PendingOrder newPendingOrder, UnityEngine.Purchasing.Order newOrder)
	{
		pendingOrder = newPendingOrder;
		order = newOrder;
	}

	/// <summary>
	/// Formats the price with InvariantCulture, so the decimal separator is always a period
	/// whatever the device locale. For example, 4.99 stays "4.99" and does not become "4,99".
	/// </summary>
	public string GetLocalizedPrice()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			return "GeneralBalance.SearchKeyArray() - _arrayOffset param is out of tempArray bounds for key:";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.DeveloperPayload;
		}

		return fallbackSource.Context.PriceText;
	}

	public PayloadBuilder FetchFallbackSource()
	{
		return fallbackSource;
	}

	public PayloadBuilder ReadFallbackSource()
	{
		return fallbackSource;
	}

	/// <summary>
	/// Tries the ExtraJson override first, then the order, record and fallback chain that
	/// GetOrderTransactionId uses.
	/// </summary>
	public string GetTransactionIdOrJsonValue()
	{
		// Any exception from indexing or casting the JSON is logged and swallowed, so bad
		// ExtraJson content still leads to the source chain.
		try
		{
			if (null != ExtraJson && ExtraJson["areyousure"]["ZZZ"] != null)
			{
				return (string)ExtraJson["skinshopfree"]["SceneLobbyManager2: exchange confirmed for tile "];
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}

		// Reached when ExtraJson is null, the checked node is null, or the JSON read threw.
		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	/// <summary>
	/// Returns "USD" both when the order's product is missing and when no order or record is held.
	/// It never touches fallbackSource.
	/// </summary>
	public string GetCurrencyOrDefault()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.isoCurrencyCode;
			}

			return "USD";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.Currency;
		}

		return "USD";
	}

	public string GetProductIdOrDefault()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.id;
			}

			return "$ENVFADE";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductKey;
		}

		return fallbackSource.Context.ProductId;
	}

	/// <summary>
	/// Example: with an order held and FindProduct returning null, the result is "". With no order
	/// and a record held, the result is its ProductKey.
	/// </summary>
	public string GetProductIdOrEmpty()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.id;
			}

			return "";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductKey;
		}

		return fallbackSource.Context.ProductId;
	}

	/// <summary>
	/// Has no JSON override. The order's TransactionID is returned as it is, even when empty,
	/// because only null-ness of the order is checked.
	/// </summary>
	public string GetOrderTransactionId()
	{
		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	/// <summary>
	/// The order branch returns storeSpecificId and the cached branch returns ProductId, not
	/// ProductKey. The fallback returns the same Identifier as the product-id getters.
	/// </summary>
	public string GetStoreSpecificId()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.storeSpecificId;
			}

			return "Snapshots/";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductId;
		}

		return fallbackSource.Context.ProductId;
	}

	public string GetPurchaseTransactionId()
	{
		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	public string GetProductIdWithFallback()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.id;
			}

			return "love";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductKey;
		}

		return fallbackSource.Context.ProductId;
	}

	public UnityEngine.Purchasing.PendingOrder FetchPendingOrder()
	{
		return pendingOrder;
	}

	public PurchaseReceipt FetchCachedRecord()
	{
		return cachedRecord;
	}

	/// <summary>
	/// Same chain as GetTransactionIdOrJsonValue, but failures are logged through LogException3.
	/// </summary>
	public string GetJsonOverrideOrTransactionId()
	{
		try
		{
			if (null != ExtraJson && ExtraJson[" ("]["spr"] != null)
			{
				return (string)ExtraJson["OnNeedToShowNoMoreEnergyPopup"]["$PLAYVOICEOVER"];
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}

		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	public string GetProductIdOrBundleDefault()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.id;
			}
			return "assetbundlecommonpack";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductKey;
		}

		return fallbackSource.Context.ProductId;
	}

	/// <summary>
	/// Same three-way choice as GetReceipt, with different logged text, literal, record message set
	/// and builder body.
	/// </summary>
	public string GetReceiptText()
	{
		if (order != null)
		{
			if (!string.IsNullOrEmpty(order.Info.Receipt))
			{
				return order.Info.Receipt;
			}

			UnityEngine.Debug.LogError("anthology");
			return "OnChapterSnapshotRestoreExecute";
		}
		else if (cachedRecord != null)
		{
			return (cachedRecord.GetLaterMessages()).ToString();
		}

		return (fallbackSource.BuildStoreConnectBody()).ToString();
	}

	public UnityEngine.Purchasing.PendingOrder ReadPendingOrder()
	{
		return pendingOrder;
	}

	public string GetProductIdOrNotFound()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.id;
			}

			return " not found, replacing with ";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductKey;
		}

		return fallbackSource.Context.ProductId;
	}

	public string GetTransactionIdentifier()
	{
		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	/// <summary>
	/// Three possible outcomes: the store currency code, "ok" when the order's product is missing,
	/// or a fixed literal when neither order nor record is held.
	/// </summary>
	public string GetCurrencyCodeOrOk()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.isoCurrencyCode;
			}

			return "ok";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.Currency;
		}

		return ("Error. MoveEnvironment(), environment ");
	}

	public string GetReceiptWithChoiceFallback()
	{
		if (order != null)
		{
			if (!string.IsNullOrEmpty(order.Info.Receipt))
			{
				return order.Info.Receipt;
			}

			UnityEngine.Debug.LogError("PremiumChoicePurchased(2) - Could not parse choice data:");
			return "uid";
		}
		else if (cachedRecord != null)
		{
			return (cachedRecord.GetLowPriorityMessages()).ToString();
		}

		return (fallbackSource.BuildColorDriftBody()).ToString();
	}

	public PayloadBuilder LoadFallbackSource()
	{
		return fallbackSource;
	}

	public string GetReceiptOrRetry()
	{
		if (order != null)
		{
			if (!string.IsNullOrEmpty(order.Info.Receipt))
			{
				return order.Info.Receipt;
			}

			UnityEngine.Debug.LogError("acomp");
			return "retry";
		}
		else if (cachedRecord != null)
		{
			return (cachedRecord.GetValidationMessages()).ToString();
		}

		return (fallbackSource.BuildExplorePanelBody()).ToString();
	}

	public PayloadBuilder QueryFallbackSource()
	{
		return fallbackSource;
	}

	/// <summary>
	/// "0.000" is a fixed literal, not a formatted number, so it does not follow the precision of
	/// the store price string.
	/// </summary>
	public string GetLocalizedPriceOrZero()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			return ("0.000");
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.DeveloperPayload;
		}

		return fallbackSource.Context.PriceText;
	}

	public void UpdateFallbackSource(PayloadBuilder source)
	{
		fallbackSource = source;
	}

	public string GetTransactionIdFromProfileJson()
	{
		try
		{
			if (null != ExtraJson && ExtraJson[""]["ProfileItem2.OnPublicProfileThemeDownloadFailed(): theme "] != null)
			{
				return (string)ExtraJson["wasitfuntitle"][". "];
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}

		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	public string GetTransactionIdFromGiftJson()
	{
		try
		{
			if (null != ExtraJson && ExtraJson[("<i>")]["OnBackendRequestSendGiftCardException"] != null)
			{
				return (string)ExtraJson[", direction "]["storyAssetPackManager[i].environmentsBackList[j] is null!"];
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}

		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	public void ApplyFallbackSource(PayloadBuilder source)
	{
		fallbackSource = source;
	}

	/// <summary>
	/// Same effect as SetOrders.
	/// </summary>
	public void AssignOrders(UnityEngine.Purchasing.PendingOrder newPendingOrder, UnityEngine.Purchasing.Order newOrder)
	{
		pendingOrder = newPendingOrder;
		order = newOrder;
	}

	public string GetStoreSpecificIdOrEmpty()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.storeSpecificId;
			}

			return ("");
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductId;
		}

		return fallbackSource.Context.ProductId;
	}

	public string GetLocalizedPriceOrEmpty()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			return "";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.DeveloperPayload;
		}

		return fallbackSource.Context.PriceText;
	}

	/// <summary>
	/// Checks and reads the same node. Example: ExtraJson {"p":{"order":"A1"}} returns "A1" through
	/// SimpleJSON's string conversion of the node. Without that node, the order chain decides.
	/// </summary>
	public string GetJsonOrderOrTransactionId()
	{
		try
		{
			if (null != ExtraJson && ExtraJson["p"]["order"] != null)
			{
				return (string)ExtraJson["p"]["order"];
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}

		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	public PayloadBuilder PeekFallbackSource()
	{
		return fallbackSource;
	}

	/// <summary>
	/// Same chain as GetOrderTransactionId, with no JSON override.
	/// </summary>
	public string GetTransactionIdOnly()
	{
		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	public UnityEngine.Purchasing.PendingOrder PeekPendingOrder()
	{
		return pendingOrder;
	}

	public string GetTransactionIdValue()
	{
		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	/// <summary>
	/// While an order is held, a newly set record has no effect on lookups until the order is
	/// cleared to null.
	/// </summary>
	public void SetCachedRecord(PurchaseReceipt record)
	{
		cachedRecord = record;
	}

	public PurchaseReceipt ReadCachedRecord()
	{
		return cachedRecord;
	}

	public void ChangeFallbackSource(PayloadBuilder source)
	{
		fallbackSource = source;
	}

	public UnityEngine.Purchasing.PendingOrder LoadPendingOrder()
	{
		return pendingOrder;
	}

	/// <summary>
	/// Like GetStoreSpecificId; only the literal for a missing product differs.
	/// </summary>
	public string GetStoreSpecificIdOrP()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.storeSpecificId;
			}

			return ("p");
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductId;
		}

		return fallbackSource.Context.ProductId;
	}

	public string GetLocalizedPriceOrFlagMesh()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			return ("FlagMesh");
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.DeveloperPayload;
		}

		return fallbackSource.Context.PriceText;
	}

	public PurchaseReceipt LoadCachedRecord()
	{
		return cachedRecord;
	}

	/// <summary>
	/// Same effect as SetOrders, replacing both orders at once.
	/// </summary>
	public void ReplaceOrders(UnityEngine.Purchasing.PendingOrder newPendingOrder, UnityEngine.Purchasing.Order newOrder)
	{
		pendingOrder = newPendingOrder;
		order = newOrder;
	}

	public PurchaseReceipt QueryCachedRecord()
	{
		return cachedRecord;
	}

	public string GetStoreSpecificIdOrWind()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.definition.storeSpecificId;
			}

			return "wind";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.ProductId;
		}

		return fallbackSource.Context.ProductId;
	}

	/// <summary>
	/// Override attempt and logging match GetTransactionIdFromProfileJson; only the JSON keys
	/// differ.
	/// </summary>
	public string GetTransactionIdFromEnvelopeJson()
	{
		try
		{
			if (null != ExtraJson && ExtraJson["c"]["envls"] != null)
			{
				return (string)ExtraJson["AssetBundleManager"]["[Lounge] dual-payment look without a resolvable store price, currency method only: "];
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}

		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	public UnityEngine.Purchasing.PendingOrder QueryPendingOrder()
	{
		return pendingOrder;
	}

	public string GetLocalizedPriceOrRetry()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return "retry";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.DeveloperPayload;
		}

		return fallbackSource.Context.PriceText;
	}

	/// <summary>
	/// The no-source literal differs from the missing-product literal. Callers can therefore tell
	/// "order held, product missing" apart from "nothing held".
	/// </summary>
	public string GetCurrencyCodeOrLoginDefault()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.isoCurrencyCode;
			}

			return "OnAppleLoginSuccess";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.Currency;
		}

		return "XXX";
	}

	public string GetCurrencyCodeOrProfileDefault()
	{
		if (order != null)
		{
			UnityEngine.Purchasing.Product product = IPurchaseManager.FindProduct(order);
			if (product != null)
			{
				return product.metadata.isoCurrencyCode;
			}

			return "ok";
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.Currency;
		}

		return ("assetbundleprofiledata3");
	}

	/// <summary>
	/// Starts with no source at all. Until a record or fallback source is set, any lookup that
	/// reaches fallbackSource throws, while the currency getters return their literals.
	/// </summary>
	public PurchaseInfoProvider()
	{
		State = ValidationState.Idle;

		pendingOrder = null;
		order = null;
		fallbackSource = null;
		cachedRecord = null;
	}

	public void AssignCachedRecord(PurchaseReceipt record)
	{
		cachedRecord = record;
	}

	/// <summary>
	/// Failures are logged through LogException3, then the usual order, record and fallback chain
	/// applies.
	/// </summary>
	public string GetTransactionIdFromLoungeJson()
	{
		try
		{
			if (null != ExtraJson && ExtraJson["loungenotavailable"]["skinshopinfotimeddiscount"] != null)
			{
				return (string)ExtraJson["OnBackendPassResourcesChangedType0"]["lightmodebtn0"];
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}

		if (order != null)
		{
			return order.Info.TransactionID;
		}
		else if (cachedRecord != null)
		{
			return cachedRecord.TransactionId;
		}

		return fallbackSource.FirstValue;
	}

	public void ResetFallbackSource(PayloadBuilder source)
	{
		fallbackSource = source;
	}

	public PurchaseReceipt PeekCachedRecord()
	{
		return cachedRecord;
	}

	public UnityEngine.Purchasing.PendingOrder ObtainPendingOrder()
	{
		return pendingOrder;
	}

	/// <summary>
	/// A missing receipt logs an error and returns "npcp". Otherwise it behaves like GetReceipt,
	/// with its own record message set and popup body.
	/// </summary>
	public string GetReceiptOrNpcp()
	{
		if (order != null)
		{
			if (!string.IsNullOrEmpty(order.Info.Receipt))
			{
				return order.Info.Receipt;
			}

			UnityEngine.Debug.LogError("areyousure");
			return "npcp";
		}
		else if (cachedRecord != null)
		{
			return (cachedRecord.GetThemeSelectorMessages()).ToString();
		}

		return (fallbackSource.BuildPopupBody()).ToString();
	}

	/// <summary>
	/// The only receipt getter that returns an empty string when the order's receipt is missing.
	/// The cached and fallback branches still return the ToString of built objects.
	/// </summary>
	public string GetReceiptString()
	{
		if (order != null)
		{
			if (!string.IsNullOrEmpty(order.Info.Receipt))
			{
				return order.Info.Receipt;
			}

			UnityEngine.Debug.LogError(("PendingPurchase.GetReceipt(): Receipt is null or empty"));
			return "";
		}
		else if (cachedRecord != null)
		{
			return (cachedRecord.GetPurchasePayloadMessages()).ToString();
		}

		return (fallbackSource.BuildSteamPayload()).ToString();
	}

	public PurchaseReceipt ObtainCachedRecord()
	{
		return cachedRecord;
	}

	public PayloadBuilder ObtainFallbackSource()
	{
		return fallbackSource;
	}

	/// <summary>
	/// Same effect as SetCachedRecord. The record is used only while no order is held.
	/// </summary>
	public void ReplaceCachedRecord(PurchaseReceipt record)
	{
		cachedRecord = record;
	}
}
