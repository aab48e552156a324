// Stands in for Unity In-App Purchasing (namespace UnityEngine.Purchasing): the store controller,
// products, orders and entitlements. The store connects and lists the products it is asked for
// (no prices are known here), but no payment can be made on this machine: every purchase is
// answered with a FailedOrder (PaymentDeclined). Only a test may set StoreTestHook.AnswerPaid,
// after which a purchase becomes a PendingOrder with a receipt, and ConfirmPurchase confirms it.
// The store keeps the orders it was paid for; the server stand-in grants only their receipts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum EntitlementStatus { Unknown, NotEntitled, EntitledButNotFinished, FullyEntitled }

    /// <summary>
    /// FOR TESTS ONLY. The store answers every purchase unpaid unless a test sets AnswerPaid.
    /// </summary>
    public static class StoreTestHook
    {
        public static bool AnswerPaid;
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id; this.storeSpecificId = storeSpecificId; this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "";
        public string localizedTitle = "";
        public string localizedDescription = "";
        public string isoCurrencyCode = "";
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        public Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class CartItem
    {
        public Product Product { get; }
        public int Quantity { get; }
        public CartItem(Product product, int quantity = 1) { Product = product; Quantity = quantity; }
    }

    public class Cart
    {
        readonly List<CartItem> items = new List<CartItem>();
        public Cart(Product product) { if (product != null) items.Add(new CartItem(product)); }
        public IReadOnlyList<CartItem> Items() => items;
    }

    public class OrderInfo
    {
        public string TransactionID { get; }
        public string Receipt { get; }
        public OrderInfo(string transactionId, string receipt) { TransactionID = transactionId; Receipt = receipt; }
    }

    public abstract class Order
    {
        public Cart CartOrdered { get; }
        public OrderInfo Info { get; }
        protected Order(Cart cart, OrderInfo info) { CartOrdered = cart; Info = info; }
    }

    public class PendingOrder : Order { public PendingOrder(Cart cart, OrderInfo info) : base(cart, info) { } }
    public class ConfirmedOrder : Order { public ConfirmedOrder(Cart cart, OrderInfo info) : base(cart, info) { } }
    public class DeferredOrder : Order { public DeferredOrder(Cart cart, OrderInfo info) : base(cart, info) { } }

    public class FailedOrder : Order
    {
        public PurchaseFailureReason FailureReason { get; }
        public string Details { get; }
        public FailedOrder(Cart cart, OrderInfo info, PurchaseFailureReason reason, string details) : base(cart, info)
        {
            FailureReason = reason; Details = details;
        }
    }

    public class Orders
    {
        public IReadOnlyList<ConfirmedOrder> ConfirmedOrders { get; }
        public IReadOnlyList<PendingOrder> PendingOrders { get; }
        public IReadOnlyList<DeferredOrder> DeferredOrders { get; }
        public Orders(IReadOnlyList<ConfirmedOrder> confirmed, IReadOnlyList<PendingOrder> pending, IReadOnlyList<DeferredOrder> deferred)
        {
            ConfirmedOrders = confirmed; PendingOrders = pending; DeferredOrders = deferred;
        }
    }

    public class Entitlement
    {
        public Product Product { get; }
        public Order Order { get; }
        public EntitlementStatus Status { get; }
        public Entitlement(Product product, Order order, EntitlementStatus status) { Product = product; Order = order; Status = status; }
    }

    public class ProductFetchFailed
    {
        public List<ProductDefinition> FailedFetchProducts { get; }
        public string FailureReason { get; }
        public ProductFetchFailed(List<ProductDefinition> failed, string reason) { FailedFetchProducts = failed; FailureReason = reason; }
    }

    public class StoreConnectionFailureDescription
    {
        public string message { get; }
        public StoreConnectionFailureDescription(string message) { this.message = message; }
    }

    public class PurchasesFetchFailureDescription
    {
        public string message { get; }
        public string FailureReason { get; }
        public PurchasesFetchFailureDescription(string message, string reason) { this.message = message; FailureReason = reason; }
    }

    public static class UnityIAPServices
    {
        static StoreController s_Store;
        public static StoreController StoreController() => s_Store ??= new StoreController();

        /// <summary>Tests: forget the store and its orders.</summary>
        public static void Reset() { s_Store = null; StoreTestHook.AnswerPaid = false; }
    }

    public class StoreController
    {
        readonly List<Product> products = new List<Product>();
        readonly List<PendingOrder> pending = new List<PendingOrder>();
        readonly List<ConfirmedOrder> confirmed = new List<ConfirmedOrder>();
        // the orders the store was paid for (transaction id -> product id), which the server stand-in checks receipts against
        static readonly Dictionary<string, string> paidOrders = new Dictionary<string, string>();

        /// <summary>True when the store was paid for this transaction of this product.</summary>
        internal static bool Paid(string transactionId, string productId)
        {
            lock (paidOrders) return paidOrders.TryGetValue(transactionId, out string paid) && paid == productId;
        }
        bool connected;

        public event Action<PendingOrder> OnPurchasePending;
        public event Action<Order> OnPurchaseConfirmed;
        public event Action<FailedOrder> OnPurchaseFailed;
        public event Action<DeferredOrder> OnPurchaseDeferred;
        public event Action<StoreConnectionFailureDescription> OnStoreDisconnected;
        public event Action<Entitlement> OnCheckEntitlement;
        public event Action<List<Product>> OnProductsFetched;
        public event Action<ProductFetchFailed> OnProductsFetchFailed;
        public event Action<Orders> OnPurchasesFetched;
        public event Action<PurchasesFetchFailureDescription> OnPurchasesFetchFailed;

        public Task Connect()
        {
            connected = true;
            Debug.Log("Store: connected");
            return Task.CompletedTask;
        }

        public void FetchProducts(List<ProductDefinition> definitions, object retryPolicy = null)
        {
            if (!connected)
            {
                OnProductsFetchFailed?.Invoke(new ProductFetchFailed(new List<ProductDefinition>(definitions), "StoreNotConnected"));
                return;
            }
            var fetched = new List<Product>();
            foreach (ProductDefinition d in definitions)
            {
                Product p = GetProductById(d.id);
                if (p == null)
                {
                    p = new Product(d);
                    products.Add(p);
                }
                fetched.Add(p);
            }
            Debug.Log("Store: " + fetched.Count + " products listed");
            OnProductsFetched?.Invoke(fetched);
        }

        public List<Product> GetProducts() => products;

        public Product GetProductById(string id) => products.FirstOrDefault(p => p.definition.id == id);

        public void PurchaseProduct(string productId)
        {
            Product product = GetProductById(productId);
            var cart = new Cart(product);
            if (!connected || product == null)
            {
                Debug.Log("Store: purchase of " + productId + " failed, product unavailable");
                OnPurchaseFailed?.Invoke(new FailedOrder(cart, new OrderInfo(null, null), PurchaseFailureReason.ProductUnavailable, "Product unavailable"));
                return;
            }
            if (!StoreTestHook.AnswerPaid)
            {
                Debug.Log("Store: purchase of " + productId + " not paid");
                OnPurchaseFailed?.Invoke(new FailedOrder(cart, new OrderInfo(null, null), PurchaseFailureReason.PaymentDeclined, "No payment was made"));
                return;
            }
            string transactionId = Guid.NewGuid().ToString("N");
            lock (paidOrders) paidOrders[transactionId] = productId;
            string receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"ProductId\":\"" + productId + "\",\"Payload\":\"\"}";
            var order = new PendingOrder(cart, new OrderInfo(transactionId, receipt));
            pending.Add(order);
            Debug.Log("Store: purchase of " + productId + " pending, transaction " + transactionId);
            OnPurchasePending?.Invoke(order);
        }

        public void ConfirmPurchase(PendingOrder order)
        {
            if (order == null || !pending.Remove(order))
            {
                OnPurchaseConfirmed?.Invoke(new FailedOrder(order?.CartOrdered, order?.Info, PurchaseFailureReason.Unknown, "Order is not pending"));
                return;
            }
            var done = new ConfirmedOrder(order.CartOrdered, order.Info);
            if (order.CartOrdered.Items().Count > 0 && order.CartOrdered.Items()[0].Product.definition.type != ProductType.Consumable)
            {
                confirmed.Add(done);
            }
            Debug.Log("Store: transaction " + order.Info.TransactionID + " confirmed");
            OnPurchaseConfirmed?.Invoke(done);
        }

        public void CheckEntitlement(Product product)
        {
            Order unfinished = pending.FirstOrDefault(o => Holds(o, product));
            Order finished = confirmed.FirstOrDefault(o => Holds(o, product));
            if (unfinished != null)
            {
                OnCheckEntitlement?.Invoke(new Entitlement(product, unfinished, EntitlementStatus.EntitledButNotFinished));
            }
            else if (finished != null)
            {
                OnCheckEntitlement?.Invoke(new Entitlement(product, finished, EntitlementStatus.FullyEntitled));
            }
            else
            {
                OnCheckEntitlement?.Invoke(new Entitlement(product, null, EntitlementStatus.NotEntitled));
            }
        }

        static bool Holds(Order order, Product product) => order.CartOrdered.Items().Any(i => i.Product == product);

        public void FetchPurchases()
        {
            if (!connected)
            {
                OnPurchasesFetchFailed?.Invoke(new PurchasesFetchFailureDescription("Store not connected", "StoreNotConnected"));
                return;
            }
            OnPurchasesFetched?.Invoke(new Orders(confirmed.ToList(), pending.ToList(), new List<DeferredOrder>()));
        }
    }
}
