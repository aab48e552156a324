/*
 * Wraps the Unity IAP store controller. Awake starts Unity Gaming Services, Initialize connects
 * the controller and fetches the products listed by EntryRanking, and StartPurchase begins a
 * purchase whose pending order is queued in _pendingValidations. ValidatePendingPurchases is a
 * coroutine that sends queued receipts to the backend one at a time. The three
 * OnBackendValidateTransaction handlers, reached through EventDispatcher, mark the single
 * in-progress entry and confirm successful orders with the store. RestorePurchases and the
 * subscription coroutine issue entitlement checks whose callbacks either queue orders for
 * validation or hand them to EntryRegistry, while one managerState value gates which flows may
 * start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using System.Linq;

public class PurchaseManagerUnity : MonoBehaviour, IPurchaseManager
{
	#region Unity Store
	private PurchaseFailureReason _purchaseFailedReason;//see https://docs.unity3d.com/ScriptReference/Purchasing.PurchaseFailureReason.html

	/// <summary>
	/// Shared gate for the purchase flow: StartPurchase refuses while PurchaseInProgress or
	/// ValidateInProgress, FetchPurchases runs only in Idle, PurchaseFailed or ValidateSuccess, and
	/// SetState ignores changes until the store is connected.
	/// </summary>
	private PurchaseValidationState managerState;
	// Reference to the Purchasing system.
	StoreController storeController;

	/// <summary>
	/// Set only after Connect finishes with the controller still present; IsInitialized needs both
	/// this and a non-null storeController.
	/// </summary>
	private bool _isInitialized = false;

	/// <summary>
	/// True while entitlement checks are outstanding; the restore coroutines wait on it so two
	/// restore rounds never share the counters.
	/// </summary>
	bool _pendingRestoreCheck;
	/// <summary>
	/// Orders waiting for backend receipt validation, kept unique by transaction id;
	/// ValidatePendingPurchases removes entries that succeed and resets the rest to Idle.
	/// </summary>
	List<PurchaseInfoProvider> _pendingValidations;
	/// <summary>
	/// Selects the row of _restoreParams that OnCheckEntitlement updates: 0 for
	/// RestoreAllCoroutine, 1 for RestoreSubscriptionsCoroutine.
	/// </summary>
	int _currentRestoreCheck;

	/// <summary>
	/// Per row, column 0 counts entitlement checks still awaiting a callback and column 1 counts
	/// results that were EntitledButNotFinished.
	/// </summary>
	private int[,] _restoreParams = new int[2, 2];

	/// <summary>
	/// Static, so shared by every instance; holds entries whose receipts passed backend validation
	/// and is cleared when a purchase or a full restore starts.
	/// </summary>
	static List<PurchaseInfoProvider> _purchasesFetched;

	/// <summary>
	/// Set by OnPurchasesFetched and never cleared here; both restore coroutines wait for it.
	/// </summary>
	bool _isPurchaseFetched;

	private void Awake()
	{
		// DontDestroyOnLoad below keeps the manager, its store handlers and its event
		// subscriptions alive across scene loads.
		Init_GamingServices(OnSuccessInitializeGamingServices, OnErrorInitializeGamingServices);
		DontDestroyOnLoad(gameObject);
	}

	public void Initialize()
	{
		// If services were never started, initialization is started again but not awaited, so
		// store setup below proceeds without waiting for it.
		if (UnityServices.State == ServicesInitializationState.Uninitialized)
		{
			Debug.LogError("PurchaseManagerUnity.Initialize(): Unity Gaming Services not initialized.");
			Init_GamingServices(OnSuccessInitializeGamingServices, OnErrorInitializeGamingServices);
		}

		// Repeat calls do nothing once a controller exists; a disconnect nulls the controller, so
		// calling again reconnects.
		if (storeController != null)
		{
			return;
		}
		Debug.Log("PurchaseManagerUnity.Initialize()");
		// The lists are created before the product check, so the queue and result accessors work
		// even when no products are defined.
		_pendingValidations = new List<PurchaseInfoProvider>();
		_purchasesFetched = new List<PurchaseInfoProvider>();
		if (EntryRanking.Instance.HasEntriesAlpha() == false)
		{
			Debug.LogError("PurchaseManagerUnity.Initialize(): Trying to initialize PurchaseManagerUnity, but no products are defined.");
			return;
		}
		InitializeUnityStoreController();


	}

	private void Init_GamingServices(System.Action onSuccess, System.Action<string> onError)
	{
		try
		{
			// InitializeAsync runs in the background and onSuccess is invoked from its
			// continuation; the catch reports exceptions thrown while starting the call.
			var options = new InitializationOptions().SetEnvironmentName("production");
			UnityServices.InitializeAsync(options).ContinueWith(task => onSuccess());
		}
		catch (System.Exception ex)
		{
			onError(ex.Message);
		}
	}

	private void OnSuccessInitializeGamingServices()
	{
		Debug.Log("PurchaseManagerUnity.OnSuccessInitializeGamingServices()");
	}

	private void OnErrorInitializeGamingServices(string error)
	{
		Debug.LogError("PurchaseManagerUnity.OnErrorInitializeGamingServices(): Error:" + error);
	}

	private async void InitializeUnityStoreController()
	{
		storeController = UnityIAPServices.StoreController();
		// Handlers are attached before Connect so no callback raised during connection is missed.
		storeController.OnPurchasePending += OnPurchasePending;
		storeController.OnPurchaseConfirmed += OnPurchaseConfirmed;
		storeController.OnPurchaseFailed += OnPurchaseFailed;
		storeController.OnStoreDisconnected += OnStoreDisconnected;
		storeController.OnPurchaseDeferred += OnPurchaseDeferred;
		storeController.OnCheckEntitlement += OnCheckEntitlement;
		storeController.OnProductsFetchFailed += OnProductsFetchFailed;
		storeController.OnProductsFetched += OnProductsFetched;
		storeController.OnPurchasesFetched += OnPurchasesFetched;
		storeController.OnPurchasesFetchFailed += OnPurchasesFetchFailed;
		Debug.Log("PurchaseManagerUnity.InitializeUnityStoreController(): Connecting to store....");
		await storeController.Connect();

		// OnStoreDisconnected can null the controller while Connect is awaited; products are
		// fetched only if it is still present.
		if (storeController != null)
		{
			_isInitialized = true;
			Debug.Log("PurchaseManagerUnity.InitializeUnityStoreController(): Connected!");
			DefineProducts();
		}
	}
	void OnDestroy()
	{

	}

	/// <summary>
	/// Detaches every handler and drops the controller, leaving IsInitialized false until
	/// Initialize connects a new one.
	/// </summary>
	void InvalidateUnityStoreController()
	{
		if (storeController != null)
		{
			Debug.Log("PurchaseManagerUnity.InvalidateUnityStoreController()");
			try
			{
				storeController.OnPurchasePending -= OnPurchasePending;
				storeController.OnPurchaseConfirmed -= OnPurchaseConfirmed;
				storeController.OnPurchaseFailed -= OnPurchaseFailed;
				storeController.OnStoreDisconnected -= OnStoreDisconnected;
				storeController.OnPurchaseDeferred -= OnPurchaseDeferred;
				storeController.OnCheckEntitlement -= OnCheckEntitlement;
				storeController.OnProductsFetchFailed -= OnProductsFetchFailed;
				storeController.OnProductsFetched -= OnProductsFetched;
				storeController.OnPurchasesFetched -= OnPurchasesFetched;
				storeController.OnPurchasesFetchFailed -= OnPurchasesFetchFailed;
			}
			catch (System.Exception ex)
			{
				GameUtils.LogException3(ex);
			}
			storeController = null;
		}

		_isInitialized = false;
	}

	void OnApplicationQuit()
	{
		// Lets OnDisable skip unsubscribing while the application shuts down.
		AppManager.isQuitting = true;
	}
	private void OnEnable()
	{
		// These are the event names passed to RequestProcessTransaction, so backend results reach
		// the handlers below.
		EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionSuccess", OnBackendValidateTransactionSuccess);
		EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionFailed", OnBackendValidateTransactionFailed);
		EventDispatcher.Instance.Subscribe("OnBackendValidateTransactionException", OnBackendValidateTransactionException);
	}
	private void OnDisable()
	{
		if (AppManager.isQuitting)
			return;
		EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionSuccess", OnBackendValidateTransactionSuccess);
		EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionFailed", OnBackendValidateTransactionFailed);
		EventDispatcher.Instance.UnsubscribeC("OnBackendValidateTransactionException", OnBackendValidateTransactionException);
	}
	private void DefineProducts()
	{
		var products = new List<ProductDefinition>();

		// Each EntryRanking entry becomes a definition with its id passed through
		// GameUtils.ReturnTextRaw and its own ProductType; results arrive in OnProductsFetched or
		// OnProductsFetchFailed.
		for (int i = 0; i < EntryRanking.Instance.GetEntriesAlpha().Count; i++)
			products.Add(new ProductDefinition(GameUtils.ReturnTextRaw(EntryRanking.Instance.GetEntriesAlpha()[i].ProductId), EntryRanking.Instance.GetEntriesAlpha()[i].ProductType));

		storeController.FetchProducts(products, null);

	}

	/// <summary>
	/// Called when products are fetched.
	/// </summary>
	void OnProductsFetched(List<Product> products)
	{
		Debug.Log("PurchaseManagerUnity.OnProductsFetched(): " + string.Format("Products fetched successfully for {0} products.", products.Count));
	}

	private void OnProductsFetchFailed(ProductFetchFailed productFetchFailed)
	{
		Debug.Log("PurchaseManagerUnity.OnProductsFetchedFailed(): " + string.Format(
			"Products fetch failed for {0} products: {1}",
			productFetchFailed.FailedFetchProducts.Count,
			productFetchFailed.FailureReason));

	}

	private void OnStoreDisconnected(StoreConnectionFailureDescription failureDescription)
	{
		Debug.Log("PurchaseManagerUnity.OnStoreDisconnected(): Store disconnected details: " + failureDescription.message);
		// After a disconnect, purchases and restores are refused until Initialize runs again.
		InvalidateUnityStoreController();
	}

	public void StartPurchase(string productId)
	{
		// Results of earlier validations are discarded when a new purchase begins, even if it is
		// then refused.
		_purchasesFetched.Clear();
		if (!IsInitialized())
		{
			EventDispatcher.Instance.Dispatch("OnPurchasingNotInitialized", 0f);
			Debug.LogError("PurchaseManagerUnity.StartPurchase(): Not initialized.");
			return;
		}

		// Only one purchase or validation run at a time; a non-empty validation queue does not
		// block a new purchase.
		if (managerState == PurchaseValidationState.PurchaseInProgress || GetState() == PurchaseValidationState.ValidateInProgress)
		{
			Debug.LogError("PurchaseManagerUnity.StartPurchase(): A purchase or validation is in progress. Aborting.");
			return;
		}

		if (_pendingValidations.Count > 0)
			Debug.LogError("PurchaseManagerUnity.StartPurchase(): Warning, there are waiting purchases to be validated, one more will be added to the list.");

		Debug.Log("PurchaseManagerUnity.StartPurchase(): Start purchase " + GameUtils.ReturnTextRaw(productId));
		// The state is set before the store call; OnPurchasePending, OnPurchaseFailed or
		// OnPurchaseDeferred answers later.
		SetState(PurchaseValidationState.PurchaseInProgress);
		storeController.PurchaseProduct(GameUtils.ReturnTextRaw(productId));
	}

	//--- Unity Services methods

	private void OnCheckEntitlement(Entitlement entitlement)
	{
		// Each callback uses up one outstanding check in the current row. Example: three eligible
		// products give a count of 3, and the third callback brings it to 0 and clears
		// _pendingRestoreCheck.
		_restoreParams[_currentRestoreCheck, 0]--;
		if (entitlement.Status == EntitlementStatus.EntitledButNotFinished)
		{
			_restoreParams[_currentRestoreCheck, 1]++;
			// A full restore queues the unfinished order for validation with no pending order,
			// while a subscription restore hands it to EntryRegistry instead.
			if (_currentRestoreCheck == 0
				&& entitlement.Order != null)
			{
				OnPurchasePendingProcess(null, entitlement.Order);
			}
			if (_currentRestoreCheck == 1
				&& entitlement.Order != null)
			{
				EntryRegistry.OnOrderReceived(entitlement.Order);
			}
		}

		if (_restoreParams[_currentRestoreCheck, 0] == 0)
			_pendingRestoreCheck = false;

		if (!_pendingRestoreCheck)
		{
			// Only a full restore reports an empty result, and only when none of its checks found
			// an unfinished entitlement.
			if (_currentRestoreCheck == 0 && _restoreParams[_currentRestoreCheck, 1] == 0)
				EventDispatcher.Instance.Dispatch("OnRestorePurchasesZeroResult", 0f);
		}
	}

	public void OnPurchaseFailed(FailedOrder order)
	{
		// The state leaves PurchaseInProgress even when the product cannot be found, so
		// StartPurchase can run again.
		SetState(PurchaseValidationState.PurchaseFailed);
		Product product = IPurchaseManager.GetProductFromOrder(order);

		if (product == null)
		{
			Debug.Log("PurchaseManagerUnity.OnPurchaseFailed(): Could not find product in failed order.");
			return;
		}

		// Kept for GetPurchaseFailedReason; the failure event is dispatched only when the product
		// was found.
		_purchaseFailedReason = order.FailureReason;
		Debug.LogError("PurchaseManagerUnity.OnPurchaseFailed(): Confirmation failed - Product: '"
			+ product?.definition.id
			+ "',PurchaseFailureReason: " + order.FailureReason.ToString()
			+ ",Confirmation Failure Details: " + order.Details);
		EventDispatcher.Instance.Dispatch("OnPurchaseFailed", 0f);
	}

	void OnPurchasePending(PendingOrder order)
	{
		// A store purchase passes the same object both as the pending order to confirm later and
		// as the order to read.
		OnPurchasePendingProcess(order, order);
	}

	void OnPurchaseConfirmed(Order order)
	{
		// ConfirmPurchase results come back as an Order and are routed by runtime type to the
		// overloads below.
		if (order is ConfirmedOrder confirmedOrder)
		{
			OnPurchaseConfirmed(confirmedOrder);
		}
		else if (order is FailedOrder failedOrder)
		{
			OnPurchaseConfirmationFailed(failedOrder);
		}
		else
		{
			Debug.Log("PurchaseManagerUnity.OnPurchaseConfirmed(): Unknown OnPurchaseConfirmed result.");
		}

	}

	/// <summary>
	/// Called when purchases are fetched.
	/// </summary>
	void OnPurchasesFetched(Orders orders)
	{
		// Lets RestoreAllCoroutine and RestoreSubscriptionsCoroutine proceed, since both wait on
		// this flag.
		_isPurchaseFetched = true;
		Debug.Log("PurchaseManagerUnity.OnPurchasesFetched(): "
			+ string.Format("Purchases fetched successfully, " +
			"deferred orders: {0}, pending orders: {1}, confirmed orders: {2}",
			orders.DeferredOrders.Count, orders.PendingOrders.Count,
			orders.ConfirmedOrders.Count));
	}

	private void OnPurchasesFetchFailed(PurchasesFetchFailureDescription failureDescription)
	{
		Debug.Log("PurchaseManagerUnity.OnPurchasesFetchFailed(): "
			+ string.Format("Purchases fetch failed message: {0}, reason: {1}", failureDescription.message,
			failureDescription.FailureReason));
	}

	private void OnPurchaseDeferred(DeferredOrder order)
	{
		Debug.Log("PurchaseManagerUnity.OnPurchaseDeferred():"
			+ "Purchase deferred - Product: " + IPurchaseManager.GetProductInfo(IPurchaseManager.GetProductFromOrder(order)));
	}

	//-------------------

	private void OnPurchasePendingProcess(PendingOrder pending, Order order)
	{
		// Shared by store purchases and full restores; for restores pending is null, so those
		// entries cannot be confirmed with the store later.
		Product product = IPurchaseManager.GetProductFromOrder(order);

		if (product == null)
		{
			Debug.Log("PurchaseManagerUnity.OnPurchasePendingProcess(): Could not find product in failed order.");
			return;
		}
		// Nothing is queued while a validation run is active, so the list being walked by the
		// coroutine does not grow; the order is only logged.
		if (GetState() == PurchaseValidationState.ValidateInProgress)
		{
			Debug.Log("PurchaseManagerUnity.OnPurchasePendingProcess(): Validation already in progress, will finish processing purchase at a later date. Product - " + product.definition.id);
			return;
		}

		EventDispatcher.Instance.Dispatch("OnNeedToShowConnectingAnimation", 0f);

		Debug.Log("PurchaseManagerUnity.OnPurchasePendingProcess(): Product - " + product.definition.id);
		// ValidatePending still allows StartPurchase but blocks FetchPurchases until a validation
		// run ends in success.
		SetState(PurchaseValidationState.ValidatePending);

		bool found = false;
		// An order already queued with the same TransactionID is not added twice, though the
		// success event below still fires.
		for (int i = 0; i < _pendingValidations.Count; i++)
		{
			if (_pendingValidations[i].GetOrderTransactionId().Equals(order.Info.TransactionID))
			{
				found = true;
				break;
			}
		}
		if (!found)
		{
			var productBalanceData = new PurchaseInfoProvider();
			productBalanceData.AssignOrders(pending, order);
			_pendingValidations.Add(productBalanceData);
		}

		// Raised once the order is queued, before any backend validation has run.
		EventDispatcher.Instance.TriggerOrQueueC("OnPurchaseSuccess", 1f);

	}



	private void OnPurchaseConfirmed(ConfirmedOrder order)
	{
		Product product = IPurchaseManager.GetProductFromOrder(order);
		if (product == null)
		{
			Debug.Log("PurchaseManagerUnity.OnPurchaseConfirmed(): Could not find product in purchase confirmation.");
			return;
		}

		Debug.Log("PurchaseManagerUnity.OnPurchaseConfirmed(): Purchase confirmed - Product: " + product?.definition.id);
	}

	private void OnPurchaseConfirmationFailed(FailedOrder order)
	{
		Product product = IPurchaseManager.GetProductFromOrder(order);
		if (product == null)
		{
			Debug.Log("PurchaseManagerUnity.OnPurchaseConfirmationFailed(): Could not find product in failed confirmation.");
			return;
		}

		Debug.Log("PurchaseManagerUnity.OnPurchaseConfirmationFailed(): Confirmation failed - Product: '"
			+ product?.definition.id
			+ "',PurchaseFailureReason: " + order.FailureReason.ToString()
			+ ",Confirmation Failure Details: " + order.Details);
	}

	/// <summary>
	/// Validates queued orders one at a time and ends by dispatching OnValidatePendingProcessed in
	/// every case except when a run is already active.
	/// </summary>
	public IEnumerator ValidatePendingPurchases()
	{
		if (managerState == PurchaseValidationState.ValidateInProgress)
		{
			yield break;
		}
		if (!IsInitialized())
		{
			Debug.LogError("PurchaseManagerUnity.ValidatePendingProducts(): Not initialized.");
		}
		else
		{
			SetState(PurchaseValidationState.ValidateInProgress);
			int i = 0;
			bool validationFinished = false;
			// wait purchases validations
			while (i < _pendingValidations.Count)
			{
				// Per entry: Idle gets a backend request at the bottom of the loop, an entry in
				// progress waits extra frames, success moves on to the next entry, and failure or
				// exception ends the run at once.
				if (_pendingValidations[i].State != ValidationState.Idle)
				{
					switch (_pendingValidations[i].State)
					{
						case ValidationState.ValidateSuccess:
							// Example: with entries A and B, A's success moves i to 1 and B then
							// gets its request; B's success makes i reach 2, which ends the run.
							i++;
							if (i >= _pendingValidations.Count)
								validationFinished = true;
							break;
						case ValidationState.ValidateException:
						case ValidationState.ValidateFailed:
							validationFinished = true;
							break;
						default:
							yield return null;
							break;
					}
				}
				// At least one frame passes per iteration so backend callbacks can change entry
				// states.
				yield return null;

				if (validationFinished)
				{
					// Repeats until no successful entry remains, removing one per pass.
					while (true)
					{
						int validSuccesses = 0;
						for (int k = 0; k < _pendingValidations.Count; k++)
						{
							if (_pendingValidations[k].State == ValidationState.ValidateSuccess)
							{
								validSuccesses++;
							}
						}
						if (validSuccesses == 0) // all transactions processed
						{
							// An empty list means every entry succeeded; otherwise the first
							// failed or exception entry in list order sets the final state.
							// Example: A succeeds and B fails, so A is removed and the state
							// becomes ValidateFailed.
							if (_pendingValidations.Count == 0)
							{
								SetState(PurchaseValidationState.ValidateSuccess);
							}
							else
							{
								for (int k = 0; k < _pendingValidations.Count; k++)
								{
									if (_pendingValidations[k].State == ValidationState.ValidateException)
									{
										SetState(PurchaseValidationState.ValidateException);
										break;
									}
									else if (_pendingValidations[k].State == ValidationState.ValidateFailed)
									{
										SetState(PurchaseValidationState.ValidateFailed);
										break;
									}
								}
							}
							break;
						}
						else
						{
							for (int k = 0; k < _pendingValidations.Count; k++)
							{
								if (_pendingValidations[k].State == ValidationState.ValidateSuccess)
								{
									_pendingValidations.RemoveAt(k);
									break; // break after calling _pendingValidations.RemoveAt() inside "for" loop.
								}
							}
						}
					} // while (true)

					// Remaining entries go back to Idle so the next run sends their requests
					// again.
					for (int k = 0; k < _pendingValidations.Count; k++)
					{
						_pendingValidations[k].State = ValidationState.Idle;
					}
					break;
				} // validationFinished

				// Only one request is outstanding at a time, which lets each backend handler treat
				// the single ValidateInProgress entry as the one answered.
				if (_pendingValidations[i].State == ValidationState.Idle)
				{
					_pendingValidations[i].State = ValidationState.ValidateInProgress;
					// The receipt and the store-specific id, passed through
					// GameUtils.ReturnTextVerbatim, are sent with the three event names the
					// backend reports back on.
					BackendOperationsManager.Instance2.RequestProcessTransaction(_pendingValidations[i].GetReceiptString(),
						GameUtils.ReturnTextVerbatim(_pendingValidations[i].GetStoreSpecificIdOrEmpty()), "OnBackendValidateTransactionSuccess",
						"OnBackendValidateTransactionFailed", "OnBackendValidateTransactionException");
				}
			} // while (i<_pendingValidations.Count)
		}

		EventDispatcher.Instance.Dispatch("OnValidatePendingProcessed", 0f);
	}

	public void OnBackendValidateTransactionSuccess()
	{
		for (int i = 0; i < _pendingValidations.Count; i++)
		{
			if (_pendingValidations[i].State == ValidationState.ValidateInProgress)
			{
				// Backend data is read from the dispatcher's current object payload before the
				// entry is marked successful and added to the validated list.
				_pendingValidations[i].ExtraJson = EventDispatcher.Instance.GetObjectDataE();
				_pendingValidations[i].State = ValidationState.ValidateSuccess;
				_purchasesFetched.Add(_pendingValidations[i]);
				// Entries queued by a full restore carry no pending order, and CompletePurchase
				// returns early on null.
				CompletePurchase(_pendingValidations[i].LoadPendingOrder());
				break;
			}
		}
		Debug.Log("PurchaseManagerUnity.OnBackendValidateTransactionSuccess().");
	}

	public void OnBackendValidateTransactionFailed()
	{
		for (int i = 0; i < _pendingValidations.Count; i++)
		{
			if (_pendingValidations[i].State == ValidationState.ValidateInProgress)
			{
				// The run loop sees ValidateFailed on its next frame and ends, keeping this entry
				// for a later run.
				_pendingValidations[i].State = ValidationState.ValidateFailed;
				break;
			}
		}
		Debug.LogError("PurchaseManagerUnity.OnBackendValidateTransactionFailed().");
	}

	public void OnBackendValidateTransactionException()
	{
		for (int i = 0; i < _pendingValidations.Count; i++)
		{
			if (_pendingValidations[i].State == ValidationState.ValidateInProgress)
			{
				// Ends the run like a failure, but the final state becomes ValidateException if
				// this entry comes first in the list.
				_pendingValidations[i].State = ValidationState.ValidateException;
				break;
			}
		}
		Debug.LogError("PurchaseManagerUnity.OnBackendValidateTransactionException().");
	}

	public LocalizedTextResolver GetProductData(string productId)
	{
		var productMetadata = new LocalizedTextResolver();
		// Catalogue data is filled even when the store is not connected; Product stays unset in
		// that case.
		productMetadata.Session = EntryRanking.Instance.FindEntryByNameAlpha(productId);
		if (!IsInitialized())
		{
			Debug.LogError("PurchaseManagerUnity.GetProductData(): Not initialized.");
			return productMetadata;
		}
		productMetadata.Product = storeController.GetProductById(GameUtils.ReturnTextRaw(productId));

		return productMetadata;
	}

	public void CompletePurchase(PendingOrder order)
	{
		if (order == null)
		{
			Debug.Log("PurchaseManagerUnity.CompletePurchase(): _order is null, can happen when restoring purchases.");
			return;
		}
		if (!IsInitialized())
		{
			Debug.LogError("PurchaseManagerUnity.CompletePurchase(): Not initialized.");
			return;
		}

		// The store answers through OnPurchaseConfirmed with either a ConfirmedOrder or a
		// FailedOrder.
		storeController.ConfirmPurchase(order);

		Debug.Log("PurchaseManagerUnity.CompletePurchase(): Pending product purchase confirmed.");
	}

	public void RestorePurchases()
	{
		StartCoroutine(RestoreAllCoroutine());
	}

	private IEnumerator RestoreAllCoroutine()
	{
		// Needs both a connected store and a completed purchases fetch; otherwise the caller is
		// told purchasing is not initialized.
		if (!IsInitialized() || !_isPurchaseFetched)
		{
			EventDispatcher.Instance.Dispatch("OnPurchasingNotInitialized", 0f);
			Debug.LogError("PurchaseManagerUnity.RestorePurchases(). Not initialized.");
			yield break;
		}

		// Polled once per second until an earlier round of entitlement checks has drained.
		while (_pendingRestoreCheck)
			yield return new WaitForSeconds(1);

		_purchasesFetched.Clear();
		_currentRestoreCheck = 0;
		_restoreParams[_currentRestoreCheck, 0] = _restoreParams[_currentRestoreCheck, 1] = 0;
		// Counting pass: each non-consumable or subscription entry known to the store adds one
		// expected callback before any check is issued, so callbacks cannot bring the count to
		// zero early.
		for (int i = 0; i < EntryRanking.Instance.GetEntriesAlpha().Count; i++)
		{
			if (EntryRanking.Instance.GetEntriesAlpha()[i].ProductType == ProductType.NonConsumable
				|| EntryRanking.Instance.GetEntriesAlpha()[i].ProductType == ProductType.Subscription)
			{
				var product = storeController.GetProducts().FirstOrDefault((product) => product.definition.id
				== GameUtils.ReturnTextRaw(EntryRanking.Instance.GetEntriesAlpha()[i].ProductId));
				if (product != null)
					_restoreParams[_currentRestoreCheck, 0]++;
			}
		}
		// Issue pass with the same selection, so the number of checks matches the count; if
		// nothing matches, no check runs and no result event is dispatched.
		for (int i = 0; i < EntryRanking.Instance.GetEntriesAlpha().Count; i++)
		{
			if (EntryRanking.Instance.GetEntriesAlpha()[i].ProductType == ProductType.NonConsumable
				|| EntryRanking.Instance.GetEntriesAlpha()[i].ProductType == ProductType.Subscription)
			{
				var product = storeController.GetProducts().FirstOrDefault((product) => product.definition.id
				== GameUtils.ReturnTextRaw(EntryRanking.Instance.GetEntriesAlpha()[i].ProductId));
				if (product != null)
				{
					_pendingRestoreCheck = true;
					storeController.CheckEntitlement(product);
				}
			}
		}
	}

	/// <summary>
	/// Restores entitlements for EntryRegistry entries with a non-empty productId after the store
	/// is connected, products are known, any earlier restore has drained and purchases have been
	/// fetched.
	/// </summary>
	private IEnumerator RestoreSubscriptionsCoroutine()
	{
		while (!IsInitialized() || storeController.GetProducts() == null || _pendingRestoreCheck)
			yield return new WaitForSeconds(1);

		// FetchPurchases may decline because of managerState, in which case the wait below keeps
		// polling.
		if (!_isPurchaseFetched)
			FetchPurchases();

		while (!_isPurchaseFetched)
			yield return new WaitForSeconds(1);

		// Row 1 makes OnCheckEntitlement forward unfinished orders to
		// EntryRegistry.OnOrderRestored instead of the validation queue.
		_currentRestoreCheck = 1;
		_restoreParams[_currentRestoreCheck, 0] = _restoreParams[_currentRestoreCheck, 1] = 0;
		// Counts eligible products first, then issues the checks, as RestoreAllCoroutine does.
		for (int i = 0; i < EntryRegistry.Entries.Count; i++)
		{
			if (EntryRegistry.Entries[i].AutoSku.Length > 0)
			{
				var product = storeController.GetProducts().FirstOrDefault((product) => product.definition.id
				== GameUtils.ReturnTextRaw(EntryRegistry.Entries[i].AutoSku));
				if (product != null)
					_restoreParams[_currentRestoreCheck, 0]++;
			}
		}
		for (int i = 0; i < EntryRegistry.Entries.Count; i++)
		{
			if (EntryRegistry.Entries[i].AutoSku.Length > 0)
			{
				var product = storeController.GetProducts().FirstOrDefault((product) => product.definition.id
				== GameUtils.ReturnTextRaw(EntryRegistry.Entries[i].AutoSku));
				if (product != null)
				{
					_pendingRestoreCheck = true;
					storeController.CheckEntitlement(product);
				}
			}
		}
	}

	public void RefreshSubscriptions()
	{
	}

	public void FetchPurchases()
	{
		if (!IsInitialized())
		{
			Debug.LogError("PurchaseManagerUnity.FetchPurchases(): Not initialized.");
			return;
		}
		// Fetching is refused while a purchase or validation is running, while an order awaits
		// validation, and after a run ended in failure or exception.
		if (managerState == PurchaseValidationState.Idle
			|| managerState == PurchaseValidationState.PurchaseFailed
			|| managerState == PurchaseValidationState.ValidateSuccess)
		{
			storeController.FetchPurchases();
		}
	}

	public bool IsInitialized()
	{
		// The controller exists before Connect finishes, so the flag is also required.
		return storeController != null && _isInitialized;
	}

	public PurchaseValidationState GetState()
	{
		return managerState;
	}

	public void SetState(PurchaseValidationState state)
	{
		// Changes are dropped before the store connects, so managerState keeps its default value
		// until then.
		if (!IsInitialized())
		{
			Debug.LogError("PurchaseManagerUnity.SetState(): Not initialized.");
			return;
		}
		managerState = state;
		Debug.Log("PurchaseManagerUnity.SetState(). Changing manager state to:" + managerState.ToString());
	}

	public PurchaseFailureReason GetPurchaseFailedReason()
	{
		return _purchaseFailedReason;
	}

	public List<PurchaseInfoProvider> GetValidatedPurchases()
	{
		// Returns the static list itself, which changes as validations succeed and is cleared by
		// StartPurchase and RestoreAllCoroutine.
		return _purchasesFetched;
	}

	#endregion

}
