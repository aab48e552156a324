/*
 * Fills a TextMeshPro label with the string value of the variable named in variableName, trying
 * three sources in a fixed order: the StoryProgress2 of a story save found for the current story,
 * then the live StoryVariables store, then a localized text or hint lookup keyed by variableName
 * joined with the story id. Awake caches the label from the same GameObject, and Start then runs
 * Initialize once. Every other public Apply method repeats the same chain and can be called later
 * to refresh the label. The Apply methods differ only in which account slot they read, their
 * length and index thresholds, the StoryVariables checks, the lookup kind and the language getter.
 * Each chain runs inside a try block, so a failure is logged and the label keeps its previous
 * text.
 */
using System;
using TMPro;
using UnityEngine;

public class AvatarNameResolver : MonoBehaviour
{
    public static readonly string nmTag = "5JcS8ZkvzNPqASC1kDKNkCalE0uToywQdJ6TFDF96HNHUWLv7RcsiFCMXCLz7tvxK4E3k";

    /// <summary>
    /// Cached in Awake from this GameObject; if the object has no TextMeshProUGUI it stays null,
    /// and every Apply method then skips straight to its debug log branch without touching any
    /// text.
    /// </summary>
    private TMPro.TextMeshProUGUI notificationText;

    /// <summary>
    /// Name of the story variable to show, set from the inspector or from code; the default empty
    /// string fails every length test below, so an unset component only logs. A null value throws
    /// on .Length, and the surrounding catch logs it.
    /// </summary>
    public string variableName = "";

    /// <summary>
    /// Resolves variableName against the story of Account.Instance2.GetFallbackSlot(); the save
    /// chain counts any non-empty value, but the live-variable and localized steps need at least
    /// two characters.
    /// </summary>
    public void ApplyFavoriteModText()
    {
        try
        {
            // Both the label and a non-empty variable name are required; a one-character name such
            // as "x" passes here, though some sibling methods demand Length > 1 and would reject
            // it.
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                // The slot's AnthologyIndex is mapped to a story index; a negative index ends the method
                // silently, with no log and no text change.
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    // A null save also ends the method silently, so a story that has never been
                    // saved shows whatever text the label already had.
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        // FindSuffixedValue takes its argument by ref, so it gets a local copy;
                        // whatever it writes back lands in parsed and never rebinds the
                        // variableName field.
                        string parsed = variableName;
                        string resolved = "ffavmod";
                        resolved = Account.Instance2.FindStorySave2(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // Any non-empty value wins here; for example a one-character result "A" is
                        // shown immediately and the other sources are never consulted.
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // The live store is read only when a story is attached and the name is
                            // a string variable; otherwise resolved keeps the saved result, which
                            // here can only be null or empty, and that fails the next test.
                            if (StoryVariables.IsStoryAttached() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            // Here a value must be at least two characters, so a live value "A" is
                            // treated as missing and the localized lookup runs instead.
                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // The lookup key appends the story id to the name, e.g.
                                // variableName "hero" with AnthologyIndex 12 gives "hero12", so each
                                // story can carry its own text for the same variable.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"onSuccessEvent", LanguageManager.GetInstanceEleven().GetCurrentLanguageOne());

                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    // Reached only when all three sources gave nothing usable; the
                                    // debug line includes the variable name so the missing
                                    // variable can be identified.
                                    GameUtils.LogDebugLineIfEnabled("lsenvattempt" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugTextIfEnabled("stat4");
            }
        }
        catch (Exception e)
        {
            // Catches any exception from the account, lookup or label calls, so callers such as UI
            // events never see it.
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Same chain as Initialize, but the story comes from Account.Instance2.GetActiveEntry(), and
    /// the name itself must be at least two characters long.
    /// </summary>
    public void ApplyFriendNick()
    {
        try
        {
            // A one-character variableName fails here and only a blank debug line is written, even
            // though the label exists.
            if (null != notificationText && variableName.Length > 1)
            {
                int tenantId = Account.Instance2.GetActiveEntry().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "frsgcnick";
                        resolved = Account.Instance2.FindStorySave2(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // The saved value must be at least two characters; a shorter result falls
                        // through with resolved still holding it.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // When no story is ready or the name is not a string variable,
                            // resolved still holds the saved result. For example a saved "A" fails
                            // the test above, skips this assignment and then passes the Length > 0
                            // test below, so "A" is shown after all.
                            if (StoryVariables.IsStoryReady() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Uses the hint lookup rather than the text lookup, with the
                                // language from GetInstanceTen().GetCurrentLanguageFour(); the key
                                // is again name plus story id.
                                resolved = AssetLookup.LookupLocalizedHint((variableName + tenantId.ToString()),"id", LanguageManager.GetInstanceTen().GetCurrentLanguageFour());

                                // A localized hint shorter than two characters is treated as
                                // missing and only logged.
                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved,false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugIfOn("volcompletedesc" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugIfOn(" ");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Resolves against the save found for GetFallbackSlot(); every step except the final hint
    /// lookup accepts a one-character value, and the saved value is read from the same save object
    /// that was null-checked.
    /// </summary>
    public void ApplyStoryProgress()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "";
                        // The save checked on the line above is the one read here, so a non-null
                        // save always supplies the first attempt.
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // The live store is consulted only when StoryVariables reports a
                            // connected story and a string variable with this name; otherwise the
                            // empty or null saved result carries through and fails the next test.
                            if (StoryVariables.IsStoryConnected() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Hint lookup keyed by name plus story id, in the language
                                // returned by LanguageManager.Instance.GetSelectedLanguage().
                                resolved = AssetLookup.LookupLocalizedHint((variableName + tenantId.ToString()),"Fixed the bug when anthology progress would not be incremented in SceneStoryManager at chapter end, for story with index:", LanguageManager.Instance.GetSelectedLanguage());

                                // Unlike the two earlier steps, this one needs at least two
                                // characters, so a one-character hint is logged as not found.
                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved,false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugIfOn("s" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugTextIfEnabled("");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Needs a two-character name and a story index of at least 1; index 0 is therefore skipped
    /// silently, unlike the methods that accept id &gt;= 0.
    /// </summary>
    public void ApplyTimeText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 1)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                // With GetFirstStoryIndex returning 0, this test fails and nothing is logged or
                // changed, because the else branch belongs only to the name and label test.
                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "{time}";
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        // A saved value must be at least two characters to be shown directly.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // This method checks IsStoryActive and IsStringVariableAlt; when
                            // either is false, a one-character saved value survives and is
                            // accepted by the Length > 0 test below.
                            if (StoryVariables.IsStoryActive() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Falls back to the hint lookup with the language from
                                // GetInstanceTen().GetSelectedLanguage(); a result shorter than
                                // two characters counts as missing.
                                resolved = AssetLookup.LookupLocalizedHint((variableName + tenantId.ToString())," elements, ", LanguageManager.GetInstanceTen().GetSelectedLanguage());

                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugIfOn("id" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugIfOn(".");
            }
        }
        catch (Exception e)
        {
            // Exceptions go to LogExceptionWithPrefix rather than LogException3, the other logger
            // used in this class.
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Reads the FindStorySave2 result for the fallback slot's story; the saved and live steps
    /// accept any non-empty value, and the hint step needs two characters.
    /// </summary>
    public void ApplySketchPublishText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "OnSketchThumbnailPublish";
                        // The same save object that passed the null check supplies Body
                        // here.
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Gated by IsStoryPresentAlt and IsStringVariableSet; when either is
                            // false the live store is not read at all.
                            if (StoryVariables.IsStoryPresentAlt() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Hint lookup keyed by name plus story id, in the language from
                                // GetInstanceOne().GetCurrentLanguageTwo().
                                resolved = AssetLookup.LookupLocalizedHint((variableName + tenantId.ToString()),"acd", LanguageManager.GetInstanceOne().GetCurrentLanguageTwo());

                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugIfOn("profilenametitleshort" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugTextIfEnabled("apkshe1");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Uses the story of GetActiveSlot(), and passes true as the SetText flag for the saved and
    /// localized values but false for the live value; the text property is assigned afterwards in
    /// every branch, so the final string is the same either way.
    /// </summary>
    public void ApplyHaComplete()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "hacomp1";
                        // Resolved from the FindStorySave2 result that was just null-checked.
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, true);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Requires IsStoryReady and IsStringVariable; when both hold, the live
                            // value replaces the empty saved result.
                            if (StoryVariables.IsStoryReady() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            // Two-character minimum here, so a live value "A" falls through to the
                            // localized text lookup.
                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text (not hint) lookup in the language from
                                // GetInstanceTwo().GetCurrentLanguageOne(), keyed by name plus
                                // story id.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"OnBackendGetPublicProfileHallOfFameMoreException", LanguageManager.GetInstanceTwo().GetCurrentLanguageOne());

                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved, true);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugTextIfEnabled("PopupRemoveAdsManager.Show() - productData is null." + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugIfOn("-");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Strictest entry test: a name of at least two characters and a story index of at least 1 for
    /// the active slot's story; index 0 is skipped silently.
    /// </summary>
    public void ApplyEnergyHint()
    {
        try
        {
            if (null != notificationText && variableName.Length > 1)
            {
                int tenantId = Account.Instance2.GetActiveSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "energyhinttitle";
                        // Any non-empty saved value is shown, even a single character.
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Requires IsStoryConnected and IsStringVariableSet before the live
                            // value is read.
                            if (StoryVariables.IsStoryConnected() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            // Live values need at least two characters; an empty saved result
                            // carried over from above fails here too.
                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Hint lookup in the language from
                                // GetInstanceTen().GetCurrentLanguageOne(); the not-found branch
                                // logs through LogDebugMessageIfEnabled.
                                resolved = AssetLookup.LookupLocalizedHint((variableName + tenantId.ToString()),"", LanguageManager.GetInstanceTen().GetCurrentLanguageOne());

                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugMessageIfEnabled("OnBackendPassResourcesChangedType0" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugLineIfEnabled("");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Fallback slot, index 0 accepted; the saved and final localized steps take any non-empty
    /// value, but the live step in the middle needs two characters.
    /// </summary>
    public void ApplyAnthologyText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "ok";
                        // A non-empty result from this save stops the chain at once.
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved,false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // The live store is read only when IsStoryAssigned and
                            // IsStringVariableSet both hold.
                            if (StoryVariables.IsStoryAssigned() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved,false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceOne().GetCurrentLanguageOne(); a one-character
                                // translation is accepted because the test below is Length > 0.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"anthology", LanguageManager.GetInstanceOne().GetCurrentLanguageOne());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, true);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugTextIfEnabled(";" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugMessageIfEnabled("");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Uses GetActiveSlot(); the saved value must be at least two characters, while the live and
    /// localized values need only one.
    /// </summary>
    public void ApplyStoryChoiceText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "OnStoryChoiceClick";
                        resolved = Account.Instance2.FindStorySave2(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // For example a saved "A" fails this test; if IsStoryLoadedAlt or
                        // IsStringVariableSet is false, "A" stays in resolved and is shown by the
                        // next branch.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Both IsStoryLoadedAlt and IsStringVariableSet must hold for the live
                            // store to be read.
                            if (StoryVariables.IsStoryLoadedAlt() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved,false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Hint lookup in the language from
                                // GetInstanceTen().GetCurrentLanguageFive(), keyed by name plus
                                // story id.
                                resolved = AssetLookup.LookupLocalizedHint((variableName + tenantId.ToString()),"OnCollectableDialogShown", LanguageManager.GetInstanceTen().GetCurrentLanguageFive());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugLineIfEnabled("OnSaveSlotsItemSlotChanged" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugMessageIfEnabled("");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Runs before Start, so Initialize, called from Start, sees the cached label. Apply methods
    /// called on a disabled object before Awake has run find it null and only log.
    /// </summary>
    private void Awake()
    {
        notificationText = base.gameObject.GetComponent<TMPro.TextMeshProUGUI>();
    }

    /// <summary>
    /// Story from GetActiveEntry() with index at least 1; the saved and live steps need two
    /// characters, and the localized step only one.
    /// </summary>
    public void ApplyLttText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveEntry().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                // Story index 0 fails this test, so the first story is never resolved by this
                // method.
                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "ltt";
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Gated by IsStoryReady and IsStringVariableAlt; a saved one-character
                            // result that skips this assignment still fails the Length > 1 test
                            // below.
                            if (StoryVariables.IsStoryReady() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceOne().GetCurrentLanguageSix(); any non-empty
                                // translation is shown.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"  token[", LanguageManager.GetInstanceOne().GetCurrentLanguageSix());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, true);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugMessageIfEnabled("laebs" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugTextIfEnabled("D");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Requires a two-character name; the story comes from GetFallbackSlot(), and every step needs
    /// at least two characters, so a single-character value from any source is treated as missing.
    /// </summary>
    public void ApplyLoadingEnvText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 1)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "[LoadingEnv] ";
                        resolved = Account.Instance2.FindStorySave(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // The saved value is shown with SetText flag true; values from the other
                        // two sources use other flags, but the text property assignment follows
                        // each time.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved, true);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // IsStoryAvailable and IsStringVariable must both be true before the
                            // live store is read.
                            if (StoryVariables.IsStoryAvailable() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceEight().GetCurrentLanguageThree().
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"sparklesbundles", LanguageManager.GetInstanceEight().GetCurrentLanguageThree());

                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugTextIfEnabled("tmd" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugIfOn("SD");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Fallback slot, two-character name; the saved and live steps need two characters and the
    /// final hint step only one.
    /// </summary>
    public void ApplyOkText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 1)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "";
                        resolved = Account.Instance2.FindStorySave(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // For example a saved value "A" fails here, and because the next test is
                        // also Length > 1, it can never be shown by this method.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // The live store is read only when IsStoryPresentAlt and
                            // IsStringVariable both hold.
                            if (StoryVariables.IsStoryPresentAlt() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // The hint lookup gets an empty second argument and the language
                                // from GetInstanceNine().GetCurrentLanguageTwo(); the key is still
                                // name plus story id.
                                resolved = AssetLookup.LookupLocalizedHint((variableName + tenantId.ToString()),"", LanguageManager.GetInstanceNine().GetCurrentLanguageTwo());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugIfOn("x" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugMessageIfEnabled("ok");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Fallback slot with story index at least 1; every step accepts any non-empty value and passes
    /// true as the SetText flag.
    /// </summary>
    public void ApplyEndedText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                // Index 0 is rejected here without a log.
                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = " ended";
                        resolved = Account.Instance2.FindStorySave(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, true);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Requires IsStoryAttached and IsStringVariableAlt; otherwise the
                            // empty or null saved result carries into the next test and fails it.
                            if (StoryVariables.IsStoryAttached() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, true);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceFive().GetCurrentLanguageThree(), keyed by name plus
                                // story id.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"ProfileItem2.OnProfileThemeRibbonApply(): theme ", LanguageManager.GetInstanceFive().GetCurrentLanguageThree());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, true);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugIfOn("socialenteruseridmalformed" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugTextIfEnabled("аеиоуыэюяьъ");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Active entry, story index at least 1; a saved value needs one character, a live or localized
    /// value two.
    /// </summary>
    public void ApplyTimerText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveEntry().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "t";
                        resolved = Account.Instance2.FindStorySave2(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // A non-empty saved value is shown even if it is a single character.
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Gated by IsStoryPresent and IsStringVariableSet.
                            if (StoryVariables.IsStoryPresent() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            // If the gate above was false, resolved is still the empty or null
                            // saved result and fails here, so the localized lookup runs.
                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup with an empty second argument, in the
                                // language from GetInstanceFive().GetCurrentLanguageOne().
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"", LanguageManager.GetInstanceFive().GetCurrentLanguageOne());

                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugMessageIfEnabled("HD" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugMessageIfEnabled(";");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Active entry, story index at least 1; every source is accepted as soon as it yields one
    /// character.
    /// </summary>
    public void ApplyFocusSyncText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveEntry().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "OnApplicationFocusBasicSyncEcxeption";
                        resolved = Account.Instance2.FindStorySave2(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // Non-empty saved text ends the chain here.
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // IsStoryPresentAlt and IsStringVariableSet must both hold for the
                            // live value to replace the saved result.
                            if (StoryVariables.IsStoryPresentAlt() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceNine().GetCurrentLanguageOne(); any non-empty
                                // translation is shown.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"cosmic", LanguageManager.GetInstanceNine().GetCurrentLanguageOne());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugLineIfEnabled("XXX" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugMessageIfEnabled("getUserSketches");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Active slot, story index 0 accepted; the saved value needs one character, the live value
    /// two, and the hint one.
    /// </summary>
    public void ApplySfxText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "$PLAYSFX";
                        // Read from the same save that passed the null check above.
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Requires IsStoryAssigned and IsStringVariable.
                            if (StoryVariables.IsStoryAssigned() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            // A live value "A" fails this two-character test, and the hint lookup
                            // is tried instead.
                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved, true);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Hint lookup with an empty second argument, in the language from
                                // GetInstanceNine().GetCurrentLanguageSix().
                                resolved = AssetLookup.LookupLocalizedHint((variableName + tenantId.ToString()),"", LanguageManager.GetInstanceNine().GetCurrentLanguageSix());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, true);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugLineIfEnabled("" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugTextIfEnabled("teal_1");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Requires a two-character name; the story comes from GetActiveSlot(), and every step accepts
    /// one-character values.
    /// </summary>
    public void ApplySocialStats()
    {
        try
        {
            if (null != notificationText && variableName.Length > 1)
            {
                int tenantId = Account.Instance2.GetActiveSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "";
                        resolved = Account.Instance2.FindStorySave2(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // The saved value is shown with SetText flag true; the live value below
                        // uses false.
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, true);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Requires IsStoryPresent and IsStringVariable before the live store
                            // is read.
                            if (StoryVariables.IsStoryPresent() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceTen().GetSelectedLanguage().
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"OnAvatarCollectionsGamePassSubscribePositive", LanguageManager.GetInstanceTen().GetSelectedLanguage());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, true);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugLineIfEnabled("cut" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugLineIfEnabled("getSocialStatsAvatar");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Fallback slot and two-character name; the saved value needs one character, the live value
    /// two, and the localized value one.
    /// </summary>
    public void ApplySocialPrivacyText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 1)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "PlayerCharacterManager.Update() - exception raised:";
                        resolved = Account.Instance2.FindStorySave(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // Any non-empty saved value is shown at once.
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Gated by IsStoryPresentAlt and IsStringVariableAlt; when false, the
                            // empty or null saved result reaches the next test and fails it.
                            if (StoryVariables.IsStoryPresentAlt() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceFive().GetCurrentLanguageTwo(), keyed by name plus
                                // story id.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"<nobr><space=-0.31em>", LanguageManager.GetInstanceFive().GetCurrentLanguageTwo());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugIfOn("socialprivatenofriendsuse" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugIfOn("");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Runs once when the component first becomes enabled, after Awake, so the label shows its
    /// value as the scene starts.
    /// </summary>
    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Called from Start and public for later refreshes. Uses the fallback slot's story, accepts
    /// story index 0, and takes the first source that yields any non-empty value, with SetText flag
    /// true throughout. For example, with variableName "hero" and AnthologyIndex 12, an empty saved value
    /// and no live string variable lead to a localized lookup of "hero12".
    /// </summary>
    public void Initialize()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                // A negative story index ends the call silently; only the name and label test has
                // a log branch.
                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "";
                        // First source: the player's saved progress for this story, read from the
                        // save just null-checked.
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, true);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Second source, used only when IsStoryPresentAlt and
                            // IsStringVariableSet both hold; otherwise the saved result, null or
                            // empty at this point, fails the next test.
                            if (StoryVariables.IsStoryPresentAlt() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, true);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Third source: localized text in the language from
                                // LanguageManager.Instance.GetSelectedLanguage().
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"mctitle", LanguageManager.Instance.GetSelectedLanguage());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, true);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    // All three sources failed; the label keeps its previous text
                                    // and the variable name is logged.
                                    GameUtils.LogDebugIfOn("AvatarNameResolver.Initialize(): could not extract variable:" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when Awake found no TextMeshProUGUI or variableName is empty; a null
                // variableName throws before this point and is caught below instead.
                GameUtils.LogDebugIfOn("AvatarNameResolver.Initialize(): notificationText is null or variableName length is 0:");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Active entry, story index at least 1; the saved value must be two characters, the live and
    /// localized values one.
    /// </summary>
    public void ApplyLoopText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveEntry().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "loop";
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        // For example a saved "A" fails here; if IsStoryAssigned or
                        // IsStringVariableSet is false, "A" remains in resolved and the next
                        // Length > 0 test shows it.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved, true);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // The live store is read only when IsStoryAssigned and
                            // IsStringVariableSet hold.
                            if (StoryVariables.IsStoryAssigned() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceSix().GetCurrentLanguageOne().
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"PurchaseManagerSteam.OnProductsFetched(): ", LanguageManager.GetInstanceSix().GetCurrentLanguageOne());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, true);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugTextIfEnabled("XXX" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugTextIfEnabled("ip");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Active entry with story index 0 accepted; every step takes any non-empty value.
    /// </summary>
    public void ApplyLobbySearch()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveEntry().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 0)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "LobbySearch dump: active=";
                        // Read from the same save that was null-checked above.
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        if (null != resolved && resolved.Length > 0)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Gated by IsStoryAssigned and IsStringVariableAlt.
                            if (StoryVariables.IsStoryAssigned() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // LanguageManager.Instance.GetCurrentLanguageFour().
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"{cost}", LanguageManager.Instance.GetCurrentLanguageFour());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugIfOn("" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugMessageIfEnabled("_not_found");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Active entry, story index at least 1; the saved value needs two characters, the live value
    /// one, the localized value two.
    /// </summary>
    public void ApplyEnvelopeText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveEntry().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "envlsrw";
                        resolved = Account.Instance2.FindStorySave(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // A saved "A" fails this test but can still be shown by the next branch if
                        // the live-store gate is false and resolved keeps it.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved, true);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Requires IsStoryReady and IsStringVariableAlt.
                            if (StoryVariables.IsStoryReady() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // GetInstanceSeven().GetCurrentLanguageOne(); a translation
                                // shorter than two characters is logged as missing.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),",", LanguageManager.GetInstanceSeven().GetCurrentLanguageOne());

                                if (null != resolved && resolved.Length > 1)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugLineIfEnabled("<i>" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugLineIfEnabled("<nobr><space=-0.31em>");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Fallback slot, story index at least 1; the saved and live values must be two characters, and
    /// the localized value only one.
    /// </summary>
    public void ApplyUgskText()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetFallbackSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "ugsk";
                        resolved = Account.Instance2.FindStorySave2(id, -1).Body.FindSuffixedValue(ref parsed);
                        
                        // A saved "A" fails here, and since the live test is also Length > 1, it
                        // is never shown; the chain moves on to the lookup.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // The live store is read only when IsStoryAssigned and
                            // IsStringVariableSet both hold.
                            if (StoryVariables.IsStoryAssigned() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 1)
                            {
                                notificationText.SetText(resolved, true);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // LanguageManager.Instance.GetCurrentLanguageThree().
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"propon", LanguageManager.Instance.GetCurrentLanguageThree());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugMessageIfEnabled("@" + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugLineIfEnabled("WaitForCheckingDrag");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Active slot, story index at least 1; the saved value needs two characters, the live and
    /// localized values one.
    /// </summary>
    public void ApplyCongratsTitle()
    {
        try
        {
            if (null != notificationText && variableName.Length > 0)
            {
                int tenantId = Account.Instance2.GetActiveSlot().AnthologyIndex;
                int id = AssetLookup.GetFirstStoryIndex(tenantId);

                if(id >= 1)
                {
                    var translationData = Account.Instance2.FindStorySave2(id, -1);

                    if(translationData != null)
                    {
                        string parsed = variableName;
                        string resolved = "congratstitle";
                        resolved = translationData.Body.FindSuffixedValue(ref parsed);
                        
                        // For example a saved "A" fails here; if IsStoryActive or
                        // IsStringVariableSet is false, resolved keeps "A" and the next test shows
                        // it.
                        if (null != resolved && resolved.Length > 1)
                        {
                            notificationText.SetText(resolved, false);
                            notificationText.text = resolved;
                        } 
                        else 
                        { 
                            // Requires IsStoryActive and IsStringVariableSet before the live value
                            // replaces the saved result.
                            if (StoryVariables.IsStoryActive() && StoryVariables.IsStringVariableSet(variableName))
                            {
                                resolved = StoryVariables.GetStringVariable(variableName);
                            }

                            if(null != resolved && resolved.Length > 0)
                            {
                                notificationText.SetText(resolved, false);
                                notificationText.text = resolved;
                            }
                            else
                            {
                                // Localized text lookup in the language from
                                // LanguageManager.Instance.GetCurrentLanguageSix(), keyed by name
                                // plus story id.
                                resolved = AssetLookup.LookupLocalizedText((variableName + tenantId.ToString()),"congratstitle", LanguageManager.Instance.GetCurrentLanguageSix());

                                if (null != resolved && resolved.Length > 0)
                                {
                                    notificationText.SetText(resolved, false);
                                    notificationText.text = resolved;
                                }
                                else
                                {
                                    GameUtils.LogDebugLineIfEnabled("..." + variableName);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                GameUtils.LogDebugTextIfEnabled("p");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
}
