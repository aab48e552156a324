/*
 * Animates an integer shown on a TextMeshPro label on the same object. The public setters cancel
 * any pending tween, then either write the value at once or start a coroutine. After an optional
 * delay, that coroutine resets a pooled timer and records a start and end value. Update then
 * interpolates between them each frame, adds the prefix, sign and suffix, and stops once the timer
 * expires. Each tween's start is parsed back from currentString, so every write leaves it holding
 * plain digits even when the label shows the compact format.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class AnimationTextIncrement : MonoBehaviour
{
    /// <summary>
    /// Prefix, suffix and showSign are read on every animated frame, so changing them during a
    /// tween takes effect on the next frame; the immediate write paths ignore all three.
    /// </summary>
    public string prefix;
    public string suffix;
    public bool showSign;

    /// <summary>
    /// Tween range, kept as floats so Mathf.Lerp can interpolate between them.
    /// </summary>
    float startAmount;
    float endAmount;
    /// <summary>
    /// Set once a tween's delay has passed and cleared by Update when the timer reports expiry;
    /// Update does nothing while it is false.
    /// </summary>
    bool isOn;
    TextMeshProUGUI myTextUI;
    /// <summary>
    /// Pooled timer whose normalized ratio drives the tween; created once by InitTimer and returned
    /// to the pool in OnDestroy.
    /// </summary>
    DecayingPoolItem timerLocal;

    Coroutine routine = null;
    /// <summary>
    /// Between calls this holds the last written value as plain digits, which Convert.ToInt32
    /// parses as the next tween's start; it begins at "0".
    /// </summary>
    string currentString = "0";
    string tmpString = "0";
    bool isShortNumberFormat = false;

    private bool HasText()
    {
        return myTextUI != null;
    }

    public void SetSuffix(string s)
    {
        suffix = s;
    }

    /// <summary>
    /// Cancels a tween coroutine still waiting on its delay, and stops any animation already
    /// running from Update.
    /// </summary>
    void StopRoutine()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        isOn = false;
    }

    void Start()
    {
        InitTimer();
    }

    /// <summary>
    /// Waits delay seconds, then restarts the timer with the tween time and arms Update with the
    /// range; the coroutine ends there.
    /// </summary>
    IEnumerator SetNumberTween(int start, int end, float time, float delay)
    {
        yield return new WaitForSeconds(delay);
        InitTimer();
        timerLocal.ResetTo(time);
        isOn = true;
        startAmount = start;
        endAmount = end;
    }

    /// <summary>
    /// Same as SetNumberTween but without the wait, so its callers ignore their delay argument.
    /// </summary>
    IEnumerator SetNumberTweenNow(int start, int end, float time)
    {
        InitTimer();
        timerLocal.ResetTo(time);
        isOn = true;
        startAmount = start;
        endAmount = end;
        yield break;
    }

    /// <summary>
    /// Creates the timer only when none exists; Awake, Start and both coroutines call it, so the
    /// timer is there whichever runs first.
    /// </summary>
    void InitTimer()
    {
        if (timerLocal == null)
            timerLocal = DecayingPoolItem.CreateDefaultEntry(true);
    }

    void Update()
    {
        if (!isOn)
            return;
        if (!HasText())
            return;
        if (timerLocal == null)
            return;

        // Mathf.Lerp clamps the ratio to 0..1 and the cast truncates toward zero: going from 0 to
        // 100 at ratio 0.255, the label shows 25.
        var step = (int)Mathf.Lerp(startAmount, endAmount, timerLocal.ComputeRatioNormalized());
        tmpString = step.ToString();
        if (isShortNumberFormat)
        {
            // The second argument is true only when the selected language is Russian.
            currentString = GameUtils.FormatCompactNumber(step, LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru);
        }
        else
        {
            currentString = tmpString;
        }

        string tmpTMString = "";
        if ((prefix != null) && (prefix.Length > 0))
            tmpTMString += prefix;

        if (showSign)
        {
            // A plus is added only for positive values; negatives already carry a minus from
            // ToString, and zero gets no sign.
            if (step > 0)
                tmpTMString = tmpTMString + "+" + currentString;
            else
                tmpTMString += currentString;
        }
        else
            tmpTMString += currentString;

        if ((suffix != null) && (suffix.Length > 0))
            tmpTMString += suffix;

        myTextUI.SetText(tmpTMString);
        // Restores plain digits so a later setter can parse the start value, since the compact
        // text may not parse.
        currentString = tmpString;

        // The check runs after the write, so the frame at expiry is still drawn before animating
        // stops.
        if (timerLocal.IsExpiredMirror())
            isOn = false;
    }

    void OnDestroy()
    {
        // Returns the timer to the pool; nulling it makes Update return early afterwards.
        DecayingPoolItem.ReleaseInstance(timerLocal);
        timerLocal = null;
    }

    void Awake()
    {
        InitTimer();
        // Caches the label before any setter runs; each setter calls UpdateTransform again in case
        // the label was missing here.
        UpdateTransform();
    }

    private void UpdateTransform()
    {
        if (!HasText())
            myTextUI = gameObject.GetComponent<TextMeshProUGUI>();
    }

    /*
     * Set value with animation
    */
    public void Set(int endAmount, float animationTime = 1f, float delay = 0)
    {
        UpdateTransform();
        // Without a label, every setter returns without changing anything.
        if (!HasText())
            return;
        StopRoutine();
        // A zero or negative time writes at once: Set(500, 0) shows 500, or its compact form, with
        // no prefix, suffix or sign.
        if (animationTime <= 0)
        {
            tmpString = endAmount.ToString();
            if (isShortNumberFormat)
            {
                currentString = GameUtils.FormatCompactNumber(endAmount, LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru);
            }
            else
                currentString = tmpString;

            myTextUI.SetText(currentString);
            myTextUI.text = currentString;
            currentString = tmpString;
        }
        else
        {
            // The tween starts from the last written value, parsed back from currentString.
            routine = StartCoroutine(SetNumberTween(System.Convert.ToInt32(currentString), endAmount, animationTime, delay));
        }
    }

    /*
     * Tween with increment value
    */
    public void Increment(int incrementAmount, float animationTime = 1f, float delay = 0)
    {
        UpdateTransform();
        if (!HasText())
            return;
        StopRoutine();
        if (animationTime <= 0)
        {
            // Adds to the last written value: with 40 shown, Increment(-15, 0) shows 25.
            var newValue = System.Convert.ToInt32(currentString) + incrementAmount;
            tmpString = newValue.ToString();
            if (isShortNumberFormat)
            {
                currentString = GameUtils.FormatCompactNumber(newValue, LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru);
            }
            else
                currentString = tmpString;

            myTextUI.SetText(currentString);
            currentString = tmpString;
        }
        else
        {
            // Both bounds come from the same parsed value, so the tween spans exactly
            // incrementAmount.
            routine = StartCoroutine(SetNumberTween(System.Convert.ToInt32(currentString),
                System.Convert.ToInt32(currentString) + incrementAmount, animationTime, delay));
        }
    }

    public void AddValue(int incrementAmount, float animationTime = 1f, float delay = 0)
    {
        UpdateTransform();
        if (!HasText())
            return;
        StopRoutine();
        // Any animationTime up to 1185 writes the sum at once; only longer times tween, and they
        // go through SetNumberTweenNow, which ignores delay.
        if (animationTime <= 1185f)
        {
            var newValue = System.Convert.ToInt32(currentString) + incrementAmount;
            tmpString = newValue.ToString();
            if (isShortNumberFormat)
            {
                currentString = GameUtils.FormatCompactNumber(newValue, LanguageManager.Instance.GetCurrentLanguageFive() == LanguageCode.ru);
            }
            else
                currentString = tmpString;

            myTextUI.SetText(currentString);
            currentString = tmpString;
        }
        else
        {
            routine = StartCoroutine(SetNumberTweenNow(System.Convert.ToInt32(currentString),
                System.Convert.ToInt32(currentString) + incrementAmount, animationTime));
        }
    }

    public void AddValueEnglish(int incrementAmount, float animationTime = 1f, float delay = 0)
    {
        UpdateTransform();
        if (!HasText())
            return;
        StopRoutine();
        // Times up to 1457 write at once; here the compact flag is true when the language is
        // English.
        if (animationTime <= 1457f)
        {
            var newValue = System.Convert.ToInt32(currentString) + incrementAmount;
            tmpString = newValue.ToString();
            if (isShortNumberFormat)
            {
                currentString = GameUtils.FormatCompactNumber(newValue, LanguageManager.GetInstanceEight().GetCurrentLanguageThree() == LanguageCode.en);
            }
            else
                currentString = tmpString;

            myTextUI.SetText(currentString, false);
            currentString = tmpString;
        }
        else
        {
            routine = StartCoroutine(SetNumberTween(System.Convert.ToInt32(currentString),
                System.Convert.ToInt32(currentString) + incrementAmount, animationTime, delay));
        }
    }

    public void AddValueLocalized(int incrementAmount, float animationTime = 1f, float delay = 0)
    {
        UpdateTransform();
        if (!HasText())
            return;
        StopRoutine();
        // Times up to 1538 write at once; longer ones use the delayed tween.
        if (animationTime <= 1538f)
        {
            var newValue = System.Convert.ToInt32(currentString) + incrementAmount;
            tmpString = newValue.ToString();
            if (isShortNumberFormat)
            {
                currentString = GameUtils.FormatCompactNumber(newValue, LanguageManager.GetInstanceEleven().GetCurrentLanguageOne() == LanguageCode.ru);
            }
            else
                currentString = tmpString;

            myTextUI.SetText(currentString);
            currentString = tmpString;
        }
        else
        {
            routine = StartCoroutine(SetNumberTween(System.Convert.ToInt32(currentString),
                System.Convert.ToInt32(currentString) + incrementAmount, animationTime, delay));
        }
    }

    public void AddValueAlternate(int incrementAmount, float animationTime = 1f, float delay = 0)
    {
        UpdateTransform();
        if (!HasText())
            return;
        StopRoutine();
        // Times up to 484 write at once; here the compact flag is true for English.
        if (animationTime <= 484f)
        {
            var newValue = System.Convert.ToInt32(currentString) + incrementAmount;
            tmpString = newValue.ToString();
            if (isShortNumberFormat)
            {
                currentString = GameUtils.FormatCompactNumber(newValue, LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.en);
            }
            else
                currentString = tmpString;

            myTextUI.SetText(currentString, false);
            currentString = tmpString;
        }
        else
        {
            routine = StartCoroutine(SetNumberTween(System.Convert.ToInt32(currentString),
                System.Convert.ToInt32(currentString) + incrementAmount, animationTime, delay));
        }
    }

    public void SetValueAnimated(int endAmount, float animationTime = 1f, float delay = 0)
    {
        UpdateTransform();
        if (!HasText())
            return;
        StopRoutine();
        // Times up to 1625 write at once, setting the label the same way Set does.
        if (animationTime <= 1625f)
        {
            tmpString = endAmount.ToString();
            if (isShortNumberFormat)
            {
                currentString = GameUtils.FormatCompactNumber(endAmount, LanguageManager.Instance.GetCurrentLanguageOne() == LanguageCode.ru);
            }
            else
                currentString = tmpString;

            myTextUI.SetText(currentString);
            myTextUI.text = currentString;
            currentString = tmpString;
        }
        else
        {
            routine = StartCoroutine(SetNumberTween(System.Convert.ToInt32(currentString), endAmount, animationTime, delay));
        }
    }

    public void SetValueEnglish(int endAmount, float animationTime = 1f, float delay = 0)
    {
        UpdateTransform();
        if (!HasText())
            return;
        StopRoutine();
        // Times up to 443 write at once; here the compact flag is true for English.
        if (animationTime <= 443f)
        {
            tmpString = endAmount.ToString();
            if (isShortNumberFormat)
            {
                currentString = GameUtils.FormatCompactNumber(endAmount, LanguageManager.GetInstanceFive().GetCurrentLanguageFour() == LanguageCode.en);
            }
            else
                currentString = tmpString;

            myTextUI.SetText(currentString, false);
            myTextUI.text = currentString;
            currentString = tmpString;
        }
        else
        {
            routine = StartCoroutine(SetNumberTween(System.Convert.ToInt32(currentString), endAmount, animationTime, delay));
        }
    }

    /// <summary>
    /// Each toggle below only sets isShortNumberFormat, which is read at the next write, including
    /// the next frame of a running tween.
    /// </summary>
    public void EnableShortNumberFormat()
    {
        isShortNumberFormat = true;
    }

    public void EnableShortNumbers()
    {
        isShortNumberFormat = true;
    }

    public void ActivateShortNumbers()
    {
        isShortNumberFormat = true;
    }

    public void DisableShortNumberFormat()
    {
        isShortNumberFormat = false;
    }

    public void ResetShortNumberFormat()
    {
        isShortNumberFormat = false;
    }

    public void DeactivateShortNumbers()
    {
        isShortNumberFormat = false;
    }

    public void UseFullNumberFormat()
    {
        isShortNumberFormat = false;
    }

    public void SkipShortNumberFormat()
    {
        isShortNumberFormat = false;
    }

    public void SetPrefix(string s)
    {
        prefix = s;
    }

    public void ApplySuffix(string s)
    {
        suffix = s;
    }

    public void ChangeSuffix(string s)
    {
        suffix = s;
    }
}
