/*
 * Drives in-app purchases through a native store bridge that calls back into this MonoBehaviour
 * with JSON strings. Product listings arriving in OnProductsFetched fill a SKU cache, which
 * GetProductData and OnPurchaseUpdated later read for titles and prices. Checkout results and
 * queried purchases both become receipts, queued in pendingPurchases with no repeated transaction
 * id. The ValidatePendingPurchases coroutine sends that queue to the backend one entry at a time,
 * and the backend result events set each entry's state and copy successes into the static
 * validatedPurchases list. Initialize must run before anything touches either list, and only
 * OnBridgeInitialized marks the manager as ready.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.Purchasing;
using System;
using System.Globalization;
using System.Text;

public class PurchaseManagerXiaomi : MonoBehaviour, IPurchaseManager
{
    /// <summary>
    /// Failure reason recorded for store errors other than user cancellation, and read back through
    /// GetPurchaseFailedReason after the OnPurchaseFailed event.
    /// </summary>
    private const PurchaseFailureReason StoreErrorReason = (PurchaseFailureReason)10;

    /// <summary>
    /// Set only in OnPurchaseUpdated, on the paths that dispatch OnPurchaseFailed, so it is
    /// meaningful only while state is PurchaseFailed.
    /// </summary>
    private PurchaseFailureReason purchaseFailureReason;

    /// <summary>
    /// One phase shared by purchasing and validation. StartPurchase refuses to begin while it is
    /// PurchaseInProgress or ValidateInProgress, and ValidatePendingPurchases exits at once while
    /// it is ValidateInProgress.
    /// </summary>
    private PurchaseValidationState state;

    /// <summary>
    /// Set only by a successful OnBridgeInitialized and cleared by OnBridgeDisconnected. Initialize
    /// itself never sets it.
    /// </summary>
    private bool initialized = false;

    private bool inAppProductsFetched = false;

    private bool subscriptionsFetched = false;

    /// <summary>
    /// Becomes true after the first OnPurchasesQueried callback, whatever its response code, and
    /// from then on RestorePurchases is allowed.
    /// </summary>
    private bool purchasesQueried = false;

    /// <summary>
    /// Queue of purchases awaiting backend validation, created in Initialize. It is null before
    /// that, so every method that reads it requires Initialize to have run.
    /// </summary>
    private List<PurchaseInfoProvider> pendingPurchases;

    /// <summary>
    /// Static, so all instances share it. Initialize replaces it, StartPurchase and
    /// RestorePurchases clear it, and backend successes append to it.
    /// </summary>
    private static List<PurchaseInfoProvider> validatedPurchases;

    /// <summary>
    /// Set by FetchPurchasesInternal and cleared by OnPurchasesQueried, where it decides whether an
    /// empty result raises OnRestorePurchasesZeroResult.
    /// </summary>
    private bool isRestoring;

    /// <summary>
    /// Keyed by the store's "sku" string, not the game's product id. A repeated SKU in a later
    /// listing overwrites the earlier entry.
    /// </summary>
    private Dictionary<string, SkuInfo> skuCache = new Dictionary<string, SkuInfo>();

    /// <summary>
    /// One product listing as reported by the bridge, filled field by field from a JSON object in
    /// OnProductsFetched.
    /// </summary>
    private class SkuInfo
    {
        public string ProductId;

        public string ProductKind;

        public string Title;

        public string Description;

        public string Price;

        /// <summary>
        /// Price in millionths of the currency unit. OnPurchaseUpdated divides it by 1,000,000 to
        /// build the receipt payload.
        /// </summary>
        public long PriceAmountMicros;

        public string PriceCurrencyCode;

        public string BasePlanId;

        public string OfferToken;

        public string OfferId;

        public SkuInfo()
        {
        }
    }

    /// <summary>
    /// Always returns a resolver with Session set, even when the manager is not initialized or the
    /// SKU is not cached. FallbackSource is filled only when the cache has the SKU, so callers must
    /// handle it being absent.
    /// </summary>
    public LocalizedTextResolver GetProductData(string productId)
    {
        LocalizedTextResolver productData = new LocalizedTextResolver();
        productData.Session = EntryRanking.Instance.FindEntryByNameAlpha(productId);
        if (!this.IsInitialized())
        {
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi.GetProductData(): Not initialized.");
        }
        else
        {
            // The cache is keyed by store SKU, so the game product id is converted with
            // ReturnTextRaw before the lookup.
            string storeSku = GameUtils.ReturnTextRaw(productId);
            PurchaseManagerXiaomi.SkuInfo skuInfo;
            if (this.skuCache.TryGetValue(storeSku, out skuInfo))
            {
                productData.FallbackSource = new LocalizedTextFormatter()
                {
                    Caption = skuInfo.ProductId,
                    Description = skuInfo.Title,
                    Tag = skuInfo.Description,
                    RawValue = skuInfo.Price,
                    Prefix = skuInfo.PriceCurrencyCode,
                    Scale = skuInfo.PriceAmountMicros,
                    Category = skuInfo.ProductKind
                };
            }
            else
            {
                UnityEngine.Debug.LogError((new StringBuilder()).Append("PurchaseManagerXiaomi.GetProductData(): no cached SKU metadata for ").Append(storeSku).ToString());
            }
        }
        return productData;
    }

    public void OnBridgeLog(string message)
    {
        UnityEngine.Debug.Log((new StringBuilder()).Append("PurchaseManagerXiaomi[bridge]: ").Append(message).ToString());
    }

    public void OnBridgeDisconnected(string message)
    {
        UnityEngine.Debug.LogError((new StringBuilder()).Append("PurchaseManagerXiaomi.OnBridgeDisconnected(): ").Append(message).ToString());
        // Clearing the flag makes IsInitialized false, which blocks purchases and restores, and
        // lets a later Initialize run again and replace the pending and validated lists.
        this.initialized = false;
    }

    public void FetchPurchases()
    {
        this.FetchPurchasesInternal(false);
    }

    /// <summary>
    /// Coroutine that validates the queue strictly in order, with at most one entry
    /// ValidateInProgress at a time. The backend callbacks find that entry by looking for the first
    /// entry in that state. Entries that succeed are removed, and the rest are reset to Idle for a
    /// later run. For example, with two entries where the first succeeds and the second fails, the
    /// manager ends in ValidateFailed and only the second entry remains, back at Idle.
    /// </summary>
    public System.Collections.IEnumerator ValidatePendingPurchases()
    {
        if (this.state == PurchaseValidationState.ValidateInProgress)
        {
            // A run already in progress owns the queue, so a second call stops here without
            // dispatching OnValidatePendingProcessed.
            yield break;
        }
        if (!this.IsInitialized())
        {
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi.ValidatePendingPurchases(): Not initialized.");
        }
        else
        {
            this.SetState(PurchaseValidationState.ValidateInProgress);
            int index = 0;
            bool finished = false;
            while (index < this.pendingPurchases.Count)
            {
                switch (this.pendingPurchases[index].State)
                {
                    // An Idle entry has not been sent yet. The check after the finished block
                    // sends it on this same pass.
                    case ValidationState.Idle:
                        break;
                    // Advancing past a success means the next pass examines the following entry.
                    // Passing the last entry ends the run.
                    case ValidationState.ValidateSuccess:
                        index++;
                        if (index >= this.pendingPurchases.Count)
                        {
                            finished = true;
                        }
                        break;
                    // One failure or exception stops the run, leaving later entries unsent.
                    case ValidationState.ValidateException:
                    case ValidationState.ValidateFailed:
                        finished = true;
                        break;
                    // Still waiting for the backend reply, so an extra frame is yielded before the
                    // entry is checked again.
                    default:
                        yield return null;
                        break;
                }
                yield return null;
                if (finished)
                {
                    // Removal runs backwards so that RemoveAt does not shift the indexes still to
                    // be visited.
                    for (int i = this.pendingPurchases.Count - 1; i >= 0; i--)
                    {
                        if (this.pendingPurchases[i].State == ValidationState.ValidateSuccess)
                        {
                            this.pendingPurchases.RemoveAt(i);
                        }
                    }
                    if (this.pendingPurchases.Count == 0)
                    {
                        this.SetState(PurchaseValidationState.ValidateSuccess);
                    }
                    else
                    {
                        // The first failing entry in queue order sets the overall state, so an
                        // exception ahead of a failure reports ValidateException.
                        for (int i = 0; i < this.pendingPurchases.Count; i++)
                        {
                            if (this.pendingPurchases[i].State == ValidationState.ValidateException)
                            {
                                this.SetState(PurchaseValidationState.ValidateException);
                                break;
                            }
                            if (this.pendingPurchases[i].State == ValidationState.ValidateFailed)
                            {
                                this.SetState(PurchaseValidationState.ValidateFailed);
                                break;
                            }
                        }
                    }
                    // Leftover entries go back to Idle so that the next run resends them instead
                    // of waiting on a stale ValidateInProgress.
                    for (int i = 0; i < this.pendingPurchases.Count; i++)
                    {
                        this.pendingPurchases[i].State = ValidationState.Idle;
                    }
                    break;
                }
                if (this.pendingPurchases[index].State == ValidationState.Idle)
                {
                    this.pendingPurchases[index].State = ValidationState.ValidateInProgress;
                    // The three names are events that this manager subscribes to in OnEnable, and
                    // that is how the backend result reaches the handlers below.
                    BackendOperationsManager.Instance2.RequestProcessTransaction(this.pendingPurchases[index].GetReceiptString(), GameUtils.ReturnTextVerbatim(this.pendingPurchases[index].GetStoreSpecificIdOrEmpty()), "OnBackendValidateTransactionSuccess", "OnBackendValidateTransactionFailed", "OnBackendValidateTransactionException");
                }
            }
        }
        // Also reached when the manager is not initialized, so listeners hear about every run
        // except one skipped because another run was in progress.
        EventDispatcher.Instance.Dispatch("OnValidatePendingProcessed", 0f);
    }

    public void OnBackendValidateTransactionException()
    {
        // Only one entry is ValidateInProgress at a time during a run, so the first match is the
        // entry the backend answered for.
        for (int i = 0; i < this.pendingPurchases.Count; i++)
        {
            if (this.pendingPurchases[i].State == ValidationState.ValidateInProgress)
            {
                this.pendingPurchases[i].State = ValidationState.ValidateException;
                break;
            }
        }
        UnityEngine.Debug.LogError("PurchaseManagerXiaomi.OnBackendValidateTransactionException().");
    }

    public bool IsInitialized()
    {
        return this.initialized;
    }

    /// <summary>
    /// Handles checkout results and, through OnPurchasesQueried, previously owned purchases. Code
    /// 10 is ignored, code 1 counts as a cancellation, and any other nonzero code or an empty list
    /// counts as a store error. Otherwise each purchase is queued for validation.
    /// </summary>
    public void OnPurchaseUpdated(string json)
    {
        JSONObject payload = JSON.Parse(json) as JSONObject;
        if (null == payload)
        {
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi.OnPurchaseUpdated(): invalid payload");
            return;
        }
        int responseCode = payload["responseCode"].AsInt;
        JSONArray purchases = payload["purchases"].AsArray;
        if (responseCode == 10)
        {
            UnityEngine.Debug.Log("PurchaseManagerXiaomi.OnPurchaseUpdated(): checkout dialog shown (code 10), awaiting result.");
            return;
        }
        if (responseCode == 1)
        {
            this.SetState(PurchaseValidationState.PurchaseFailed);
            this.purchaseFailureReason = PurchaseFailureReason.UserCancelled;
            UnityEngine.Debug.Log("PurchaseManagerXiaomi.OnPurchaseUpdated(): user cancelled checkout (code 1).");
            EventDispatcher.Instance.Dispatch("OnPurchaseFailed", 0f);
            return;
        }
        // A zero response code with no purchases is also treated as a failure.
        if (responseCode != 0 || null == purchases || purchases.Count == 0)
        {
            this.SetState(PurchaseValidationState.PurchaseFailed);
            this.purchaseFailureReason = StoreErrorReason;
            UnityEngine.Debug.LogError((new StringBuilder()).Append("PurchaseManagerXiaomi.OnPurchaseUpdated(): code=").Append(responseCode).Append(" msg=").Append(payload["debugMessage"].Value).ToString());
            EventDispatcher.Instance.Dispatch("OnPurchaseFailed", 0f);
            return;
        }
        EventDispatcher.Instance.Dispatch("OnNeedToShowConnectingAnimation", 0f);
        // Purchases are only queued here, and ValidatePendingPurchases must run afterwards to send
        // them to the backend.
        this.SetState(PurchaseValidationState.ValidatePending);
        for (int i = 0; i < purchases.Count; i++)
        {
            JSONObject purchaseJson = purchases[i].AsObject;
            string storeSku = purchaseJson["productId"];
            string productKey = GameUtils.ReturnTextVerbatim(storeSku);
            PurchaseReceipt receipt = new PurchaseReceipt(EntryRanking.Instance.FindEntryByNameAlpha(productKey), purchaseJson);
            PurchaseManagerXiaomi.SkuInfo skuInfo;
            if (this.skuCache.TryGetValue(storeSku, out skuInfo))
            {
                // Micros take priority. For example, 4990000 gives "4.99" and 1500000 gives "1.5",
                // because "0.##" drops trailing zeros, and the invariant culture always puts a dot
                // before the decimals. When micros is 0 or less, the display price text goes
                // through FilterNumericText instead.
                receipt.DeveloperPayload = ((skuInfo.PriceAmountMicros > 0L) ? ((decimal)skuInfo.PriceAmountMicros / 1000000m).ToString("0.##", CultureInfo.InvariantCulture) : LocalizedTextFormatter.FilterNumericText(skuInfo.Price));
                receipt.Currency = skuInfo.PriceCurrencyCode;
                receipt.ItemType = skuInfo.ProductKind;
            }
            // Comparing transaction ids keeps a purchase that is reported twice, for instance by a
            // query and then by checkout, from entering the queue twice.
            bool alreadyQueued = false;
            for (int j = 0; j < this.pendingPurchases.Count; j++)
            {
                if (this.pendingPurchases[j].GetOrderTransactionId() == receipt.TransactionId)
                {
                    alreadyQueued = true;
                    break;
                }
            }
            if (!alreadyQueued)
            {
                PurchaseInfoProvider pendingPurchase = new PurchaseInfoProvider();
                pendingPurchase.AssignCachedRecord(receipt);
                this.pendingPurchases.Add(pendingPurchase);
            }
        }
        EventDispatcher.Instance.TriggerOrQueueC("OnPurchaseSuccess", 1f);
    }

    public void RestorePurchases()
    {
        // Restoring needs both a connected bridge and at least one completed purchase query.
        if (!this.IsInitialized() || !this.purchasesQueried)
        {
            EventDispatcher.Instance.Dispatch("OnPurchasingNotInitialized", 0f);
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi.RestorePurchases(): Not initialized.");
            return;
        }
        // The list is cleared before the fetch, so after a restore it holds only purchases
        // validated from then on.
        PurchaseManagerXiaomi.validatedPurchases.Clear();
        this.FetchPurchasesInternal(true);
    }

    public void StartPurchase(string productId)
    {
        // The clear happens before the initialization check, so even a rejected call empties the
        // validated list.
        PurchaseManagerXiaomi.validatedPurchases.Clear();
        if (!this.IsInitialized())
        {
            EventDispatcher.Instance.Dispatch("OnPurchasingNotInitialized", 0f);
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi.StartPurchase(): Not initialized.");
            return;
        }
        // Rejecting here keeps the single-entry-in-progress rule that the backend callbacks depend
        // on.
        if (this.state == PurchaseValidationState.PurchaseInProgress || this.GetState() == PurchaseValidationState.ValidateInProgress)
        {
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi.StartPurchase(): A purchase or validation is in progress. Aborting.");
            return;
        }
        if (this.pendingPurchases.Count != 0)
        {
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi.StartPurchase(): Warning, there are waiting purchases to be validated, one more will be added to the list.");
        }

        string storeSku = GameUtils.ReturnTextRaw(productId);
        UnityEngine.Debug.Log((new StringBuilder())
            .Append("PurchaseManagerXiaomi.StartPurchase(): Start purchase ")
            .Append(storeSku)
            .ToString());
        this.SetState(PurchaseValidationState.PurchaseInProgress);
        if (!this.skuCache.ContainsKey(storeSku))
        {
            EntryRanking.Instance.FindEntryByNameAlpha(productId);
        }
    }

    private void OnEnable()
    {
        // The backend answers by raising these named events, so the handlers must stay subscribed
        // for as long as a validation run can be waiting.
        EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionSuccess", new UnityEngine.Events.UnityAction(this.OnBackendValidateTransactionSuccess));
        EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionFailed", new UnityEngine.Events.UnityAction(this.OnBackendValidateTransactionFailed));
        EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionException", new UnityEngine.Events.UnityAction(this.OnBackendValidateTransactionException));
    }

    private void FetchPurchasesInternal(bool restoring)
    {
        // The flag is stored before the initialization check, so it is set even when the call
        // returns early.
        this.isRestoring = restoring;
        if (!this.IsInitialized())
        {
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi._FetchPurchases(): Not initialized.");
            return;
        }
    }

    /// <summary>
    /// Caches each listed product for one product type. A nonzero response code is logged, but any
    /// "skus" array present is still cached. Entries cached before an error in the catch block stay
    /// cached, and the products after it are skipped.
    /// </summary>
    public void OnProductsFetched(string json)
    {
        try
        {
            JSONObject payload = JSON.Parse(json) as JSONObject;
            if (null == payload)
            {
                return;
            }
            string productType = payload["type"];
            int responseCode = payload["responseCode"].AsInt;
            if (responseCode != 0)
            {
                // A hint is added only for code -2, so the log shows why that product type is
                // unavailable.
                string hint = (responseCode == -2) ? " [FEATURE_NOT_SUPPORTED: device region / GetApps app version doesn't support this product type (typically subscriptions)]" : "";
                UnityEngine.Debug.LogError((new StringBuilder())
                    .Append("PurchaseManagerXiaomi.OnProductsFetched(")
                    .Append(productType)
                    .Append("): code=")
                    .Append(responseCode)
                    .Append(" msg=")
                    .Append(payload["debugMessage"].Value)
                    .Append(hint)
                    .ToString());
            }
            JSONArray skus = payload["skus"].AsArray;
            if (null != skus)
            {
                for (int i = 0; i < skus.Count; i++)
                {
                    JSONObject skuJson = skus[i].AsObject;
                    PurchaseManagerXiaomi.SkuInfo skuInfo = new PurchaseManagerXiaomi.SkuInfo();
                    skuInfo.ProductId = skuJson["sku"];
                    skuInfo.ProductKind = skuJson["type"];
                    skuInfo.Title = skuJson["title"];
                    skuInfo.Description = skuJson["description"];
                    skuInfo.Price = skuJson["price"];
                    // long.Parse throws on a missing or non-numeric value, which lands in the
                    // catch block and leaves the fetched flag for this type unset.
                    skuInfo.PriceAmountMicros = long.Parse(skuJson["priceAmountMicros"]);
                    skuInfo.PriceCurrencyCode = skuJson["priceCurrencyCode"];
                    skuInfo.BasePlanId = skuJson["basePlanId"];
                    skuInfo.OfferToken = skuJson["offerToken"];
                    skuInfo.OfferId = skuJson["offerId"];
                    this.skuCache[skuInfo.ProductId] = skuInfo;
                }
            }
            if (productType == "inapp")
            {
                this.inAppProductsFetched = true;
            }
            else if (productType == "subs")
            {
                this.subscriptionsFetched = true;
            }
            UnityEngine.Debug.Log((new StringBuilder())
                .Append("PurchaseManagerXiaomi.OnProductsFetched(")
                .Append(productType)
                .Append("): ")
                .Append((null != skus) ? skus.Count : 0)
                .Append(" skus cached. Total cached=")
                .Append(this.skuCache.Count)
                .ToString());
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError((new StringBuilder()).Append("PurchaseManagerXiaomi.OnProductsFetched(): parse error ").Append(ex.Message).ToString());
        }
    }

    /// <summary>
    /// Returns the shared static list itself, so a caller sees later additions and clears.
    /// </summary>
    public List<PurchaseInfoProvider> GetValidatedPurchases()
    {
        return PurchaseManagerXiaomi.validatedPurchases;
    }

    private void Awake()
    {
        // The manager survives scene loads, so the queue, the cache and the subscriptions persist
        // across them.
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
    }

    private void BuildProductSkuLists()
    {
        List<string> inAppSkus = new List<string>();
        List<string> subscriptionSkus = new List<string>();
        for (int i = 0; i < EntryRanking.Instance.GetEntriesAlpha().Count; i++)
        {
            ProductInfo product = EntryRanking.Instance.GetEntriesAlpha()[i];
            string sku = GameUtils.ReturnTextRaw(product.ProductId);
            if (product.ProductType == ProductType.Subscription)
            {
                subscriptionSkus.Add(sku);
            }
            else
            {
                inAppSkus.Add(sku);
            }
        }
    }

    public PurchaseFailureReason GetPurchaseFailedReason()
    {
        return this.purchaseFailureReason;
    }

    public void OnConsumed(string json)
    {
        UnityEngine.Debug.Log((new StringBuilder()).Append("PurchaseManagerXiaomi.OnConsumed(): ").Append(json).ToString());
    }

    private void OnApplicationQuit()
    {
        // Unity calls OnApplicationQuit before OnDisable at shutdown, so this flag lets OnDisable
        // skip unsubscribing while the application closes.
        AppManager.isQuitting = true;
    }

    public void SetState(PurchaseValidationState newState)
    {
        this.state = newState;
        UnityEngine.Debug.Log((new StringBuilder()).Append("PurchaseManagerXiaomi.SetState(). Changing manager state to:").Append(this.state.ToString()).ToString());
    }

    public void OnBridgeInitialized(string json)
    {
        JSONObject payload = JSON.Parse(json) as JSONObject;
        // Only an explicit true "ok" marks the manager ready. A missing or unparsable payload
        // falls through and is logged with code -1 and message "?".
        if (null != payload && payload["ok"].AsBool)
        {
            this.initialized = true;
            UnityEngine.Debug.Log("PurchaseManagerXiaomi.OnBridgeInitialized(): connected to Xiaomi GetApps IAP service.");
            this.BuildProductSkuLists();
            return;
        }
        int responseCode = (null != payload) ? payload["responseCode"].AsInt : (-1);
        string debugMessage = (null != payload) ? payload["debugMessage"].Value : "?";
        UnityEngine.Debug.LogError((new StringBuilder()).Append("PurchaseManagerXiaomi.OnBridgeInitialized(): failed code=").Append(responseCode).Append(" msg=").Append(debugMessage).ToString());
    }

    public void OnAcknowledged(string json)
    {
        UnityEngine.Debug.Log((new StringBuilder()).Append("PurchaseManagerXiaomi.OnAcknowledged(): ").Append(json).ToString());
    }

    public PurchaseValidationState GetState()
    {
        return this.state;
    }

    public void OnBackendValidateTransactionFailed()
    {
        for (int i = 0; i < this.pendingPurchases.Count; i++)
        {
            if (this.pendingPurchases[i].State == ValidationState.ValidateInProgress)
            {
                this.pendingPurchases[i].State = ValidationState.ValidateFailed;
                break;
            }
        }
        UnityEngine.Debug.LogError("PurchaseManagerXiaomi.OnBackendValidateTransactionFailed().");
    }

    /// <summary>
    /// Copies the dispatcher's current object data onto the entry as ExtraJson before marking it a
    /// success, so this handler has to run while that data still belongs to this reply.
    /// </summary>
    public void OnBackendValidateTransactionSuccess()
    {
        for (int i = 0; i < this.pendingPurchases.Count; i++)
        {
            if (this.pendingPurchases[i].State == ValidationState.ValidateInProgress)
            {
                this.pendingPurchases[i].ExtraJson = EventDispatcher.Instance.GetObjectDataE();
                this.pendingPurchases[i].State = ValidationState.ValidateSuccess;
                PurchaseManagerXiaomi.validatedPurchases.Add(this.pendingPurchases[i]);
                this.ResolveValidatedProduct(this.pendingPurchases[i]);
                break;
            }
        }
        UnityEngine.Debug.Log("PurchaseManagerXiaomi.OnBackendValidateTransactionSuccess().");
    }

    /// <summary>
    /// Reports the purchases the store already holds for one product type. An empty result during a
    /// restore is reported as a zero result, and a nonempty successful result is passed unchanged
    /// to OnPurchaseUpdated, which queues it like a fresh checkout.
    /// </summary>
    public void OnPurchasesQueried(string json)
    {
        try
        {
            JSONObject payload = JSON.Parse(json) as JSONObject;
            if (null == payload)
            {
                return;
            }
            string productType = payload["type"];
            int responseCode = payload["responseCode"].AsInt;
            JSONArray purchases = payload["purchases"].AsArray;
            this.purchasesQueried = true;
            UnityEngine.Debug.Log((new StringBuilder())
                .Append("PurchaseManagerXiaomi.OnPurchasesQueried(")
                .Append(productType)
                .Append("): code=")
                .Append(responseCode)
                .Append(" count=")
                .Append((null != purchases) ? purchases.Count : 0)
                .ToString());
            if (responseCode != 0 || null == purchases || purchases.Count == 0)
            {
                if (null == purchases || purchases.Count == 0)
                {
                    if (this.isRestoring)
                    {
                        EventDispatcher.Instance.Dispatch("OnRestorePurchasesZeroResult", 0f);
                    }
                }
                // The restore flag is cleared on every path after parsing, so only the first query
                // reply after a restore request counts as that restore's result.
                this.isRestoring = false;
                return;
            }
            this.isRestoring = false;
            // OnPurchaseUpdated parses the same JSON again and reads only responseCode and
            // purchases, so the "type" field plays no part there.
            this.OnPurchaseUpdated(json);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError((new StringBuilder()).Append("PurchaseManagerXiaomi.OnPurchasesQueried(): ").Append(ex.Message).ToString());
        }
    }

    public void RefreshSubscriptions()
    {
    }

    private void OnDisable()
    {
        // The application is closing, so the unsubscribe calls below are skipped.
        if (AppManager.isQuitting)
        {
            return;
        }
        EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionSuccess", new UnityEngine.Events.UnityAction(this.OnBackendValidateTransactionSuccess));
        EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionFailed", new UnityEngine.Events.UnityAction(this.OnBackendValidateTransactionFailed));
        EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionException", new UnityEngine.Events.UnityAction(this.OnBackendValidateTransactionException));
    }

    /// <summary>
    /// Prepares fresh pending and validated lists and checks that products are defined. It returns
    /// at once while the manager is initialized, so a second call cannot discard queued purchases
    /// unless the bridge has disconnected first.
    /// </summary>
    public void Initialize()
    {
        if (this.initialized)
        {
            return;
        }
        UnityEngine.Debug.Log("PurchaseManagerXiaomi.Initialize()");
        // The lists are created before the product check, so they exist even when that check fails
        // and returns early.
        this.pendingPurchases = new List<PurchaseInfoProvider>();
        PurchaseManagerXiaomi.validatedPurchases = new List<PurchaseInfoProvider>();
        if (!EntryRanking.Instance.HasEntriesAlpha())
        {
            UnityEngine.Debug.LogError("PurchaseManagerXiaomi.Initialize(): Trying to initialize, but no products are defined.");
            return;
        }
        UnityEngine.Debug.Log("PurchaseManagerXiaomi.Initialize(): non-Android editor build, bridge is a no-op.");
    }

    /// <summary>
    /// The receipt's Store product is used when present, and otherwise the product is looked up by
    /// the receipt's ProductKey. A purchase with no cached receipt is ignored.
    /// </summary>
    private void ResolveValidatedProduct(PurchaseInfoProvider purchase)
    {
        PurchaseReceipt receipt = purchase.PeekCachedRecord();
        if (receipt == null)
        {
            return;
        }
        ProductInfo product = receipt.Store;
        if (product == null)
        {
            product = EntryRanking.Instance.FindEntryByNameAlpha(receipt.ProductKey);
        }
    }
}
