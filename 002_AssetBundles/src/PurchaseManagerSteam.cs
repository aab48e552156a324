/*
 * Tracks in-app purchases and checks each one with the game backend, one at a time, then records
 * the result and signals the game through string-named EventDispatcher events. Awake starts Unity
 * Gaming Services. Initialize later creates the purchase lists and, when the product catalogue has
 * entries, builds and connects a Unity IAP StoreController and fetches the product definitions.
 * OnPurchasePendingProcess adds purchases to a queue. The ValidatePendingPurchases coroutine sends
 * each Idle entry to the backend and checks once per frame until an OnBackendValidateTransaction
 * callback changes that entry's State. The coroutine and the callbacks share the entry states and
 * _state, so the coroutine starts at most one ValidateInProgress entry at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Unity.Services.Core;
using Unity.Services.Core.Environments;

/// <summary>
/// Lives as a MonoBehaviour so it can receive Unity lifecycle calls and run the validation
/// coroutine, and it serves the game through IPurchaseManager.
/// </summary>
public class PurchaseManagerSteam : MonoBehaviour, IPurchaseManager
{
    /// <summary>
    /// These three names are both the EventDispatcher subscription keys and the messages logged by
    /// their handlers.
    /// </summary>
    public const string onBackendInitiateSteamTransactionSuccess = "OnBackendInitiateSteamTransactionSuccess";
    public const string onBackendInitiateSteamTransactionFailed = "OnBackendInitiateSteamTransactionFailed";
    public const string onBackendInitiateSteamTransactionException = "OnBackendInitiateSteamTransactionException";

    /// <summary>
    /// This is the failure reason passed to OnPurchaseFailed when starting the backend transaction
    /// fails or throws.
    /// </summary>
    private const PurchaseFailureReason BackendTransactionFailureReason = (PurchaseFailureReason)10;

    /// <summary>
    /// Holds the reason from the most recent OnPurchaseFailed(PurchaseFailureReason) call, which
    /// GetPurchaseFailedReason returns. It keeps the enum's default value until a failure happens.
    /// </summary>
    private PurchaseFailureReason _purchaseFailureReason;

    /// <summary>
    /// The manager-wide state that the StartPurchase, OnPurchasePendingProcess and
    /// ValidatePendingPurchases guards read. It is written only through SetState.
    /// </summary>
    private PurchaseValidationState _state;

    private StoreController _storeController;
    /// <summary>
    /// Set to true once the store connection finishes, and cleared in
    /// InvalidateUnityStoreController.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// The queue of purchases waiting for backend validation, in arrival order. It is null until
    /// InitializeUnityPurchasing runs, so every method that walks it needs Initialize to have been
    /// called first.
    /// </summary>
    private List<PurchaseInfoProvider> _validatablePurchases;
    /// <summary>
    /// Static, so every instance shares it. The success callback adds to it, StartPurchase clears
    /// it, and InitializeUnityPurchasing replaces it with a new list.
    /// </summary>
    private static List<PurchaseInfoProvider> _validatedSuccessPurchases;

    private void Awake()
    {
        // Starts Unity Gaming Services as early as possible. InitializeUnityPurchasing starts it
        // again if the services still report Uninitialized.
        InitializeGamingServices(OnSuccessInitializeGamingServices, OnErrorInitializeGamingServices);
        // Keeps the manager, with its queue and its subscriptions, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    private void OnEnable()
    {
        // Each Subscribe here has a matching UnsubscribeC in OnDisable, so a disabled manager
        // receives no backend callbacks.
        EventDispatcher.Instance.Subscribe(onBackendInitiateSteamTransactionSuccess, OnBackendInitiateSteamTransactionSuccess);
        EventDispatcher.Instance.Subscribe(onBackendInitiateSteamTransactionFailed, OnBackendInitiateSteamTransactionFailed);
        EventDispatcher.Instance.Subscribe(onBackendInitiateSteamTransactionException, OnBackendInitiateSteamTransactionException);
        // ValidatePendingPurchases passes these same three names to RequestProcessTransaction, so
        // the backend's answer comes back to the callbacks below.
        EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionSuccess", OnBackendValidateTransactionSuccess);
        EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionFailed", OnBackendValidateTransactionFailed);
        EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionException", OnBackendValidateTransactionException);
    }

    private void OnDisable()
    {
        // OnApplicationQuit sets isQuitting, and Unity calls it before OnDisable during shutdown,
        // so the unsubscribe calls are skipped when the app is closing.
        if (AppManager.isQuitting == true) return;

        EventDispatcher.Instance.UnsubscribeC(onBackendInitiateSteamTransactionSuccess, OnBackendInitiateSteamTransactionSuccess);
        EventDispatcher.Instance.UnsubscribeC(onBackendInitiateSteamTransactionFailed, OnBackendInitiateSteamTransactionFailed);
        EventDispatcher.Instance.UnsubscribeC(onBackendInitiateSteamTransactionException, OnBackendInitiateSteamTransactionException);
        EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionSuccess", OnBackendValidateTransactionSuccess);
        EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionFailed", OnBackendValidateTransactionFailed);
        EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionException", OnBackendValidateTransactionException);
    }

    private void OnDestroy()
    {
    }

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    #region Unity Gaming Services.

    private void InitializeGamingServices(Action onSuccess, Action<string> onError)
    {
        try
        {
            // The catch only sees exceptions thrown while the initialization starts. The
            // continuation calls onSuccess once the task ends, whatever its outcome.
            UnityServices.InitializeAsync(new InitializationOptions().SetEnvironmentName("production")).ContinueWith(task => onSuccess());
        }
        catch (Exception exception)
        {
            onError(exception.Message);
        }
    }

    private void OnSuccessInitializeGamingServices()
    {
        Debug.Log("PurchaseManagerSteam.OnSuccessInitializeGamingServices()!");
    }

    private void OnErrorInitializeGamingServices(string message)
    {
        Debug.LogError("PurchaseManagerSteam.OnErrorInitializeGamingServices(): Error - " + message);
    }

    #endregion

    #region Backend callbacks.

    /// <summary>
    /// Marks the entry currently being validated as failed. The coroutine sees this on its next
    /// poll and ends the pass. The waiting popup is hidden here because no CompletePurchase follows
    /// a failure.
    /// </summary>
    public void OnBackendValidateTransactionFailed()
    {
        // The coroutine starts one request at a time, so the first ValidateInProgress entry is the
        // one this answer belongs to.
        for (int i = 0; i < _validatablePurchases.Count; i++)
        {
            if (_validatablePurchases[i].State == ValidationState.ValidateInProgress)
            {
                _validatablePurchases[i].State = ValidationState.ValidateFailed;
                break;
            }
        }
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
        Debug.LogError("PurchaseManagerSteam.OnBackendValidateTransactionFailed().");
    }

    /// <summary>
    /// Does the same as the failure callback but records ValidateException, which the coroutine
    /// turns into a ValidateException manager state.
    /// </summary>
    public void OnBackendValidateTransactionException()
    {
        for (int i = 0; i < _validatablePurchases.Count; i++)
        {
            if (_validatablePurchases[i].State == ValidationState.ValidateInProgress)
            {
                _validatablePurchases[i].State = ValidationState.ValidateException;
                break;
            }
        }
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
        Debug.LogError("PurchaseManagerSteam.OnBackendValidateTransactionException().");
    }

    /// <summary>
    /// Stores the backend's result on the in-progress entry, marks it successful, records it in the
    /// static list and completes it. The coroutine then moves on to the next entry on its next
    /// poll.
    /// </summary>
    public void OnBackendValidateTransactionSuccess()
    {
        for (int i = 0; i < _validatablePurchases.Count; i++)
        {
            if (_validatablePurchases[i].State == ValidationState.ValidateInProgress)
            {
                // ExtraJson is filled before State changes, so the entry already carries its data
                // when the coroutine or a caller of GetValidatedPurchases sees it as a success.
                _validatablePurchases[i].ExtraJson = EventDispatcher.Instance.GetObjectDataE();
                _validatablePurchases[i].State = ValidationState.ValidateSuccess;
                _validatedSuccessPurchases.Add(_validatablePurchases[i]);
                // CompletePurchase is what hides the waiting popup on this path.
                CompletePurchase(_validatablePurchases[i].FetchFallbackSource());
                break;
            }
        }
        Debug.Log("PurchaseManagerSteam.OnBackendValidateTransactionSuccess().");
    }

    private void OnBackendInitiateSteamTransactionSuccess()
    {
        // A successful start of a backend transaction is only logged. The purchase goes on through
        // the normal pending and validation flow.
        Debug.LogError(onBackendInitiateSteamTransactionSuccess);
    }

    private void OnBackendInitiateSteamTransactionFailed()
    {
        Debug.LogError(onBackendInitiateSteamTransactionFailed);
        // Goes through OnPurchaseFailed so that listeners and the popup behave the same as for any
        // other failed purchase.
        OnPurchaseFailed(BackendTransactionFailureReason);
    }

    private void OnBackendInitiateSteamTransactionException()
    {
        Debug.LogError(onBackendInitiateSteamTransactionException);
        OnPurchaseFailed(BackendTransactionFailureReason);
    }

    #endregion

    #region Steam

    public void StartPurchase(string productId)
    {
        // Cleared first, so that after this attempt GetValidatedPurchases holds only the purchases
        // validated since this call.
        _validatedSuccessPurchases.Clear();

        if (IsInitialized() == false)
        {
            EventDispatcher.Instance.Dispatch("OnPurchasingNotInitialized", 0f);
            Debug.LogError("PurchaseManagerSteam.StartPurchase(): Not initialized.");
            return;
        }

        // Rejects a new purchase while one is being bought or while validation is running. _state
        // and GetState() return the same field.
        if (_state == PurchaseValidationState.PurchaseInProgress || GetState() == PurchaseValidationState.ValidateInProgress)
        {
            Debug.LogError("PurchaseManagerSteam.StartPurchase(): A purchase or validation is in progress. Aborting.");
            return;
        }

        // Entries already in the queue are kept. A new purchase is added after them, and they are
        // validated in order.
        if (_validatablePurchases.Count != 0)
        {
            Debug.LogError("PurchaseManagerSteam.StartPurchase(): Warning, there are waiting purchases to be validated, one more will be added to the list.");
        }

        Debug.Log("PurchaseManagerSteam.StartPurchase(): Start purchase " + productId);
        // The state is set before PurchaseProduct, so a result that comes back at once sees
        // PurchaseInProgress.
        SetState(PurchaseValidationState.PurchaseInProgress);
        PurchaseProduct(productId);
    }

    private void PurchaseProduct(string productId)
    {
    }

    /// <summary>
    /// Add product to validation queue, and update purchasing state. Targeting Steamworks.
    /// </summary>
    /// <param name="purchase"></param>
    public void OnPurchasePendingProcess(PayloadBuilder purchase)
    {
        // While the coroutine is running, nothing is queued or announced here, which keeps the
        // list it is walking unchanged.
        if (GetState() == PurchaseValidationState.ValidateInProgress)
        {
            Debug.Log("PurchaseManagerSteam.OnPurchasePendingProcess(): Validation already in progress, will finish processing purchase at a later date. Product - " + purchase.UserId);
            return;
        }

        Debug.Log("PurchaseManagerSteam.OnPurchasePendingProcess(): Product - " + purchase.UserId);

        //The product has been purchased, add it to the list of purchased products
        SetState(PurchaseValidationState.ValidatePending);
        // Skips duplicates by comparing purchase.FirstValue with each queued entry's
        // GetOrderTransactionId. A purchase delivered twice is therefore queued once, but
        // OnPurchaseSuccess still fires both times.
        bool productExists = false;
        for (int i = 0; i < _validatablePurchases.Count; i++)
        {
            if (_validatablePurchases[i].GetOrderTransactionId().Equals(purchase.FirstValue) == true)
            {
                productExists = true;
                break;
            }
        }
        if (productExists == false)
        {
            PurchaseInfoProvider validatablePurchase = new PurchaseInfoProvider();
            // The new entry is filled from this payload. The success callback later passes the
            // entry's FetchFallbackSource() result to CompletePurchase.
            validatablePurchase.ResetFallbackSource(purchase);
            _validatablePurchases.Add(validatablePurchase);
        }

        // Fires for new and duplicate purchases alike.
        EventDispatcher.Instance.TriggerOrQueueC("OnPurchaseSuccess", 1f);
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason)
    {
        // Records the failure state and reason before the OnPurchaseFailed event is sent, so
        // listeners can read both through GetState and GetPurchaseFailedReason.
        SetState(PurchaseValidationState.PurchaseFailed);
        _purchaseFailureReason = reason;

        Debug.LogError("PurchaseManagerSteam.OnPurchaseFailed(), reason - " + _purchaseFailureReason);

        EventDispatcher.Instance.Dispatch("OnPurchaseFailed", 0f);
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
    }

    public void OnPurchaseFailed(FailedOrder failedOrder)
    {
    }

    /// <summary>
    /// Validates a list of purchases. Targeting Steamworks purchasing system.
    /// </summary>
    public IEnumerator ValidatePendingPurchases()
    {
        // Guards against running twice. A second coroutine started during a pass would send
        // entries again and disturb the shared states.
        if (_state == PurchaseValidationState.ValidateInProgress) yield break;

        if (IsInitialized() == false)
        {
            Debug.LogError("PurchaseManagerSteam.ValidatePendingProducts(): Not initialized.");
            yield break;
        }

        // Marks validation as running before the queue is walked, so OnPurchasePendingProcess
        // stops adding to it.
        SetState(PurchaseValidationState.ValidateInProgress);

        int validatablePurchaseIterator = 0;
        bool allTransactionsFinished = false;

        // With queue [A, B, C]: A is Idle, so it is sent and marked in progress, and the coroutine
        // waits one frame per poll. When success marks A, the index moves to B. If B fails, the
        // pass ends, A is removed, B and C go back to Idle, and the state becomes ValidateFailed.
        // C is never sent in that pass.
        while (validatablePurchaseIterator < _validatablePurchases.Count)
        {
            // Only Idle entries are sent. In the same iteration the state is still
            // ValidateInProgress, so the else branch yields and the request is not sent again.
            if (_validatablePurchases[validatablePurchaseIterator].State == ValidationState.Idle)
            {//Start the transaction process.
                _validatablePurchases[validatablePurchaseIterator].State = ValidationState.ValidateInProgress;
                // Sends the receipt and the store-specific id, passed through
                // GameUtils.ReturnTextVerbatim, together with the event names the callbacks listen
                // on.
                BackendOperationsManager.Instance2.RequestProcessTransaction(_validatablePurchases[validatablePurchaseIterator].GetReceiptString(), GameUtils.ReturnTextVerbatim(_validatablePurchases[validatablePurchaseIterator].GetStoreSpecificIdOrEmpty()),
                    "OnBackendValidateTransactionSuccess", "OnBackendValidateTransactionFailed", "OnBackendValidateTransactionException");
            }

            if (_validatablePurchases[validatablePurchaseIterator].State == ValidationState.ValidateSuccess)//if succeed, move to next transaction
            {
                // When the last entry succeeds, the index reaches Count, so the pass is closed
                // down here rather than by the while condition.
                validatablePurchaseIterator++;
                if (validatablePurchaseIterator >= _validatablePurchases.Count)
                    allTransactionsFinished = true;
            }
            else if (_validatablePurchases[validatablePurchaseIterator].State == ValidationState.ValidateException ||
                _validatablePurchases[validatablePurchaseIterator].State == ValidationState.ValidateFailed)//if failed, finish the process
            {
                // The first failed or exception entry ends the pass. The entries after it stay
                // queued for a later call.
                allTransactionsFinished = true;
            }
            else
            {
                // The backend has not answered yet, so the coroutine waits a frame and checks the
                // same entry again.
                yield return null;
            }

            if(allTransactionsFinished == true)
            {
                //Remove all successful transactions from processing queue
                while (true)
                {
                    // Counts the remaining successes on each round and removes one per round until
                    // none are left.
                    int successCount = 0;
                    for (int i = 0; i < _validatablePurchases.Count; i++)
                    {
                        if (_validatablePurchases[i].State == ValidationState.ValidateSuccess)
                        {
                            successCount++;
                        }
                    }
                    if (successCount == 0)
                    {//If there aren't any successful transactions left in the queue, we're done.
                        // An empty queue after the removals means every entry was validated
                        // successfully.
                        if (_validatablePurchases.Count == 0)
                        {//If everything was successful, mark the transaction as successful
                            SetState(PurchaseValidationState.ValidateSuccess);
                        }
                        else
                        {//Otherwise mark transaction as unsuccessful
                            // The first failed or exception entry in list order decides whether
                            // the state becomes ValidateException or ValidateFailed.
                            for (int i = 0; i < _validatablePurchases.Count; i++)
                            {
                                if (_validatablePurchases[i].State == ValidationState.ValidateException)
                                {
                                    SetState(PurchaseValidationState.ValidateException);
                                    break;
                                }
                                else if (_validatablePurchases[i].State == ValidationState.ValidateFailed)
                                {
                                    SetState(PurchaseValidationState.ValidateFailed);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                    else
                    {//Otherwise, remove successful transactions from the validation queue (safety clear in case of interruption and id-generation based on list indices)
                        for (int i = 0; i < _validatablePurchases.Count; i++)
                        {
                            if (_validatablePurchases[i].State == ValidationState.ValidateSuccess)
                            {
                                // Stops after one RemoveAt because removing an item shifts later
                                // indices. The outer loop then counts again.
                                _validatablePurchases.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                //Make all unprocessed transactions available again
                for (int i = 0; i < _validatablePurchases.Count; i++)
                    _validatablePurchases[i].State = ValidationState.Idle;

                break; //Exit loop.
            }
        }

        // Sent whenever the walk finishes, including when the queue was empty. It is not sent on
        // the two early yield breaks.
        EventDispatcher.Instance.Dispatch("OnValidatePendingProcessed", 0f);
    }

    public List<PurchaseInfoProvider> GetValidatedPurchases()
    {
        // Returns the shared list itself, so the next StartPurchase clears what the caller holds.
        return _validatedSuccessPurchases;
    }

    public void RestorePurchases()
    {
    }

    public void FetchPurchases()
    {
    }

    /// <summary>
    /// Only acts on a purchase that has already passed backend validation. When the manager reports
    /// not initialized, it logs an error and leaves the popup showing.
    /// </summary>
    public void CompletePurchase(PayloadBuilder purchase)
    {
        if (IsInitialized() == false)
        {
            Debug.LogError("PurchaseManagerSteam.CompletePurchase(): Not initialized.");
            return;
        }

        Debug.Log("PurchaseManagerSteam.CompletePurchase(): Pending product purchase confirmed.");
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
    }

    public LocalizedTextResolver GetProductData(string productId)
    {
        LocalizedTextResolver productData = new LocalizedTextResolver();
        // Session is always filled from the catalogue lookup. Product is filled only when
        // initialized and otherwise keeps its default value.
        productData.Session = EntryRanking.Instance.FindEntryByNameAlpha(productId);
        if (IsInitialized() == false)
        {
            Debug.LogError("PurchaseManagerSteam.GetProductData(): Not initialized.");
        }
        else
        {
            // Uses the same GameUtils.ReturnTextRaw mapping as FetchProductDefinitions, so the id
            // matches the one that was fetched.
            productData.Product = _storeController.GetProductById(GameUtils.ReturnTextRaw(productId));
        }
        return productData;
    }

    #endregion

    #region StoreListener Functions.

    public bool IsInitialized()
    {
        return false;
    }

    public PurchaseValidationState GetState()
    {
        return _state;
    }

    public void SetState(PurchaseValidationState state)
    {
        // Every state write goes through this check. When IsInitialized reports false, the write
        // is dropped and only an error is logged.
        if (IsInitialized() == false)
        {
            Debug.LogError("PurchaseManagerSteam.SetState(): Not initialized.");
            return;
        }

        _state = state;
        Debug.Log("PurchaseManagerSteam.SetState(): Changing manager state to:" + _state);
    }

    private void OnStoreDisconnected(StoreConnectionFailureDescription description)
    {
        Debug.Log("PurchaseManagerSteam.OnStoreDisconnected(): Store disconnected details: " + description.message);
        // Drops the controller after a disconnect, so a later Initialize builds and connects a new
        // one.
        InvalidateUnityStoreController();
    }

    private void OnPurchasePending(PendingOrder pendingOrder)
    {
    }

    private void OnPurchaseConfirmed(Order order)
    {
    }

    private void OnPurchaseDeferred(DeferredOrder deferredOrder)
    {
    }

    private void OnCheckEntitlement(Entitlement entitlement)
    {
    }

    private void OnProductsFetchFailed(ProductFetchFailed failure)
    {
        // Logs how many products failed to fetch and why. The failed ids are not used otherwise.
        Debug.Log("PurchaseManagerSteam.OnProductsFetchedFailed(): " + string.Format("Products fetch failed for {0} products: {1}", failure.FailedFetchProducts.Count, failure.FailureReason));
    }

    private void OnProductsFetched(List<Product> products)
    {
        Debug.Log("PurchaseManagerSteam.OnProductsFetched(): " + string.Format("Products fetched successfully for {0} products.", products.Count));
    }

    #endregion

    #region Store controller.

    /// <summary>
    /// Unsubscribes every store handler and forgets the controller. This is safe to call when
    /// nothing was created, since it then only clears _initialized.
    /// </summary>
    private void InvalidateUnityStoreController()
    {
        if (_storeController != null)
        {//If initialized
            Debug.Log("PurchaseManagerSteam.InvalidateUnityStoreController()");

            //Unregister implemented functions to listeners.
            try
            {
                // A new delegate built from the same method and target compares equal to the one
                // added, so -= removes the original subscription.
                _storeController.OnPurchasePending -= new Action<PendingOrder>(OnPurchasePending);
                _storeController.OnPurchaseConfirmed -= new Action<Order>(OnPurchaseConfirmed);
                _storeController.OnPurchaseFailed -= new Action<FailedOrder>(OnPurchaseFailed);

                _storeController.OnStoreDisconnected -= new Action<StoreConnectionFailureDescription>(OnStoreDisconnected);
                _storeController.OnPurchaseDeferred -= new Action<DeferredOrder>(OnPurchaseDeferred);

                _storeController.OnCheckEntitlement -= new Action<Entitlement>(OnCheckEntitlement);
                _storeController.OnProductsFetchFailed -= new Action<ProductFetchFailed>(OnProductsFetchFailed);
                _storeController.OnProductsFetched -= new Action<List<Product>>(OnProductsFetched);
            }
            catch (Exception ex)
            {
                // A failure while unsubscribing is logged, and the controller is still dropped
                // below.
                GameUtils.LogException3(ex);
            }
            // Setting the field to null lets InitializeUnityPurchasing create a new controller. It
            // also stops a Connect that is still awaited from marking the manager initialized.
            _storeController = null;
        }

        _initialized = false;
    }

    public void InitializeUnityPurchasing()
    {
        // Starts Unity Gaming Services again when needed but does not wait for it, so the store
        // setup below goes on at once.
        if (UnityServices.State == ServicesInitializationState.Uninitialized)
        {
            Debug.LogError("PurchaseManagerSteam.Initialize(): Unity Gaming Services not initialized.");
            InitializeGamingServices(OnSuccessInitializeGamingServices, OnErrorInitializeGamingServices);
        }

        // Once a controller exists, later calls return here, which also keeps the queues from
        // being reset.
        if (_storeController != null)
        {
            return;
        }

        Debug.Log("PurchaseManagerSteam.InitializeUnityPurchasing()");

        // The lists are created before the catalogue check, so they exist even when no products
        // are defined and the store is never connected.
        _validatablePurchases = new List<PurchaseInfoProvider>();
        _validatedSuccessPurchases = new List<PurchaseInfoProvider>();

        // Should no products be defined in Product Catalog.
        if (EntryRanking.Instance.HasEntriesAlpha() == false)
        {
            Debug.LogError("PurchaseManagerSteam.Initialize(): Trying to initialize PurchaseManagerSteam, but no products are defined.");
            return;
        }

        // Only reached when the catalogue has entries and no controller exists yet.
        InitializeUnityStoreController();
    }

    /// <summary>
    /// All handlers are attached before Connect, so no store event raised while connecting is
    /// missed. Because the method is async void, its caller does not wait for the connection.
    /// </summary>
    private async void InitializeUnityStoreController()
    {
        _storeController = UnityIAPServices.StoreController();
        _storeController.OnPurchasePending += new Action<PendingOrder>(OnPurchasePending);
        _storeController.OnPurchaseConfirmed += new Action<Order>(OnPurchaseConfirmed);
        _storeController.OnPurchaseFailed += new Action<FailedOrder>(OnPurchaseFailed);
        _storeController.OnStoreDisconnected += new Action<StoreConnectionFailureDescription>(OnStoreDisconnected);
        _storeController.OnPurchaseDeferred += new Action<DeferredOrder>(OnPurchaseDeferred);
        _storeController.OnCheckEntitlement += new Action<Entitlement>(OnCheckEntitlement);
        _storeController.OnProductsFetchFailed += new Action<ProductFetchFailed>(OnProductsFetchFailed);
        _storeController.OnProductsFetched += new Action<List<Product>>(OnProductsFetched);

        // Kicks off the remaining Unity IAP initialization process.
        Debug.Log("PurchaseManagerSteam.InitializeUnityStoreController(): Connecting to store....");
        await _storeController.Connect();

        // Checks the field again after the await, because a disconnect may have invalidated the
        // controller while it was connecting.
        if (_storeController != null)
        {
            _initialized = true;
            Debug.Log("PurchaseManagerSteam.InitializeUnityStoreController(): Connected!");
            // Products are fetched only after a successful connection.
            FetchProductDefinitions();
        }
    }

    private void FetchProductDefinitions()
    {
        // Builds one definition per catalogue entry, using the mapped product id and the entry's
        // ProductType.
        List<ProductDefinition> productDefinitions = new List<ProductDefinition>();
        for (int i = 0; i < EntryRanking.Instance.GetEntriesAlpha().Count; i++)
        {
            productDefinitions.Add(new ProductDefinition(GameUtils.ReturnTextRaw(EntryRanking.Instance.GetEntriesAlpha()[i].ProductId), EntryRanking.Instance.GetEntriesAlpha()[i].ProductType));
        }
        _storeController.FetchProducts(productDefinitions, null);
    }

    public void Initialize()
    {
        // The interface entry point, and the only public path that creates the queues and the
        // store connection.
        InitializeUnityPurchasing();
    }

    #endregion

    #region Subscription products.

    public void RefreshSubscriptions()
    {
    }

    #endregion

    #region To be implemented from IAP interface code.

    public void InitializeSteamPurchasing()
    {

    }

    public PurchaseFailureReason GetPurchaseFailedReason()
    {
        // Returns the last reason recorded by OnPurchaseFailed, which callers can read after the
        // OnPurchaseFailed event.
        return _purchaseFailureReason;
    }

    #endregion
}
