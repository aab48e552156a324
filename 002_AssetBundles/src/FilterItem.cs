/*
 * Drives one filter chip: SetContent binds a StoryFilter to the icon, label and toggle, then
 * styles the chip once. Each toggle change runs OnValueChanged, which restyles the text and pulses
 * the icon unless SetActiveFilter caused it. It then reports the filter through the callback,
 * saves it in PlayerPrefs and has the scroller centre the chip. Theme changes pick a text colour
 * and reapply the style matching the toggle state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class FilterItem : MonoBehaviour
{
    /// <summary>
    /// Set by SetContent and reused by OnLanguageChange to look the label up again.
    /// </summary>
    [HideInInspector] public StoryFilter id;
    public TextMeshProUGUI filterText;
    public Toggle toggle;
    public HorizontalLayoutGroup activeFilterHorizontalLayoutGroup;
    public ContentSizeFitter activeFilterContentSizeFitter;
    public Image filterIcon;
    public Sprite[] sprites;
    
    private Color colorText;
    TextMeshProUGUI textCache;
    TextMeshProUGUI textCache2;
    /// <summary>
    /// True only for the toggle event raised when SetActiveFilter turns an off chip on;
    /// OnValueChanged clears it afterwards.
    /// </summary>
    private bool isAlreadyActivated = false;
    private Coroutine pulseCoroutine;

    void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("onThemeChange", ThemeColor);
        ThemeColor();
    }

    private void OnDisable()
    {
        if (AppManager.isQuitting) return;
        EventDispatcher.Instance.UnsubscribeC("onThemeChange", ThemeColor);
        StopPulse();
    }

    public void SetActiveFilter(bool isAlreadyActivated)
    {
        Toggle toggleComponent = GetComponent<Toggle>();
        // An already-on toggle raises no change event when set on again, so the flag stays false
        // rather than lingering into a later tap.
        this.isAlreadyActivated = isAlreadyActivated && !toggleComponent.isOn;
        toggleComponent.isOn = true;
    }

    public void SetContent(StoryFilter filter, UnityAction<StoryFilter> filterItems, ScrollView2Controller scrollView2Controller)
    {
        id = filter;
        // sprites must follow StoryFilter order: a filter whose value is 3 uses sprites[3].
        filterIcon.sprite = sprites[(int)filter];
        filterIcon.SetNativeSize();
        filterText.text = LocalizationManager2.Instance.GetLocalizedText(filter.ToString());
        GetComponentInChildren<HDTrigger>().enabled = true;
        toggle.onValueChanged.AddListener((a) => OnValueChanged(filter, filterItems, scrollView2Controller));
        
        // Called directly so the chip gets its style for the current toggle state without waiting
        // for a change.
        OnValueChanged(filter, filterItems, scrollView2Controller);
    }

    void OnValueChanged(StoryFilter filter, UnityAction<StoryFilter> filterItems, ScrollView2Controller scrollView2Controller)
    {
        if (toggle.isOn)
        {
            SetActiveText();

            if (!isAlreadyActivated)
            {
                PulseIcon();
                if (filter != StoryFilter.filterSearch) PlayerPrefs.SetString("lastFilterTapped", "1");
            }

            filterItems.Invoke(filter);
            
            // The search filter is never stored as lastFilter or marked as tapped.
            if (filter != StoryFilter.filterSearch)
            {
                PlayerPrefs.SetString("lastFilter", filter.ToString());
                PlayerPrefs.Save();
            }

            // Runs before the flag is cleared so the scroller learns whether this activation came
            // from SetActiveFilter.
            scrollView2Controller.SetItemOnCenter(transform, isAlreadyActivated);
            
            isAlreadyActivated = false;
        }
        else
        {
            SetInactiveText();
        }
    }

    public void OnLanguageChange()
    {
        filterText.text = LocalizationManager2.Instance.GetLocalizedText(id.ToString());
    }

    void ThemeColor()
    {
        // If several entries match the current brightness the last one wins; if none match,
        // colorText keeps its earlier value.
        foreach (ThemeManager.CustomThemeProperties item in GetComponentInChildren<ThemeManager>().theme)
        {
            if(Account.Instance2.GetBrightness() == item.themeType)
                colorText = item.themeColorText;
        }
        
        if (toggle.isOn)
        {
            SetActiveText();
        }
        else
        {
            SetInactiveText();
        }
    }

    public void SetActiveText()
    {
        filterIcon.color = Color.white;
        filterText.fontSize = 37;
        filterText.color = Color.white;
        filterText.fontStyle = FontStyles.Bold;
        filterText.characterSpacing = -4f;
    }
    public void SetInactiveText()
    {
        // Alpha is forced to 1 so the chip stays opaque whatever alpha the theme colour has.
        filterIcon.color= new Color(colorText.r, colorText.g, colorText.b, 1);
        filterText.fontSize = 30f;
        filterText.color = new Color(colorText.r, colorText.g, colorText.b, 1);
        filterText.fontStyle = FontStyles.Normal;
        filterText.characterSpacing = 0f;

    }

    IEnumerator Animate(RectTransform _icon)
    {
        yield return IconPulse.PulseRoutine(_icon);
        // Cleared on completion so StopPulse doesn't try to stop a finished coroutine.
        pulseCoroutine = null;
    }

    public void StopPulse()
    {
        try
        {
            if (pulseCoroutine != null)
            {
                StopCoroutine(pulseCoroutine);
                pulseCoroutine = null;
            }
            // Resets the icon so a pulse stopped partway doesn't leave it mid-animation.
            if (filterIcon != null)
                IconPulse.ResetTransform(filterIcon.rectTransform);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public void PulseIcon()
    {
        try
        {
            StopPulse();
            // Unity can't start a coroutine on an inactive object, so the pulse is skipped then.
            if (filterIcon == null || !gameObject.activeInHierarchy) return;
            pulseCoroutine = StartCoroutine(Animate(filterIcon.rectTransform));
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
}
