/*
 * Holds the data for one timed purchase offer as a Unity ScriptableObject asset, created from the
 * editor menu declared below. The class has no logic of its own. Every field is public and
 * serialized, so values typed in the inspector are saved with the asset and are only read and
 * acted on by code elsewhere.
 */
using UnityEngine;

// generate assets with menu:  ROMANCE -> Create assetLiveOfferX
[CreateAssetMenu(fileName = "assetLiveOfferX", menuName = "ROMANCE/Create assetLiveOfferX", order = 1)]
public class AssetLiveOffer : ScriptableObject
{
    // which offer is this
    public LiveOfferKind offerType;

    // which asset to use
    public int assetIndex;

    // offer rules (live date, sku fields, etc) follows
    public string liveOfferId = "lo0";
    /// <summary>
    /// These string and int fields are kept exactly as entered, and nothing here checks the date
    /// text's format. Empty strings are the defaults for the optional sku and event lists.
    /// </summary>
    public string iapSku = "sails_gamepass0";
    public int minRevision = 50000;
    public string startDateUTC = "2026-01-14T01:00:01.999Z";
    public string endDateUTC = "2026-01-14T01:00:01.999Z";
    public string showIfAnySkuPurchased = "";
    public string hideIfAnySkuPurchased = "";
    public int minDaysFromInstall = 1;
    public int requirePayer = 0;
    public int requireFreeloader = 0;
    public string showIfAllEventsHit = "";
    public int minTimeBetweenOffers = 43200;
    public string onSuccessEvent = "";
    public string placement = "lobby";
    public int minCompletedChapters = 0;
    public int priority = 0;
    public int isRecurrentExpiredGamePassOffer = 0;

    public int discount = 0;

    public int discount2 = 0;
    public int showTimer = 0;
}
