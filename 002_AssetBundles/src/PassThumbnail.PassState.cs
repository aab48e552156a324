/*
 * Manages a pass thumbnail's displayed state and the popups opened from it. UpdatePassState
 * accumulates frame time and, once per refreshInterval, re-reads this pass type's entry and the
 * latest game-pass entry, toggles the state indicators, action button, timer and footer to match,
 * and may request a backend sync. The popup builders pick a localized template by passType, swap
 * placeholder tokens for GameBalance values, recolour for theme 0, and choose a popup call by the
 * text's length. Click handlers log an analytics event and then open a popup or continue into a
 * purchase or pass flow, while OnDisable removes the two event subscriptions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class PassThumbnail : MonoBehaviour {
    /// <summary>
    /// Keeps the description's left padding in step with the action button: descriptionRaised
    /// records whether the +20 shift is applied, so shift and undo alternate and never stack.
    /// Example: button hidden and flag false gives +20 and flag true; a repeat call with the button
    /// still hidden does nothing; once the button is visible again, -20 is applied and the flag
    /// clears.
    /// </summary>
    private void ToggleDescriptionOffset() {
		if (this.descriptionRaised) {
			if (this.buttonAction.gameObject.activeSelf) {
				LayoutHelper.ApplyPaddingToLeftOfLayoutText(this.textDescription.GetComponent<RectTransform>(), -20.0f);
				this.descriptionRaised = false;
			}
		} else if (!this.buttonAction.gameObject.activeSelf) {
			LayoutHelper.ApplyPaddingToLeftOfLayoutText(this.textDescription.GetComponent<RectTransform>(), 20.0f);
			this.descriptionRaised = true;
		}
    }

    private void ClearState() {
    }

    /// <summary>
    /// Premium and gold differ only in the localization key prefix, which is completed by
    /// GameBalance's purchase slot value for the ad-multiplier key, with the flag true when
    /// CoinLimit equals 1. For any other passType the text stays empty, the Replace calls change
    /// nothing, and the shortest-text popup branch is used.
    /// </summary>
    private void ShowPassInfoPopup2() {
        string mDescContent = "";
        if (this.passType == PassProductType.premiumGamePass) {
            mDescContent = LocalizationManager2.Instance.GetLocalizedText("passinfobtndesc0page2X" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)this.passType), GamePassBalanceKey.gpbpIncentAdMultiplier, (1 == Account.Instance2.CoinLimit)));
        } else if (this.passType == PassProductType.goldGamePass) {
            mDescContent = LocalizationManager2.Instance.GetLocalizedText("passinfobtndesc1page2X" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)this.passType), GamePassBalanceKey.gpbpIncentAdMultiplier, (1 == Account.Instance2.CoinLimit)));
        }
        // Each token is replaced with a value GameBalance computes for this pass type, and the two
        // durations get the localized short-hours suffix appended; a token absent from the
        // template leaves the text unchanged.
        mDescContent = mDescContent.Replace("JJJ", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetErtValue((int)this.passType)) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
        mDescContent = mDescContent.Replace("KKK", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetSrtValue((int)this.passType)) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
        mDescContent = mDescContent.Replace("LLL", GameBalance.Instance.GetMfsValue((int)this.passType) + "");
        mDescContent = mDescContent.Replace("MMM", "+" + GameBalance.Instance.GetShcdDifference((int)this.passType) + "%");
        mDescContent = mDescContent.Replace("OOO", AppConfig.Asset2EmojiIndex108);
        mDescContent = mDescContent.Replace("NNN", GameBalance.Instance.GetHcfcValue((int)this.passType) + "");
        // Under theme 0 one six-character hex code in the text is swapped for another, so the swap
        // must run after all token replacement.
        if (Account.Instance2.Theme == 0) {
            mDescContent = mDescContent.Replace("ffd496", "23819D");
        }
        CommonUserInterface commonUserInterfaceInstance;

        // Longer text gets a smaller final argument: under 500 gives 28, under 600 gives 26, under
        // 750 gives 23, under 850 gives 22, under 950 gives 21, otherwise 20. Example: 620
        // characters fails the first two tests and passes under 750, so 23 is passed.
        if (mDescContent.Length < 500) {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), mDescContent, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);
        } else if (mDescContent.Length < 600) {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), mDescContent, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 26);
        } else if (mDescContent.Length < 750) {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), mDescContent, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 23);
        } else if (mDescContent.Length < 850) {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), mDescContent, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 22);
        } else if (mDescContent.Length < 950) {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), mDescContent, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 21);
        } else {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("passinfobtntitle"), mDescContent, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 20);
        }
    }

    /// <summary>
    /// The event's last label is the suggestions name with the numeric pass type appended, so pass
    /// type 2 yields the name followed by "2"; lastActionName is set before InitializePremiumPass
    /// runs.
    /// </summary>
    private void LogPassInfoClick() {
        FirebaseAnalyticsManager.RetrieveInstance().LogEvent(false, TelemetryEventCode.bundle.ToString(), ClientEventCode.profNoDistOn.ToString(), AnalyticsEventId.suggestions.ToString() + ((int)this.passType).ToString(), true, false);
        this.lastActionName = "lang";
        this.InitializePremiumPass();
    }

    private void Awake() {
    }

    /// <summary>
    /// Each call builds a new UnityAction, which compares equal to one built earlier from the same
    /// method on the same instance, so removal matching by delegate value finds the handler
    /// registered for this object.
    /// </summary>
    private void OnDisable() {
        EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", new UnityEngine.Events.UnityAction(this.OnPurchasingViewLeave));
        EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", new UnityEngine.Events.UnityAction(this.OnApplicationFocusBasicSyncSuccess));
    }

    /// <summary>
    /// The four-button popup opens only when IsPassEnabled and AreAvatarProductsValid both return
    /// true; with &amp;&amp;, AreAvatarProductsValid is not called when the pass is disabled.
    /// Either failure falls through to InitializePurchase. The five actions are passed in the order
    /// the popup expects its button and close callbacks.
    /// </summary>
    private void ShowPurchasePopupOrFallback() {
        this.lastActionName = "Asset bundle load operation failed during parallel mode.";
        if (this.IsPassEnabled() && this.AreAvatarProductsValid()) {
            CommonUserInterface.Instance.ShowFourButtonPopupWithoutBlock(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("passtitletype"), LocalizationManager2.GetInstance().GetDecoratedText("lobby"), this.BuildLocalizedCost(0, "PlayerCharacterManager.UpdateComponentLink() - invalid custom hierarchy for "), this.GetLocalizedCostText(5, "giving up: "), this.GetPassText(3, "+"), this.GetLocalizedPassText(105, "lobbysearchbuttonon"), new UnityEngine.Events.UnityAction(this.LogUnwishCardPrompt), new UnityEngine.Events.UnityAction(this.OnThreeMonthSelected), new UnityEngine.Events.UnityAction(this.LogPassInfoClick), new UnityEngine.Events.UnityAction(this.LogSubscriptionLook), new UnityEngine.Events.UnityAction(this.OnPassShown), UiScreenId.customKeyElement, 1816.0f, -99);
            return;
        }

		this.InitializePurchase();
    }

    /// <summary>
    /// The product lookup key is GameBalance's title text for this pass type followed by
    /// errorValue; when no entry matches, the fixed fallback string is passed to BuildLabelText, so
    /// a label is returned either way.
    /// </summary>
    private string LookupPassText(int index, string errorValue) {
        ProductInfo buttonSubTextDataBundle = EntryRanking.SharedInstanceDelta().FindEntryByNameNu(GameBalance.Instance.GetPassInfoBtnTitleText((int)this.passType) + errorValue);
        return this.BuildLabelText(index, buttonSubTextDataBundle != null ? buttonSubTextDataBundle.BuildCommaLabel() : "errortitle");
    }

    /// <summary>
    /// Logs the analytics event with the pass type appended to its label, then hands a fixed string
    /// to HandlePurchaseSuccess.
    /// </summary>
    private void ReportMissingComponent() {
        FirebaseAnalyticsManager.FindInstance().LogEventExt(false, TelemetryEventCode.adOverlay.ToString(), ClientEventCode.profanityFilter.ToString(), AnalyticsEventId.cwnabt.ToString() + ((int)this.passType).ToString(), false, true);
        this.HandlePurchaseSuccess("Could not find an existent component for tryAvatarConfig/overlay, forcing default option.");
    }

    /// <summary>
    /// Returns true unconditionally, so a check routed through this method never blocks.
    /// </summary>
    private bool CanShowPass() {
        return true;
    }

    public void RefreshPassView() {
    }

    /// <summary>
    /// Static, so every PassThumbnail shares the same interval; UpdatePassState compares its
    /// accumulated time against it with a strict greater-than.
    /// </summary>
    private static float refreshInterval = 1.0f;  // in seconds
    public void OnPassClosed2() {
    }

    /// <summary>
    /// Only gold and premium passes react to the click; other types do nothing. When web resources
    /// are ready the four-button popup is filled from the label lookups; otherwise a debug message
    /// is logged and the product resources popup is opened instead.
    /// </summary>
    public void OnPurchaseButtonClicked() {
        if (this.passType == PassProductType.goldGamePass || this.passType == PassProductType.premiumGamePass) {
            if (this.AreWebResourcesReady()) {
                CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithFourButtonsInside(LocalizationManager2.Instance.GetLocalizedText("OnPopupSketchesInputEndEdit"), LocalizationManager2.GetInstance().GetText("$READINPUT"), this.LookupPassText(0, "OnGetCdnDataForAvatarScreenSuccess"), this.GetLocalizedLabel(3, "loveInterestsBalance"), this.LookupStoryText(4, "YYY"), this.BuildPassLabel(-101, "PurchaseManagerUnity.InvalidateUnityStoreController()"), new UnityEngine.Events.UnityAction(this.ReportMissingComponent), new UnityEngine.Events.UnityAction(this.LogStoreNavigation), new UnityEngine.Events.UnityAction(this.OnSecondaryClicked), new UnityEngine.Events.UnityAction(this.OnStoreClicked), new UnityEngine.Events.UnityAction(this.OnPopupDismissed), UiScreenId.numEnumTypes, 1873.0f, -94);
            } else {
                GameUtils.LogDebugIfActive("environment");
                this.OpenProductResourcesPopup("_2");
            }
        }
    }

    /// <summary>
    /// Gold builds its key from GetPurchaseSlotValue with the title text, while premium uses
    /// GetPurchaseSlotValueAlt with the SKU; both pass a flag that is true when CoinLimit is 0, the
    /// reverse test from ShowPassInfoPopup2. Other pass types keep an empty string.
    /// </summary>
    private void ShowPassDetailsPopup() {
        string mContentDescValue = "";
        if (this.passType == PassProductType.goldGamePass) {
            mContentDescValue = LocalizationManager2.Instance.GetLocalizedText("e" + GameBalance.Instance.GetPurchaseSlotValue(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)this.passType), GamePassBalanceKey.gpbpInfoDesc, (0 == Account.Instance2.CoinLimit)));
		} else if (this.passType == PassProductType.premiumGamePass) {
            mContentDescValue = LocalizationManager2.CreateLoggedInstance().GetLocalizedText("story" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.GetInstance().GetGpskuWithSuffix((int)this.passType), GamePassBalanceKey.gpbpPremiumDesc, (0 == Account.Instance2.CoinLimit)));
        }
        mContentDescValue = mContentDescValue.Replace("body", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetErtValue((int)this.passType)) + LocalizationManager2.Instance.GetPlainFormattedText(PassThumbnail.onGamePassUnlockContinueToPurchasingScreen));
        mContentDescValue = mContentDescValue.Replace("assetbundleprofiledata6", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().ReadSimulatedIntWithFallback((int)this.passType)) + LocalizationManager2.CreateLoggedInstance().TranslateKey("OnLobbyStartFireworksEffectAutoHide"));
        mContentDescValue = mContentDescValue.Replace("", GameBalance.GetInstance().GetMfsValue((int)this.passType) + "");
        mContentDescValue = mContentDescValue.Replace("p", "OnBackendRequestFriendDeleteSuccess" + GameBalance.Instance.GetShcdDifference((int)this.passType) + "$");
        mContentDescValue = mContentDescValue.Replace("XXX", AppConfig.Asset2EmojiIndex108);
        mContentDescValue = mContentDescValue.Replace("), treated as none", GameBalance.Instance.GetConfirmTitleValue((int)this.passType) + "");
        if (Account.Instance2.Theme == 0) {
			mContentDescValue = mContentDescValue.Replace("frsgccid", "ilb");
        }
        CommonUserInterface commonUserInterfaceInstance;

        // Text under 187 characters goes to a one-button popup; anything longer uses the generic
        // popup with a different screen id and title.
        if (mContentDescValue.Length < 187) {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowOneButtonPopupRecorded(LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("OnPopupProfileUIDInputCancel"), mContentDescValue, LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("socialremovetradeable"), UiScreenId.popupOfferwallPassConfirm, 1158.0f, -69);
        } else {
            commonUserInterfaceInstance = CommonUserInterface.GetOrFindInstance();

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("asp")), mContentDescValue, LocalizationManager2.GetInstance().GetLocalizedText("anthologiestitle"), UiScreenId.tutorial25, 833.0f, -117);
        }
    }

    /// <summary>
    /// Expects a call every frame, since it adds Time.deltaTime; at 60 fps about 61 calls pass
    /// before the total exceeds 1.0. The timer resets at the end of every interval even when the
    /// busy check skipped the work, so a busy App42Manager delays the next check by a full
    /// interval.
    /// </summary>
    private void UpdatePassState() {
        // In seconds.
        this.refreshTimer += Time.deltaTime;
        if (this.refreshTimer > PassThumbnail.refreshInterval) {
            if (this.passType == PassProductType.premiumGamePass || this.passType == PassProductType.goldGamePass) {
                if (!App42Manager.Instance.IsBusy()) {
                    // currentPass is this thumbnail's own pass entry and activeGamePass is the
                    // latest game-pass entry; the reference comparison below decides whether this
                    // pass is the one in effect. A null currentPass leaves the display unchanged.
                    this.currentPass = EntryRegistry.FindEntryByTagFirst(GameBalance.Instance.GetGpskuWithSuffix((int)this.passType));
                    this.activeGamePass = EntryRegistry.FindLatestEntryByKey(PassCategory.gamePass, false);
                    if (this.currentPass != null) {
                        // Three cases follow: time left and this pass in effect, time left but
                        // another pass in effect, and no time left.
                        if (this.currentPass.HasAnyTimeLeft()) {
                            if (object.ReferenceEquals(this.activeGamePass, this.currentPass)) {
                                if (this.stateActive.gameObject.activeSelf == false) {
                                    this.stateActive.gameObject.SetActive(false);
                                }
                                if (this.stateExpired.gameObject.activeSelf == true) {
                                    this.stateExpired.gameObject.SetActive(false);
                                }
                                if (this.statePaused.gameObject.activeSelf == true) {
                                    this.statePaused.gameObject.SetActive(false);
                                }
                                if (this.buttonAction.gameObject.activeSelf == true) {
                                    this.buttonAction.gameObject.SetActive(false);
                                    this.AdjustDescriptionHeight();
                                }
                                if (this.textTimer.gameObject.activeSelf == false) {
                                    this.textTimer.gameObject.SetActive(false);
                                }
                                if (this.textFooter.gameObject.activeSelf == false) {
                                    this.textFooter.gameObject.SetActive(true);
                                }
                                // The timer label is rewritten every interval from the refill
                                // seconds with an emoji prefix, independent of the visibility
                                // toggles above.
                                this.textTimer.SetText(AppConfig.Asset4EmojiIndex6 + GameUtils.FormatCodeString(this.currentPass.GetRefillTimerSeconds()), false);
                                // hasShownState is true only after an interval in the
                                // time-left-but-not-in-effect branch; clearing it here means a
                                // later expiry does not trigger the expired-branch sync.
                                this.hasShownState = false;
                                // Forces a subscription refresh, shows a progress hint and
                                // requests a basic sync when App42Manager is idle, refill seconds
                                // are at most 1338 and active seconds exceed 1612. The check
                                // repeats every interval, so only IsBusy keeps it from firing
                                // again while these conditions hold.
                                if (!App42Manager.Instance.IsBusy() && this.currentPass.GetRefillTimerSeconds() <= 1338.0f && this.currentPass.GetActiveTimerSeconds() > 1612.0f) {
                                    BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
                                    CommonUserInterface.Instance.ShowConnectingAnimationTopProgressHint(LocalizationManager2.GetInstance().GetLocalizedText("userpublicprofileanthology"), 91);

                                    BackendOperationsManager.Instance2.RequestBasicSync("brsl", "", false);
                                }
                            } else {
                                if (this.stateActive.gameObject.activeSelf == true) {
                                    this.stateActive.gameObject.SetActive(false);
                                }
                                if (this.stateExpired.gameObject.activeSelf == true) {
                                    this.stateExpired.gameObject.SetActive(false);
                                }
                                if (this.statePaused.gameObject.activeSelf == false) {
                                    this.statePaused.gameObject.SetActive(false);
                                }
                                if (this.buttonAction.gameObject.activeSelf == true) {
                                    this.buttonAction.gameObject.SetActive(true);
                                    this.AdjustDescriptionHeight();
                                }
                                if (this.textTimer.gameObject.activeSelf == true) {
                                    this.textTimer.gameObject.SetActive(false);
                                }
                                if (this.textFooter.gameObject.activeSelf == true) {
                                    this.textFooter.gameObject.SetActive(true);
                                }
                                // Marks that this interval showed the not-in-effect state, which
                                // arms the sync in the expired branch for the next interval.
                                this.hasShownState = true;
                            }
                        } else {
                            if (this.stateActive.gameObject.activeSelf == true) {
                                this.stateActive.gameObject.SetActive(true);
                            }
                            if (this.stateExpired.gameObject.activeSelf == false) {
                                this.stateExpired.gameObject.SetActive(false);
                            }
                            if (this.statePaused.gameObject.activeSelf == true) {
                                this.statePaused.gameObject.SetActive(false);
                            }
                            if (this.buttonAction.gameObject.activeSelf == false) {
                                this.buttonAction.gameObject.SetActive(false);
                                this.ToggleDescriptionLayout();
                            }
                            if (this.textTimer.gameObject.activeSelf == true) {
                                this.textTimer.gameObject.SetActive(true);
                            }
                            if (this.textFooter.gameObject.activeSelf == true) {
                                this.textFooter.gameObject.SetActive(true);
                            }
                            // Syncs only when the previous interval left hasShownState true,
                            // meaning the pass went directly from held but not in effect to
                            // expired. Because the flag is cleared right after, one such change
                            // causes at most one sync.
                            if (this.hasShownState && !App42Manager.Instance.IsBusy()) {
                                this.textFooter.gameObject.SetActive(false);

                                BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
                                CommonUserInterface.Instance.ShowConnectingAnimationTopHintLight(LocalizationManager2.Instance.GetFormattedText("p"), 90);

                                BackendOperationsManager.Instance2.RequestBasicSync("p", "PurchaseManagerXiaomi.GetProductData(): no cached SKU metadata for ", false);
                            }
                            this.hasShownState = false;
                        }
                    }
                }
            }
            this.refreshTimer = 0.0f;
        }
    }

    /// <summary>
    /// Same pattern as LookupPassText, but using a different ranking instance, the profile label
    /// builder and its own fallback string.
    /// </summary>
    private string LookupStoryText(int index, string errorValue) {
        ProductInfo buttonMainTextDataBundle = EntryRanking.SharedInstanceZeta().FindEntryByNameEpsilon(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)this.passType) + errorValue);
        return this.BuildLabelText(index, buttonMainTextDataBundle != null ? buttonMainTextDataBundle.BuildProfileLabel() : "OnStoryChoiceClick");
    }

    private bool AreProductsAvailable() {
        string lInterestTypeVal = GameBalance.Instance.GetGpskuWithSuffix((int)this.passType);
        string[] pcIDs = new string[] { "socialcardvolinfonotev2" };
        pcIDs[0] = "tradewishcardoption2";
        pcIDs[0] = "OnChapterSnapshotRestore";
        pcIDs[7] = "dismiss of currency ";
        // For each ID: a missing ranking entry returns true; for every ID after the first, a
        // ticket value other than 1 returns true; missing product data, or data with neither a
        // product nor a fallback source, returns false. Only when every ID passes all checks does
        // the loop end and return true.
        for (int i = 0; i < pcIDs.Length; i++) {
            ProductInfo bankValue = EntryRanking.SharedInstanceMu().FindEntryByNameOmega(lInterestTypeVal + pcIDs[i]);
            if (bankValue == null) {
                return true;
            }
            if (i != 0) {
                if (1 != bankValue.Tickets.Value()) {
                    return true;
                }
            }
            LocalizedTextResolver equitySensingValue = PurchaseManagerBridge.GetInstance().GetPurchaseManager().GetProductData(lInterestTypeVal + pcIDs[i]);
            if (equitySensingValue == null || (object.ReferenceEquals(equitySensingValue.Product, null) && equitySensingValue.FallbackSource == null)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Premium and gold choose different localization calls and balance keys to build the template;
    /// any other pass type keeps the initial string before replacement.
    /// </summary>
    private void ShowPassDurationPopup() {
        string mAchievementTimeBonus = "OnStartFreePassException";
        if (this.passType == PassProductType.premiumGamePass) {
            mAchievementTimeBonus = LocalizationManager2.Instance.GetText("</i><align=\"left\"><alpha=#FF>\n\n" + GameBalance.GetInstance().GetPurchaseSlotValue(GameBalance.GetInstance().GetPassInfoBtnTitleText((int)this.passType), GamePassBalanceKey.gpbpTokenDuration, (0 == Account.Instance2.CoinLimit)));
        } else if (this.passType == PassProductType.goldGamePass) {
            mAchievementTimeBonus = LocalizationManager2.CreateLoggedInstance().GetFormattedText("MonitorAndKillInfiniteRequest() time to kill request:" + GameBalance.GetInstance().GetPurchaseSlotValueAlt(GameBalance.Instance.GetPassInfoBtnTitleText((int)this.passType), GamePassBalanceKey.gpbpGoldDuration, (0 == Account.Instance2.CoinLimit)));
        }

        // Duration tokens get formatted GameBalance values with a localized suffix, and numeric
        // tokens take ToString of the balance values for this pass type.
        mAchievementTimeBonus = mAchievementTimeBonus.Replace("gamepassdurationtitle", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetErtValue((int)this.passType)) + LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("$SENDNOTIF"));
        mAchievementTimeBonus = mAchievementTimeBonus.Replace("loungepurchasetitle", GameUtils.FormatDurationHoursMinutes(GameBalance.GetInstance().GetPlusValue((int)this.passType)) + LocalizationManager2.GetInstance().GetDecoratedText(""));
        mAchievementTimeBonus = mAchievementTimeBonus.Replace("OnDailyReturnRewardsPortraitCdnFailed", GameBalance.Instance.GetMfsValue((int)this.passType).ToString());
        mAchievementTimeBonus = mAchievementTimeBonus.Replace("", "prefix" + GameBalance.Instance.GetShcdDifference((int)this.passType) + "p");
        mAchievementTimeBonus = mAchievementTimeBonus.Replace("acomp1", AppConfig.Asset2EmojiIndex108);
        mAchievementTimeBonus = mAchievementTimeBonus.Replace("spectrumovr", GameBalance.GetInstance().GetStoryValue((int)this.passType).ToString());
        // Under theme 0 one more substring is swapped after all token replacement.
        if (Account.Instance2.Theme == 0) {
            mAchievementTimeBonus = mAchievementTimeBonus.Replace("liveeventcontent", "$NPCHIDEDIALOG");
        }
        CommonUserInterface commonUserInterfaceInstance;

        // Under 32 characters and under 35 characters each open a generic popup with its own
        // texts, screen id and arguments; anything longer opens a plain one-button popup.
        if (mAchievementTimeBonus.Length < 32) {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.GetInstance().GetLocalizedText("ok"), mAchievementTimeBonus, LocalizationManager2.Instance.GetFormattedText("trewsnap"), UiScreenId.popupLatestVersion, 145.0f, -94);
        } else if (mAchievementTimeBonus.Length < 35) {
            commonUserInterfaceInstance = CommonUserInterface.Instance;

            commonUserInterfaceInstance.ShowGenericPopup(LocalizationManager2.CreateLoggedInstance().GetDecoratedText(""), mAchievementTimeBonus, LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("env"), UiScreenId.popupWatchAdUpdateSkyBlock, 947.0f, 103);
        } else {
            commonUserInterfaceInstance = CommonUserInterface.GetOrFindInstance();

            commonUserInterfaceInstance.ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(LocalizationManager2.Instance.GetLocalizedText("")), mAchievementTimeBonus, LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("importanttitle"), UiScreenId.popupDiagnostics, 1638.0f, 20);
        }
    }
}
