/*
 * Fills one product thumbnail's UI from a ProductInfo and opens that product's online page when it
 * is purchased. Initialize must run first: it stores the product and view, then, only if all three
 * inputs are non-null, sets the shape-specific sprite, title and banner, shows or hides the sale,
 * hard-currency and energy widgets, and writes the price text. PurchaseProduct later reads the
 * stored product to build the page address.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProductThumbnailManager : MonoBehaviour
{
	/// <summary>
	/// Static, so every thumbnail shares it, and each PurchaseProduct call overwrites it with the
	/// address it just built.
	/// </summary>
	public static string lastAccessedProductWebLink = "https://shop.example/";

	public AspectShape thumbnailType;

	public Image thumbnailImage;

	public TextMeshProUGUI productTitleText;

	public GameObject banner;

	public TextMeshProUGUI bannerText;

	public GameObject salesObject;

	public TextMeshProUGUI salesText;

	public GameObject energyIcon;

	public TextMeshProUGUI energyAmountText;

	public GameObject hardCurrencyIcon;

	public TextMeshProUGUI hardCurrencyAmountText;

	public TextMeshProUGUI pricingText;

	private PurchasingViewManager _purchasingView;

	private ProductInfo _productBalance;

	public void Initialize(PurchasingViewManager purchasingView, ProductInfo productBalance, LocalizedTextResolver iapProduct, ProducThumbnailGraphics ProductGraphics)
	{
		// Assigned before the null checks, so even an aborted Initialize replaces the previously
		// stored product and view.
		_productBalance = productBalance;
		_purchasingView = purchasingView;
		if (productBalance == null)
		{
			GameUtils.LogDebugIfOn("ProductThumbnailManager.Initialize() - _productBalance is null, aborting.");
		}
		else if (iapProduct == null)
		{
			GameUtils.LogDebugIfOn("ProductThumbnailManager.Initialize() - unityIapProduct is null, aborting.");
		}
		else if (ProductGraphics == null)
		{
			GameUtils.LogDebugIfOn("ProductThumbnailManager.Initialize() - _productGraphics is null, aborting.");
		}
		else
		{
			// Only the wide shape sets the title and banner; a square thumbnail just gets its
			// sprite, and its title and banner texts are left as they were.
			if (thumbnailType == AspectShape.wide)
			{
				productTitleText.SetText(iapProduct.GetEmptyText(), true);
				// A Stars value of exactly 1 picks the "uniqueoffer2" text, and any other value, 0
				// included, picks "bestvalue"; the banner is shown either way.
				if (productBalance.Stars.Value() == 1)
				{
					bannerText.SetText(LocalizationManager2.Instance.GetLocalizedText("uniqueoffer2"), true);
					banner.SetActive(true);
				}
				else
				{
					banner.SetActive(true);
					bannerText.SetText(LocalizationManager2.Instance.GetLocalizedText("bestvalue"), true);
				}
				thumbnailImage.sprite = ProductGraphics.spriteWide;
			}
			else
			{
				thumbnailImage.sprite = ProductGraphics.spriteSquare;
			}
			// Each amount below turns its widgets on only when it is strictly positive; for
			// example, Gems of 20 shows " -20%", while 0 or a negative value hides the sale
			// object.
			if (productBalance.Gems.Value() > 0)
			{
				salesObject.SetActive(true);
				salesText.SetText(" -" + productBalance.Gems.ToString() + "%", true);
			}
			else
			{
				salesObject.SetActive(false);
			}
			if (productBalance.Hearts.Value() > 0)
			{
				hardCurrencyIcon.SetActive(true);
				hardCurrencyAmountText.gameObject.SetActive(true);
				hardCurrencyAmountText.SetText(productBalance.Hearts.ToString(), true);
			}
			else
			{
				hardCurrencyIcon.SetActive(false);
				hardCurrencyAmountText.gameObject.SetActive(false);
			}
			if (productBalance.Energy.Value() > 0)
			{
				energyIcon.SetActive(true);
				energyAmountText.gameObject.SetActive(true);
				energyAmountText.SetText(productBalance.Energy.ToString(), true);
			}
			else
			{
				energyIcon.SetActive(false);
				energyAmountText.gameObject.SetActive(false);
			}
			// When CanShowCoverCard is true the label comes from BuildRubLabel; otherwise it is
			// "USD " followed by Suffix.
			if (_productBalance.CanShowCoverCard())
			{
				pricingText.SetText(_productBalance.BuildRubLabel(), true);
			}
			else
			{
				pricingText.SetText("USD " + _productBalance.Suffix, true);
			}
		}
	}

	public void PurchaseProduct()
	{
		// The address is the product's ChooseLocalizedText01 result with the device id appended as
		// the uid query value, and the same string goes to the popup.
		lastAccessedProductWebLink = _productBalance.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId;
		CommonUserInterface.Instance.ShowPopupOnlineResources(_productBalance.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId, 2);
	}
}
