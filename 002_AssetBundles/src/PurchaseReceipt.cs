/*
 * Reads a store receipt JSON into public fields, then builds a validation message on demand that
 * wraps the purchase token, a fixed store name and the transaction id. The message is built once
 * and cached, so field changes made after the first call are not reflected in it.
 */
using UnityEngine;

public class PurchaseReceipt {
	public string ProductId = "";
	public string ProductKey = "";
	public string OrderId = "";
	public string PurchaseToken = "";
	public string TransactionId = "";
	public string OriginalJson = "";
	public string Signature = "";
	public string DeveloperPayload = "";
	public string Currency = "USD";
	public string ItemType = "inapp";
	public ProductInfo Store;
	public bool AutoRenewing;
	public bool Acknowledged;
	private SimpleJSON.JSONObject payloadJson;
	private SimpleJSON.JSONObject messageJson;

	public PurchaseReceipt(ProductInfo productInfo, SimpleJSON.JSONObject receiptJson) {
		Store = productInfo;
		// With a null receipt, every field keeps its default: empty strings, "USD", "inapp" and
		// false flags.
		if (null != receiptJson) {
			ProductId = receiptJson["productId"];
			OrderId = receiptJson["orderId"];
			PurchaseToken = receiptJson["purchaseToken"];
			OriginalJson = receiptJson["originalJson"];
			Signature = receiptJson["signature"];
			AutoRenewing = receiptJson["autoRenewing"].AsBool;
			Acknowledged = receiptJson["acknowledged"].AsBool;
			// The order id wins, and the purchase token stands in when the order id is null or
			// empty.
			TransactionId = string.IsNullOrEmpty(OrderId) ? PurchaseToken : OrderId;
			ProductKey = GameUtils.ReturnTextVerbatim(ProductId);
		}
	}

	public SimpleJSON.JSONObject GetPurchasePayloadMessages() {
		// Only the first call builds the message, and later calls return the same cached object.
		if (null == messageJson) {
			payloadJson = new SimpleJSON.JSONObject();
			payloadJson["purchaseToken"] = PurchaseToken;
			messageJson = new SimpleJSON.JSONObject();
			messageJson["Payload"] = payloadJson;
			messageJson["Store"] = "Xiaomi";
			messageJson["TransactionID"] = TransactionId;
		}
		return messageJson;
	}

	// Other names the callers use for the validation message.
	public SimpleJSON.JSONObject GetLoadedElsewhereMessages() { return GetPurchasePayloadMessages(); }

	public SimpleJSON.JSONObject GetLaterMessages() { return GetPurchasePayloadMessages(); }

	public SimpleJSON.JSONObject GetLowPriorityMessages() { return GetPurchasePayloadMessages(); }

	public SimpleJSON.JSONObject GetValidationMessages() { return GetPurchasePayloadMessages(); }

	public SimpleJSON.JSONObject GetThemeSelectorMessages() { return GetPurchasePayloadMessages(); }
}
