/*
 * A lobby search box that waits for typing to settle, shows a spinner for a fixed time, then
 * passes the text to a resolver supplied by the lobby. Input events from the TMP field and the
 * clear button feed OnValueChanged, OnSubmit and OnClearClicked. These start coroutines that end
 * in FinishSearch, and FinishSearch maps the resolver's integer to a state. Every visual change
 * goes through ApplyState, which keeps the dots, spinner and clear control in line with the state.
 * Update polls FocusItem and the lobby loading flag each frame to lock input and to cancel or
 * restart searches. Initialize must run before Update, OnSelect or the focus handling do anything.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using System.Collections;

/// <summary>
/// Lobby search field.
///
/// States:
///   Idle      - no query is pending.
///   Typing    - the player is editing: the typing dots play while a
///               0.4 s debounce runs; without dots it means the last query
///               found nothing.
///   Searching - the spinner turns for 3 s, then the query is handed to
///               the lobby's resolver.
///   Results   - the resolver found a match for the current text.
///
/// A resolver answer of -2 hides the bar (search unavailable).
/// The lobby supplies the callbacks through Initialize.
/// </summary>
public class LobbySearchBar : MonoBehaviour
{
    public enum SearchState { Idle, Typing, Searching, Results }

    /// <summary>
    /// All timings below are applied with unscaled or realtime clocks, so the bar keeps animating
    /// and counting down even when Time.timeScale is zero.
    /// </summary>
    public const float DEBOUNCE_SECONDS = 0.4f;
    public const float SPINNER_SECONDS = 3.0f;
    public const float SPINNER_DEGREES_PER_SECOND = 360.0f;
    public const float DOT_PERIOD = 1.2f;
    public const float DOT_STAGGER = 0.15f;
    public const float DOT_MIN_ALPHA = 0.25f;
    public const float DOT_BOUNCE_PIXELS = 6.0f;
    public const float FOCUS_RING_FADE_SECONDS = 0.15f;

    public TMP_InputField inputField;
    public TextMeshProUGUI placeholderText;
    public Image iconImage;
    public GameObject typingDotsRoot;
    public Image[] typingDots;
    public GameObject spinnerRoot;
    public RectTransform spinnerRect;
    public Button clearButton;
    public GameObject clearRoot;
    public CanvasGroup canvasGroup;
    public Image focusRing;
    /// <summary>
    /// Callbacks stay null until Initialize; each call site checks for null, and a null resolver
    /// makes every search end as "no match".
    /// </summary>
    UnityAction onResultInvalidated;
    Func<string, int> resolveQuery;
    UnityAction onCleared;
    UnityAction onFocusClosed;
    UnityAction onSelected;

    SearchState state = SearchState.Idle;

    string currentText = "";
    bool initialized;
    /// <summary>
    /// True while a debounce timer or a spinner run is pending; focus changes, clearing and
    /// OnDisable use it to decide whether there is work to cancel.
    /// </summary>
    bool busy;
    bool hasAppliedResult;
    /// <summary>
    /// Field text (not the padded resolver text) of the last query that resolved to a match; it is
    /// compared ordinally with new text to decide whether the result still stands.
    /// </summary>
    string appliedQuery;

    bool lastFocusOpened;
    bool interactable = true;
    Coroutine debounceRoutine;
    Coroutine spinnerRoutine;
    Coroutine dotsRoutine;
    /// <summary>
    /// Rest positions of the dots, captured before any animation moves them, so the bounce is
    /// always an offset from the authored layout.
    /// </summary>
    Vector2[] dotBasePositions;
    Coroutine pulseRoutine;
    bool layoutCaptured;
    /// <summary>
    /// Layout captured in Awake and compared one frame later by RestoreLayout.
    /// </summary>
    Vector2 authoredAnchorMin = Vector2.zero;
    Vector2 authoredAnchorMax = Vector2.zero;
    Vector2 authoredAnchoredPosition = Vector2.zero;
    Vector2 authoredSizeDelta = Vector2.zero;

    /// <summary>
    /// Public entry that cancels all pending work and empties the field without firing onCleared,
    /// and returns to Idle.
    /// </summary>
    public void ResetField()
    {
        try
        {
            ResetInternal();
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    public SearchState GetState() => state;

    System.Collections.IEnumerator DebounceRoutine()
    {
        // Each keystroke stops and restarts this routine through StartDebounce, so the search only
        // begins 0.4 s after the last edit.
        yield return new WaitForSecondsRealtime(DEBOUNCE_SECONDS);
        // The handle is cleared before the search starts, so StopDebounce inside StartSearch does
        // not stop the routine that is running.
        debounceRoutine = null;
        OnDebounceElapsed();
    }

    IEnumerator TypingDotsRoutine()
    {
        float time = 0f;
        while (true)
        {
            AnimateDots(time);
            time += Time.unscaledDeltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Stores the lobby callbacks, hooks the field and button events, and returns the bar to an
    /// empty, interactable Idle state; safe to call more than once.
    /// </summary>
    public void Initialize(UnityAction resultInvalidated, Func<string, int> resolver, UnityAction cleared, UnityAction focusClosed, UnityAction selected)
    {
        try
        {
            onResultInvalidated = resultInvalidated;
            resolveQuery = resolver;
            onCleared = cleared;
            onFocusClosed = focusClosed;
            onSelected = selected;
            if (null != placeholderText)
            {
                LocalizationManager2 localization = LocalizationManager2.Instance;
                if (localization != null)
                {
                    placeholderText.text = localization.GetLocalizedText(string.Empty);
                }
            }
            if (null != inputField)
            {
                // Removing before adding keeps a repeated Initialize from registering the same
                // handler twice.
                inputField.onValueChanged.RemoveListener(OnValueChanged);
                inputField.onValueChanged.AddListener(OnValueChanged);
                inputField.onSubmit.RemoveListener(OnSubmit);
                inputField.onSubmit.AddListener(OnSubmit);
                inputField.onSelect.RemoveListener(OnSelect);
                inputField.onSelect.AddListener(OnSelect);
            }
            if (null != clearButton)
            {
                clearButton.onClick.RemoveListener(OnClearClicked);
                clearButton.onClick.AddListener(OnClearClicked);
            }
            CacheDotPositions();
            // Seeding from the current focus flag keeps Update from treating an already open focus
            // as a new transition on the first frame.
            lastFocusOpened = FocusItem.isFocusOpened;
            interactable = true;
            initialized = true;
            ResetInternal();
            // Enabled unconditionally here; Update turns it off again on the next frame if the
            // lobby is loading or a focus is open.
            SetInteractable(true);
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Puts the RectTransform back to the values captured in Awake if anchors or size moved in
    /// between. The anchored position is restored together with them but is not part of the check.
    /// </summary>
    void RestoreLayout()
    {
        try
        {
            if (!layoutCaptured)
            {
                return;
            }
            RectTransform rect = GetComponent<RectTransform>();
            if (rect.anchorMin != authoredAnchorMin || rect.anchorMax != authoredAnchorMax || rect.sizeDelta != authoredSizeDelta)
            {
                GameUtils.LogDebugIfEnabled(
                    "LobbySearchBar - layout was changed by a native-size pass (anchors "
                    + rect.anchorMin.ToString()
                    + "/"
                    + rect.anchorMax.ToString()
                    + ", size "
                    + rect.sizeDelta.ToString()
                    + "); restoring the authored stretch layout");
                rect.anchorMin = authoredAnchorMin;
                rect.anchorMax = authoredAnchorMax;
                rect.anchoredPosition = authoredAnchoredPosition;
                rect.sizeDelta = authoredSizeDelta;
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Called when typing has settled: empty text goes quietly to Idle, otherwise the field text is
    /// searched as is, with no padding.
    /// </summary>
    void OnDebounceElapsed()
    {
        try
        {
            string text = GetText();
            if (text.Length == 0)
            {
                busy = false;
                ApplyState(SearchState.Idle, false);
                return;
            }
            StartSearch(text, text);
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// fieldText is what gets remembered as the applied query on success, while applyText is what
    /// the resolver receives; the callers differ only in whether applyText has a trailing space.
    /// </summary>
    void StartSearch(string fieldText, string applyText)
    {
        StopDebounce();
        StopSpinner();
        busy = true;
        ApplyState(SearchState.Searching, false);
        // Any previous spinner was stopped above, so only one search runs at a time and the newest
        // text wins.
        spinnerRoutine = StartCoroutine(SpinnerRoutine(fieldText, applyText));
    }

    void StopDebounce()
    {
        if (debounceRoutine != null)
        {
            StopCoroutine(debounceRoutine);
            debounceRoutine = null;
        }
    }

    /// <summary>
    /// Each dot follows a raised sine wave: wave runs 0..1, so alpha goes from 0.25 to 1.0 and the
    /// dot rises 0 to 6 pixels. For time 0.3 and dot 1, phase = (0.3 - 0.15) / 1.2 = 0.125, wave =
    /// 0.5 + 0.5 * sin(0.785) ≈ 0.854, alpha ≈ 0.89, lift ≈ 5.1 px.
    /// </summary>
    void AnimateDots(float time)
    {
        if (typingDots == null || dotBasePositions == null)
        {
            return;
        }
        // Bounded by both arrays, so a dot list that grew after positions were cached is partly
        // skipped, not indexed out of range.
        for (int i = 0; i < typingDots.Length && i < dotBasePositions.Length; i++)
        {
            Image dot = typingDots[i];
            if (null == dot)
            {
                continue;
            }
            float phase = (time - i * DOT_STAGGER) / DOT_PERIOD;
            // Keeps only the fractional part, so the phase stays in 0..1 for any elapsed time,
            // including the negative start of later dots.
            phase -= Mathf.Floor(phase);
            float wave = 0.5f + 0.5f * Mathf.Sin(phase * 3.1415927f * 2f);
            Color color = dot.color;
            color.a = DOT_MIN_ALPHA + 0.75f * wave;
            dot.color = color;
            Vector2 position = dotBasePositions[i];
            position.y += DOT_BOUNCE_PIXELS * wave;
            dot.rectTransform.anchoredPosition = position;
        }
    }

    void RotateSpinner(float deltaTime)
    {
        try
        {
            if (null == spinnerRect)
            {
                return;
            }
            Vector3 angles = spinnerRect.localEulerAngles;
            // At 360 degrees per second the spinner turns once per second clockwise (negative z),
            // so a full 3 s search shows about three turns.
            angles.z -= SPINNER_DEGREES_PER_SECOND * deltaTime;
            spinnerRect.localEulerAngles = angles;
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    void StopAllRoutines()
    {
        StopDebounce();
        StopSpinner();
        StopDots();
    }

    /// <summary>
    /// Empties the field without raising onValueChanged, so the clear logic runs exactly once
    /// through HandleCleared.
    /// </summary>
    void OnClearClicked()
    {
        try
        {
            SetTextSilently(string.Empty);
            HandleCleared();
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    void HandleCleared()
    {
        // Read before the reset below; onCleared fires only if a match was showing or a search was
        // pending, so clearing an idle field does not notify the lobby.
        bool hadResult = hasAppliedResult || busy;
        StopAllRoutines();
        busy = false;
        hasAppliedResult = false;
        appliedQuery = null;
        ApplyState(SearchState.Idle, false);
        if (hadResult && onCleared != null)
        {
            onCleared();
        }
    }

    /// <summary>
    /// Waiting one frame lets layout passes that run after Awake finish before RestoreLayout
    /// compares the rect.
    /// </summary>
    void Start()
    {
        StartCoroutine(RestoreLayoutNextFrame());
    }

    System.Collections.IEnumerator RestoreLayoutNextFrame()
    {
        yield return null;
        RestoreLayout();
    }

    void StopSpinner()
    {
        if (spinnerRoutine != null)
        {
            StopCoroutine(spinnerRoutine);
            spinnerRoutine = null;
        }
        if (null != spinnerRect)
        {
            // The spinner always rests at zero rotation, so the next run starts from the same
            // angle.
            spinnerRect.localEulerAngles = Vector3.zero;
        }
    }

    void StopDots()
    {
        if (dotsRoutine != null)
        {
            StopCoroutine(dotsRoutine);
            dotsRoutine = null;
        }
        ResetDots();
    }

    /// <summary>
    /// Typed edits land here. Emptying the field behaves like the clear button, and any other edit
    /// restarts the debounce. An edit that no longer matches the applied query first withdraws the
    /// result through onResultInvalidated.
    /// </summary>
    void OnValueChanged(string value)
    {
        try
        {
            if (value == null) { value = string.Empty; }
            currentText = value;
            if (value.Length == 0)
            {
                HandleCleared();
                return;
            }
            // Typing back exactly the applied text keeps the result, although the debounce below
            // still runs a fresh search.
            if (hasAppliedResult && !string.Equals(value, appliedQuery, StringComparison.Ordinal))
            {
                InvalidateAppliedResult();
            }
            StartDebounce();
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Refreshes the cached text from the input field when one is assigned and returns it. The
    /// cached copy is used when there is no field, and this method never returns null.
    /// </summary>
    public string GetText()
    {
        try
        {
            if (null != inputField)
            {
                string text = inputField.text;
                if (text != null)
                {
                    currentText = text;
                }
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
        if (currentText == null) { return string.Empty; }
        return currentText;
    }

    /// <summary>
    /// Forgets the applied match and tells the lobby so it can drop whatever it showed for that
    /// query.
    /// </summary>
    void InvalidateAppliedResult()
    {
        hasAppliedResult = false;
        appliedQuery = null;
        if (onResultInvalidated != null)
        {
            onResultInvalidated();
        }
    }

    /// <summary>
    /// Fades the ring toward 1 only while the field has keyboard focus, no focus item is open and
    /// input is enabled; otherwise toward 0.
    /// </summary>
    void UpdateFocusRing()
    {
        if (null == focusRing)
        {
            return;
        }
        float target = null != inputField && inputField.isFocused && !FocusItem.isFocusOpened && interactable                             ? 1f                             : 0f;
        Color color = focusRing.color;
        if (Mathf.Approximately(color.a, target))
        {
            return;
        }
        // The step is delta / 0.15, so a full fade takes 0.15 s; at 60 fps that is about 0.11
        // alpha per frame, roughly nine frames.
        color.a = Mathf.MoveTowards(color.a, target, Time.unscaledDeltaTime / FOCUS_RING_FADE_SECONDS);
        focusRing.color = color;
    }

    /// <summary>
    /// Starts the dot animation at most once and never on an inactive object, where a coroutine
    /// cannot start.
    /// </summary>
    void StartDots()
    {
        if (dotsRoutine != null)
        {
            return;
        }
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }
        CacheDotPositions();
        dotsRoutine = StartCoroutine(TypingDotsRoutine());
    }

    void SwapToHdSprites()
    {
        Image[] images = GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++)
        {
            if (null == images[i] || null == images[i].sprite)
            {
                continue;
            }
            string spriteName = images[i].sprite.name;
            if (!spriteName.EndsWith("@SD"))
            {
                continue;
            }
            Sprite hdSprite = Resources.Load<Sprite>(spriteName.Substring(0, spriteName.Length - 3) + "@HD");
            if (null != hdSprite)
            {
                images[i].sprite = hdSprite;
            }
        }
    }

    void SetTextSilently(string value)
    {
        if (value == null) { value = string.Empty; }
        currentText = value;
        if (null != inputField)
        {
            // Setting without notify keeps programmatic changes from re-entering OnValueChanged
            // and starting a debounce or clear.
            inputField.SetTextWithoutNotify(value);
        }
    }

    /// <summary>
    /// Lets the lobby fill in a query and search it right away, skipping the debounce. An empty or
    /// null query resets the bar instead.
    /// </summary>
    public void SetQueryAndApply(string query)
    {
        try
        {
            if (string.IsNullOrEmpty(query))
            {
                ResetInternal();
                return;
            }
            if (hasAppliedResult && !string.Equals(query, appliedQuery, StringComparison.Ordinal))
            {
                InvalidateAppliedResult();
            }
            SetTextSilently(query);
            // Coroutines cannot start on an inactive object, so the text is kept and the bar is
            // left in Typing with no timer; a later edit or focus close will search it.
            if (!this.gameObject.activeInHierarchy)
            {
                GameUtils.LogDebugIfEnabled("LobbySearchBar.SetQueryAndApply: bar inactive, query kept as text only");
                StopAllRoutines();
                busy = false;
                ApplyState(SearchState.Typing, false);
                return;
            }
            StartSearch(query, query + " ");
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Captures rest positions only when none exist or the dot count changed; null dots leave a
    /// zero entry that the animation loops skip.
    /// </summary>
    void CacheDotPositions()
    {
        if (typingDots == null)
        {
            return;
        }
        if (dotBasePositions != null && dotBasePositions.Length == typingDots.Length)
        {
            return;
        }
        dotBasePositions = new Vector2[typingDots.Length]; for (int i = 0; i < typingDots.Length; i++)
        {
            if (null == typingDots[i])
            {
                continue;
            }
            dotBasePositions[i] = typingDots[i].rectTransform.anchoredPosition;
        }
    }

    /// <summary>
    /// Stops any running pulse and resets the icon first, so at most one pulse runs at a time.
    /// </summary>
    public void PulseIcon()
    {
        try
        {
            StopPulse();
            if (null == iconImage || !this.gameObject.activeInHierarchy)
            {
                return;
            }
            pulseRoutine = StartCoroutine(PulseIconRoutine(iconImage.rectTransform));
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    public void StopPulse()
    {
        try
        {
            if (pulseRoutine != null)
            {
                StopCoroutine(pulseRoutine);
                pulseRoutine = null;
            }
            if (null != iconImage)
            {
                IconPulse.ResetTransform(iconImage.rectTransform);
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Enter only searches while in Typing, which covers both a running debounce and a query that
    /// found nothing. It is ignored when the text is empty, a focus item is open or the lobby is
    /// loading.
    /// </summary>
    void SubmitCurrentText()
    {
        if (SearchState.Typing != state)
        {
            return;
        }
        string text = GetText();
        if (text.Length == 0)
        {
            return;
        }
        if (FocusItem.isFocusOpened || SceneLobbyManager2.lobbyIsLoading)
        {
            return;
        }
        StopDebounce();
        // The debounce is cancelled here as well as inside StartSearch; the submitted text is sent
        // to the resolver with a trailing space.
        StartSearch(text, text + " ");
    }

    /// <summary>
    /// The interactable flag also gates OnSelect and the focus ring, not only the UI widgets set
    /// here.
    /// </summary>
    void SetInteractable(bool value)
    {
        interactable = value;
        if (null != inputField)
        {
            inputField.interactable = value;
        }
        if (null != clearButton)
        {
            clearButton.interactable = value;
        }
        if (null != canvasGroup)
        {
            canvasGroup.interactable = value;
        }
    }

    /// <summary>
    /// Shared by ResetField, Initialize and SetQueryAndApply; unlike HandleCleared it never calls
    /// onCleared.
    /// </summary>
    void ResetInternal()
    {
        StopAllRoutines();
        busy = false;
        hasAppliedResult = false;
        appliedQuery = null;
        SetTextSilently(string.Empty);
        ApplyState(SearchState.Idle, false);
    }

    /// <summary>
    /// Returns every dot to its cached position with full alpha, the resting look while the dots
    /// are hidden or stopped.
    /// </summary>
    void ResetDots()
    {
        if (typingDots == null || dotBasePositions == null)
        {
            return;
        }
        for (int i = 0; i < typingDots.Length && i < dotBasePositions.Length; i++)
        {
            Image dot = typingDots[i];
            if (null == dot)
            {
                continue;
            }
            dot.rectTransform.anchoredPosition = dotBasePositions[i];
            Color color = dot.color;
            color.a = 1f;
            dot.color = color;
        }
    }

    void OnSubmit(string value)
    {
        try
        {
            SubmitCurrentText();
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Shows Typing with dots and (re)starts the 0.4 s timer. On an inactive object it falls back
    /// to Typing without dots and no timer, and busy is false.
    /// </summary>
    void StartDebounce()
    {
        StopDebounce();
        StopSpinner();
        busy = true;
        ApplyState(SearchState.Typing, true);
        if (!this.gameObject.activeInHierarchy)
        {
            busy = false;
            ApplyState(SearchState.Typing, false);
            return;
        }
        debounceRoutine = StartCoroutine(DebounceRoutine());
    }

    /// <summary>
    /// Single place where state and visuals meet. Dots show only in Typing when asked for. The
    /// spinner shows only in Searching. The clear control shows in Results, or in Typing without
    /// dots when there is text.
    /// </summary>
    void ApplyState(SearchState newState, bool showTypingDots)
    {
        state = newState;
        bool dotsVisible = SearchState.Typing == newState && showTypingDots;
        bool spinnerVisible = SearchState.Searching == newState;
        bool clearVisible = SearchState.Results == newState || SearchState.Typing == newState && !dotsVisible && 0 < GetText().Length;
        if (null != typingDotsRoot && typingDotsRoot.activeSelf != dotsVisible)
        {
            typingDotsRoot.SetActive(dotsVisible);
        }
        if (null != spinnerRoot && spinnerRoot.activeSelf != spinnerVisible)
        {
            spinnerRoot.SetActive(spinnerVisible);
        }
        // When no separate clear root is assigned, the button's own GameObject is shown or hidden
        // instead; activeSelf checks avoid redundant SetActive calls.
        if (null != clearRoot && clearRoot.activeSelf != clearVisible)
        {
            clearRoot.SetActive(clearVisible);
        }
        else if (null == clearRoot && null != clearButton && clearButton.gameObject.activeSelf != clearVisible)
        {
            clearButton.gameObject.SetActive(clearVisible);
        }
        if (dotsVisible)
        {
            StartDots();
        }
        else
        {
            StopDots();
        }
        if (!spinnerVisible && null != spinnerRect)
        {
            spinnerRect.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Forwards selection of the field to the lobby only after Initialize, while input is enabled
    /// and no focus item is open.
    /// </summary>
    void OnSelect(string value)
    {
        try
        {
            if (!initialized || !interactable || FocusItem.isFocusOpened || null == onSelected)
            {
                return;
            }
            onSelected();
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Resets the icon scale and forgets the pulse handle. If a search was pending, the coroutine
    /// handles are dropped and the bar shows Typing without dots, so the text stays and can be
    /// searched again later.
    /// </summary>
    void OnDisable()
    {
        try
        {
            pulseRoutine = null;
            if (null != iconImage)
            {
                IconPulse.ResetTransform(iconImage.rectTransform);
            }
            if (busy)
            {
                busy = false;
                debounceRoutine = null;
                spinnerRoutine = null;
                dotsRoutine = null;
                ApplyState(SearchState.Typing, false);
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Captures the authored layout before any other script can resize the bar, then swaps in HD
    /// sprites on screens taller than 1200.
    /// </summary>
    void Awake()
    {
        try
        {
            RectTransform rect = GetComponent<RectTransform>();
            authoredAnchorMin = rect.anchorMin;
            authoredAnchorMax = rect.anchorMax;
            authoredAnchoredPosition = rect.anchoredPosition;
            authoredSizeDelta = rect.sizeDelta;
            layoutCaptured = true;
            if (DisplayTuning.IsScreenTallerThan1200())
            {
                SwapToHdSprites();
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Spins for SPINNER_SECONDS of unscaled time, then resolves; the handle is cleared first so
    /// StopSpinner in the result path does not stop this routine.
    /// </summary>
    IEnumerator SpinnerRoutine(string fieldText, string applyText)
    {
        float elapsed = 0f;
        while (elapsed < SPINNER_SECONDS)
        {
            RotateSpinner(Time.unscaledDeltaTime);
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        spinnerRoutine = null;
        FinishSearchSafe(fieldText, applyText);
    }

    void FinishSearchSafe(string fieldText, string applyText)
    {
        try
        {
            FinishSearch(fieldText, applyText);
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Maps the resolver's answer. Values of 1 or more show Results and remember the field text.
    /// Anything else, including a missing resolver or a thrown exception (both count as -1),
    /// returns to Typing without dots and clears the applied result.
    /// </summary>
    void FinishSearch(string fieldText, string applyText)
    {
        busy = false;
        int result = -1;
        try
        {
            if (resolveQuery != null)
            {
                result = resolveQuery(applyText);
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
            result = -1;
        }
        if (result >= 1)
        {
            hasAppliedResult = true;
            appliedQuery = fieldText;
            ApplyState(SearchState.Results, false);
            return;
        }
        if (-2 == result)
        {
            HideUnavailable();
            return;
        }
        hasAppliedResult = false;
        appliedQuery = null;
        ApplyState(SearchState.Typing, false);
    }

    /// <summary>
    /// Cancels all work and deactivates the bar. A parent named "SearchBarContent" is deactivated
    /// too, so its container disappears with it.
    /// </summary>
    public void HideUnavailable()
    {
        try
        {
            StopAllRoutines();
            busy = false;
            hasAppliedResult = false;
            appliedQuery = null;
            ApplyState(SearchState.Idle, false);
            this.gameObject.SetActive(false);
            if (null != this.transform.parent && "SearchBarContent" == this.transform.parent.name)
            {
                this.transform.parent.gameObject.SetActive(false);
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Clears the handle when the pulse ends by itself, so a later StopPulse does not stop a
    /// finished coroutine.
    /// </summary>
    IEnumerator PulseIconRoutine(RectTransform icon)
    {
        yield return IconPulse.PulseRoutine(icon);
        pulseRoutine = null;
    }

    /// <summary>
    /// After the lobby's callback, restarts the debounce for leftover text. It does not when the
    /// text is empty, when it still matches the applied result or when a search is already pending.
    /// </summary>
    void OnFocusClosed()
    {
        if (null != onFocusClosed)
        {
            try
            {
                onFocusClosed();
            }
            catch (Exception exception)
            {
                GameUtils.LogException3(exception);
            }
        }
        string text = GetText();
        if (text.Length == 0)
        {
            return;
        }
        if (hasAppliedResult && string.Equals(text, appliedQuery, StringComparison.Ordinal))
        {
            return;
        }
        if (busy)
        {
            return;
        }
        StartDebounce();
    }

    /// <summary>
    /// Nothing runs before Initialize. Input is disabled while the lobby loads or a focus item is
    /// open, and only changes of the focus flag since the last frame trigger the open or close
    /// handlers.
    /// </summary>
    void Update()
    {
        if (!initialized)
        {
            return;
        }
        try
        {
            bool canInteract = !SceneLobbyManager2.lobbyIsLoading && !FocusItem.isFocusOpened;
            if (canInteract != interactable)
            {
                SetInteractable(canInteract);
            }
            bool focusOpened = FocusItem.isFocusOpened;
            if (focusOpened != lastFocusOpened)
            {
                lastFocusOpened = focusOpened;
                if (focusOpened)
                {
                    OnFocusOpened();
                }
                else
                {
                    OnFocusClosed();
                }
            }
            UpdateFocusRing();
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// A focus opening in the middle of a debounce or spin cancels it and leaves the text in Typing
    /// without dots; OnFocusClosed restarts it later.
    /// </summary>
    void OnFocusOpened()
    {
        if (!busy)
        {
            return;
        }
        StopAllRoutines();
        busy = false;
        ApplyState(SearchState.Typing, false);
    }
}
