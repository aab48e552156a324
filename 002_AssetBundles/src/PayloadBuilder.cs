/// <summary>
/// Builds a store purchase request body on first call and returns that same cached object on every
/// later call. It nests the user id, selected game language and Base64-encoded description under
/// "Payload", with "Store" set to "Steam".
/// </summary>
public class PayloadBuilder
{   
    public ProductInfo Context;
    
    public string UserId = "";
    public string ProcessedKey = "";
    
    private SimpleJSON.JSONObject payload;
    
    private SimpleJSON.JSONObject root;
    
    public PayloadBuilder(ProductInfo product, string userId, string description)
    {
        this.Context = product;
        this.UserId = userId;
        this.ProcessedKey = GameUtils.EncodeBase64Utf8(description);
    }
    
    public SimpleJSON.JSONObject BuildSteamPayload()
    {
        // Only a null root triggers building, so the language is read once, and later language
        // changes are not picked up.
        if ((SimpleJSON.JSONNode) null == (SimpleJSON.JSONNode) this.root)
        {
            this.payload = new SimpleJSON.JSONObject();
            ((SimpleJSON.JSONNode) this.payload)["steamid"] = (SimpleJSON.JSONNode) this.UserId;
            ((SimpleJSON.JSONNode) this.payload)["language"] = (SimpleJSON.JSONNode) LanguageManager.FixLanguageCode(LanguageManager.Instance.GetSelectedLanguage().ToString());
            ((SimpleJSON.JSONNode) this.payload)["description0"] = (SimpleJSON.JSONNode) this.ProcessedKey;
            this.root = new SimpleJSON.JSONObject();
            ((SimpleJSON.JSONNode) this.root)["Payload"] = (SimpleJSON.JSONNode) this.payload;
            ((SimpleJSON.JSONNode) this.root)["Store"] = (SimpleJSON.JSONNode) "Steam";
        }
        // Returns the shared instance, so any caller edits show up in later calls.
        return this.root;
    }

    /// <summary>
    /// The key that identifies this purchase request (its encoded description).
    /// </summary>
    public string FirstValue
    {
        get { return this.ProcessedKey; }
    }

    // Other names the callers use for the request body.
    public SimpleJSON.JSONObject BuildErrorBody() { return BuildSteamPayload(); }

    public SimpleJSON.JSONObject BuildStoreConnectBody() { return BuildSteamPayload(); }

    public SimpleJSON.JSONObject BuildColorDriftBody() { return BuildSteamPayload(); }

    public SimpleJSON.JSONObject BuildExplorePanelBody() { return BuildSteamPayload(); }

    public SimpleJSON.JSONObject BuildPopupBody() { return BuildSteamPayload(); }
}
