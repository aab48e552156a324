/*
 * Handles taps on a love-interest thumbnail, using the thumbnail sprite's name as the key for what
 * to open. If the lounge screen is on top of the screen stack, the name is sent out as an event.
 * Otherwise a popup is shown, and its button calls OpenWardrobeFromPopup, which asks the nearest
 * parent StoryInterfaceHeaderManager to open the lounge for that sprite. Exceptions in the popup
 * path are caught and logged, not passed on.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class StoryInterfaceLoveInterestManager : MonoBehaviour
{
    /// <summary>
    /// Of these serialized references, only thumbnailImage is read in this class.
    /// </summary>
    public Image thumbnailImage;
    public GameObject lockedHeart;
    public GameObject unlockedHeart;
    public TextMeshProUGUI orderNumberText;
    public GameObject arrowDown;
    public GameObject arrowUp;
    public TextMeshProUGUI percentText;
    public GameObject loungeLooksCountParent;
    public TextMeshProUGUI loungeLooksCountText;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void OnThumbnailClick()
    {
        // With no image or no sprite there is no name to act on, so the tap is ignored.
        if (null == thumbnailImage || null == thumbnailImage.sprite) return;
        ShowOpenWardrobePopup(thumbnailImage.sprite.name);
    }

    private void ShowOpenWardrobePopup(string spriteName)
    {
        if (UiScreenId.screenLounge == ScreenStack.PeekScreen())
        {
            EventDispatcher.Instance.Dispatch("OnLoungeLoveInterestShortcutClick", spriteName);
        }
        else
        {
            try
            {
                // If the filtered text is empty or not a valid integer, int.Parse throws, and the
                // catch below logs it, so no popup appears.
                int anthologyId = int.Parse(GameUtils.FilterDigits(spriteName));
                // XXX becomes the italic anthology title and YYY the italic character name, both
                // looked up in the selected language.
                string message = LocalizationManager2.Instance.GetLocalizedText("gpoptionsclickchar").Replace("XXX", "<i>" + AssetLookup.LookupLocalizedText("anthology" + anthologyId, "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage()) + "</i>").Replace("YYY", "<i>" + AssetLookup.LookupLocalizedText(spriteName, "profilechars", LanguageManager.Instance.GetSelectedLanguage()) + "</i>");
                
                string spriteNameForLink = spriteName;
                
                CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), message, LocalizationManager2.Instance.GetLocalizedText("loungeopenwardrobe"), () => { OpenWardrobeFromPopup(spriteNameForLink); }, UiScreenId.popupEnergyHint, 0f, 28);
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
        }
    }

    private void OpenWardrobeFromPopup(string spriteName)
    {
        try
        {
            StoryInterfaceHeaderManager headerManager = GetComponentInParent<StoryInterfaceHeaderManager>();
            // The lookup climbs the parent hierarchy, so this component must sit under a header to
            // open anything.
            if (null == headerManager)
            {
                GameUtils.LogDebugIfEnabled("StoryInterfaceLoveInterestManager.OpenWardrobeFromPopup() - no header above the item");
                return;
            }
            
            headerManager.OpenLoungeForLoveInterestSprite(spriteName);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
}
