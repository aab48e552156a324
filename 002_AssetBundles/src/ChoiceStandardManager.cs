/*
 * Sets up one choice button. Initialize fills the button's label and, if asked, caps the size of
 * its RectTransform. The story-row overload also shows only the hint image whose index matches the
 * row's ActiveIndex. Awake stores the button's normal and highlighted sprites, and
 * ShowAutoChoiceAnimation swaps between them, so Awake must run before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceStandardManager : MonoBehaviour
{
    public TextMeshProUGUI choiceText;
    public Button button;

    private Sprite baseSprite;
    private Sprite highlightedSprite;

    public List<Image> hints;

    /// <summary>
    /// Total blink length in seconds, shared by every instance; each of the five waits takes a
    /// fifth, so 0.5 gives 0.1 s per step.
    /// </summary>
    public static float autoChoiceAnimationTime = 0.5f;

    public void Initialize(StoryRowReader choice, int choiceTextMaxSize = -1) 
    {
        var parsedText = choice.ReadSelectedLanguageRow();
        parsedText = StoryVariables.ResolvePercentVariables(parsedText);
        choiceText.SetText(parsedText);

        // Zero or below, including the default -1, leaves the size unchanged.
        if (choiceTextMaxSize > 0)
        {
            LayoutHelper.ApplyMaxSize(gameObject.GetComponent<RectTransform>(), choiceTextMaxSize);
        }

        try
        {
            if (hints != null && hints.Count > 0)
            {
                // Every hint is hidden first, so an ActiveIndex outside 0..Count-1 leaves none
                // showing.
                for (int i = 0; i < hints.Count; i++) hints[i].gameObject.SetActive(false);
                if (choice.ActiveIndex >= 0 && choice.ActiveIndex < hints.Count)
                {
                    hints[choice.ActiveIndex].gameObject.SetActive(true);
                }
            } 
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
    
    private void Awake()
    {
        baseSprite = button.image.sprite;
        var spriteState = button.spriteState;
        highlightedSprite = button.spriteState.highlightedSprite;
    }

    private void Start()
    {
    }

    public void Initialize(string text, int choiceTextMaxSize = -1)
    {
        choiceText.SetText(text);
        
        if (choiceTextMaxSize > 0)
        {
            LayoutHelper.ApplyMaxSize(gameObject.GetComponent<RectTransform>(), choiceTextMaxSize);
        }
    }

    /// <summary>
    /// Alternates highlighted and base sprites three times and always finishes on the base sprite.
    /// </summary>
    private IEnumerator BlinkRoutine()
    {
        button.image.sprite = highlightedSprite;
        yield return new WaitForSeconds(autoChoiceAnimationTime / 5);
        button.image.sprite = baseSprite;
        yield return new WaitForSeconds(autoChoiceAnimationTime / 5);
        button.image.sprite = highlightedSprite;
        yield return new WaitForSeconds(autoChoiceAnimationTime / 5);
        button.image.sprite = baseSprite;
        yield return new WaitForSeconds(autoChoiceAnimationTime / 5);
        button.image.sprite = highlightedSprite;
        yield return new WaitForSeconds(autoChoiceAnimationTime / 5);
        button.image.sprite = baseSprite;
    }

    public void ShowAutoChoiceAnimation()
    {
        StartCoroutine(BlinkRoutine());
    }
}
