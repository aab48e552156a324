/*
 * The lobby's daily return rewards window. It shows a CalendarSnapshot: the title and message,
 * one row per calendar day (day label and reward amount, the current day marked) and the time
 * left until the next day (counting down while shown), plus a portrait whose sprite arrives later
 * from the profile pack. Its collect button dispatches OnDailyReturnRewardsCollectClick, which the
 * lobby hears.
 * Hide animates the panel away through animatedPopupManager; the window counts as busy until that
 * animation has ended.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyReturnRewardsManager : MonoBehaviour
{
    public AnimatedPopupManager animatedPopupManager;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI messageText;
    public TextMeshProUGUI timerText;
    public Button collectButton;

    /// <summary>
    /// Parallel lists, one entry per calendar row.
    /// </summary>
    public List<TextMeshProUGUI> dayTexts = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI> amountTexts = new List<TextMeshProUGUI>();
    public List<GameObject> currentDayMarks = new List<GameObject>();

    public Image portraitImage;

    /// <summary>
    /// Name of the portrait sprite in the profile data pack; empty shows no portrait.
    /// </summary>
    public string portraitSpriteName = "";

    private CalendarSnapshot data;

    private float busyUntil;

    private void Awake()
    {
        if (null != collectButton)
        {
            collectButton.onClick.AddListener(OnCollectClick);
        }
    }

    private void Update()
    {
        RefreshTimer();
    }

    public void OnCollectClick()
    {
        EventDispatcher.Instance.Dispatch("OnDailyReturnRewardsCollectClick");
    }

    public void Show(CalendarSnapshot snapshot)
    {
        gameObject.SetActive(true);
        busyUntil = 0f;
        Refresh(snapshot);
    }

    public void Refresh(CalendarSnapshot snapshot)
    {
        data = snapshot;
        if (null == snapshot)
        {
            return;
        }
        if (null != titleText)
        {
            titleText.SetText(snapshot.MessageTitle);
        }
        if (null != messageText)
        {
            messageText.SetText(snapshot.MessageText);
        }
        for (int i = 0; i < dayTexts.Count; i++)
        {
            bool hasRow = i < snapshot.Rows.Count && CalendarSnapshot.NoValue != snapshot.Rows[i].RewardRarity;
            if (null != dayTexts[i])
            {
                dayTexts[i].SetText(hasRow ? (i + 1).ToString() : "");
            }
            if (i < amountTexts.Count && null != amountTexts[i])
            {
                amountTexts[i].SetText(hasRow ? "+" + snapshot.GetEntryAmountByKind(i, CalendarSnapshot.KindZero) : "");
            }
            if (i < currentDayMarks.Count && null != currentDayMarks[i])
            {
                currentDayMarks[i].SetActive(i == snapshot.PagePosition);
            }
        }
        RefreshTimer();
    }

    private void RefreshTimer()
    {
        if (null != data && null != timerText)
        {
            timerText.SetText(GameUtils.FormatDurationHms(data.GetRemainingSecondsFlooredAtZero()));
        }
    }

    public CalendarSnapshot GetData()
    {
        return data;
    }

    public bool IsOpen()
    {
        return gameObject.activeSelf && !IsBusy();
    }

    /// <summary>
    /// True while the hide animation runs.
    /// </summary>
    public bool IsBusy()
    {
        return Time.realtimeSinceStartup < busyUntil;
    }

    public void Hide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (null == animatedPopupManager)
        {
            gameObject.SetActive(false);
            return;
        }
        busyUntil = Time.realtimeSinceStartup + animatedPopupManager.GetHideAnimationTime();
        animatedPopupManager.Hide();
    }

    public string GetPortraitSpriteName()
    {
        return portraitSpriteName;
    }

    public void SetPortrait(string spriteName, Sprite sprite)
    {
        portraitSpriteName = spriteName;
        if (null == portraitImage)
        {
            return;
        }
        portraitImage.sprite = sprite;
        portraitImage.gameObject.SetActive(null != sprite);
    }
}
