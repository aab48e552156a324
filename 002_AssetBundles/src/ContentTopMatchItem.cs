/*
 * Fills one ranked row from a TextJoiner entry, shows its state markers and wires its tap
 * handling. Every frame after a short delay it turns the background on or off by comparing the
 * row's world y position, padded by a row height shared across all rows, with the visible range
 * passed in at setup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class ContentTopMatchItem : MonoBehaviour
{
    public bool SetContent(TextJoiner entry, Vector2 visibleRange, LobbyStoryData storyData, UnityEngine.Events.UnityAction onToggle, UnityEngine.Events.UnityAction onOwnProfileClick)
    {
        this.visibleRange = visibleRange;
        this.index = base.transform.GetSiblingIndex();
        this.orderNumber.text = (this.index + 1).ToString();
        this.percent.text = entry.SecondNumber.ToString() + "%";
        // If the Head key's lookup result ends in "_not_found", the title is looked up again with
        // the Tail key.
        this.title.text = AssetLookup.LookupLocalizedText(entry.Head, "lititle", LanguageManager.Instance.GetSelectedLanguage());
        if (this.title.text.EndsWith("_not_found"))
        {
            this.title.text = AssetLookup.LookupLocalizedText(entry.Tail, "lititle", LanguageManager.Instance.GetSelectedLanguage());
        }
        this.thumb.sprite = AssetsManager.Instance2.profileDataAsset.FindCharSpriteD(entry.Tail, true);
        // ThirdNumber 0 shows the locked marker and 1 the unlocked one; any other value shows
        // neither.
        if (entry.ThirdNumber == 0)
        {
            this.locked.SetActive(true);
        }
        if (entry.ThirdNumber == 1)
        {
            this.unlocked.SetActive(true);
        }
        if (entry.FourthNumber < 0)
        {
            this.downArrow.SetActive(true);
        }
        if (entry.FourthNumber > 0)
        {
            this.upArrow.SetActive(true);
        }
        // ToggleHidden is added before onToggle, so the overlay has flipped by the time the
        // caller's handler runs. Rows with IsOff set that are not the own profile get no listener.
        if (!storyData.IsOwnProfile && !storyData.IsOff)
        {
            this.toggleButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.ToggleHidden));
            this.toggleButton.onClick.AddListener(onToggle);
        }
        bool isOwnProfile = storyData.IsOwnProfile;
        if (isOwnProfile)
        {
            this.toggleButton.onClick.AddListener(onOwnProfileClick);
        }
        this.MeasureItemHeight();
        return true;
    }

    public void ResetOnUnhide()
    {
        this.UpdateHideState();
        // The row is renumbered from its sibling position, so sibling 0 shows "1".
        this.index = base.transform.GetSiblingIndex();
        this.orderNumber.text = (this.index + 1).ToString();
    }

    /// <summary>
    /// Only the label changes; the stored index is left as it was.
    /// </summary>
    public void ResetIndexOrder(int index)
    {
        this.orderNumber.text = (index + 1).ToString();
    }

    public void UpdateHideState()
    {
        this.isHidden = false;
        this.hide.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (this.startFrame == 0)
        {
            this.startFrame = Time.frameCount;
        }
        // The background is not changed until four frames have passed since the first Update.
        bool flag2 = Time.frameCount - this.startFrame < 4;
        if (!flag2)
        {
            bool active = this.IsInView();
            this.background.SetActive(active);
        }
    }

    /// <summary>
    /// visibleRange.x is the upper bound and y the lower. For example, with range (100, -100),
    /// height 50 and position 120: 70 &lt; 100 and 170 &gt; -100, so the row is in view.
    /// </summary>
    private bool IsInView()
    {
        float x = this.visibleRange.x;
        float y = this.visibleRange.y;
        return base.transform.position.y - itemHeight < x && base.transform.position.y + itemHeight > y;
    }

    private void ToggleHidden()
    {
        this.isHidden = !this.isHidden;
        this.hide.gameObject.SetActive(this.isHidden);
    }

    private void MeasureItemHeight()
    {
        // itemHeight is static, so only the first row to get here measures it. Corners 0 and 1 are
        // the bottom-left and top-left, so corner y values 200 and 260 give 61.
        bool flag = itemHeight != 0f;
        if (!flag)
        {
            Vector3[] array = new Vector3[4];
            ((RectTransform)base.transform).GetWorldCorners(array);
            Vector3 vector = array[0];
            itemHeight = array[1].y - vector.y;
            itemHeight += 1f;
        }
    }

    private void OnDestroy()
    {
        this.toggleButton.onClick.RemoveAllListeners();
        this.hide.onClick.RemoveAllListeners();
    }

    private static float itemHeight;

    public Button hide;

    [SerializeField]
    private TextMeshProUGUI orderNumber;

    [SerializeField]
    private TextMeshProUGUI percent;

    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private Image thumb;

    [SerializeField]
    private GameObject background;

    [SerializeField]
    private GameObject locked;

    [SerializeField]
    private GameObject unlocked;

    [SerializeField]
    private GameObject upArrow;

    [SerializeField]
    private GameObject downArrow;

    [SerializeField]
    private Button toggleButton;

    private Vector2 visibleRange;

    private int startFrame;

    private bool isHidden;

    private int index;
}
