/*
 * Fills an offer popup from two lookups of the product id, a purchase-manager product record and a
 * ranking entry, and logs analytics on show, close and continue. Show activates the object and
 * sets the sprite, price text and reward rows. Closing dispatches the dismissed event and hides
 * the popup. Continuing initializes the purchase manager, hides the popup and fades the screen;
 * the continue event and the purchasing view follow only when the fade-in completes.
 */
using UnityEngine;
using TMPro;

public class PopupOfferManager : MonoBehaviour
{
    public const string onPopupOfferManagerDismissed = "OnPopupOfferManagerDismissed";
    public const string onPopupOfferManagerContinueToPurchasingScreen = "OnPopupOfferManagerContinueToPurchasingScreen";

    public AnimatedPopupManager	animatedPopupManager;
    public UnityEngine.UI.Image imageOffer;
    public TextMeshProUGUI diamondsText;
    public GameObject diamondsImage;
    public TextMeshProUGUI teaText;
    public GameObject teaImage;
    public TextMeshProUGUI pricingText;

    /// <summary>
    /// Set on each Show call; in this class only Show reads it.
    /// </summary>
    private string productId;

    public void Show(string productId, ProducThumbnailGraphics producThumbnailGraphics)
    {
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.mntActiv.ToString(), ClientEventCode.mntOffer.ToString(), AnalyticsEventId.mntOfferShow.ToString(), false, false);

        gameObject.SetActive(true);
        this.productId = productId;
        imageOffer.sprite = producThumbnailGraphics.spriteOffer;

        LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(this.productId);
        ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(this.productId);
        
        // All four reward widgets are hidden first so values from a previous offer do not stay
        // visible; each row is turned back on below only when its amount is above zero.
        diamondsText.gameObject.SetActive(false);
        diamondsImage.SetActive(false);
        teaText.gameObject.SetActive(false);
        teaImage.SetActive(false);
      
        if (productBalanceData != null && productData != null)
        {
            string productPriceString;
            // When CanShowCoverCard is true, the label comes from BuildRubLabel; otherwise it is
            // "USD " followed by Suffix.
            if (productBalanceData.CanShowCoverCard())
            {
                productPriceString = productBalanceData.BuildRubLabel();
            }
            else
            {
                productPriceString = "USD " + productBalanceData.Suffix;
            }

            // The result is the localized "offertitle2" text, a dash, the price label and "!".
            pricingText.SetText($"{LocalizationManager2.Instance.GetLocalizedText("offertitle2")} - {productPriceString}!", true);
            
            if (productBalanceData.Energy.Value() > 0)
            {
                teaText.gameObject.SetActive(true);
                teaText.SetText("+" + productBalanceData.Energy.ToString(), true);
                teaImage.SetActive(true);
            }

            if (productBalanceData.Hearts.Value() > 0)
            {
				diamondsText.gameObject.SetActive(true);
				diamondsText.SetText("+" + productBalanceData.Hearts.ToString(), true);
				diamondsImage.SetActive(true);
            }
        }		
	    else
	    {
		    // When either lookup is null, the popup still shows the new sprite, but the pricing
		    // text is not updated and both reward rows stay hidden.
		    GameUtils.LogError2("PopupOfferManager.Show() - productBalanceData or productData is null.");
	    }
    }
    
    public void OnCloseClick()
	{
		EventDispatcher.Instance.Dispatch(onPopupOfferManagerDismissed, 0f);

        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.mntActiv.ToString(), ClientEventCode.mntOffer.ToString(), AnalyticsEventId.mntOfferClose.ToString(), false, false);
        animatedPopupManager.Hide();
	}

	public void OnGetOfferClick()
	{
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.mntActiv.ToString(), ClientEventCode.mntOffer.ToString(), AnalyticsEventId.mntOfferCont.ToString(), false, false);
        animatedPopupManager.Hide();

		// The fade callback delays the continue event and the purchasing view until the fade-in
		// finishes.
		CommonUserInterface.Instance.GetFader().FadeIn(OnFadeInCompleteAfterSignIn);
	}

    private void OnFadeInCompleteAfterSignIn()
    {
        EventDispatcher.Instance.Dispatch(onPopupOfferManagerContinueToPurchasingScreen, 0f);
        CommonUserInterface.Instance.GetPurchasingViewManager().Show(false);
    }

}
