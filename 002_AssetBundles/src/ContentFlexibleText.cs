/*
 * Shows a name in a TextMeshPro field whose width follows its content but is capped. SetText must
 * store the field and options before Start runs, because Start measures the text and applies the
 * cap. Start can also swap hidden characters for a trailing "...", and ResizeTextRect later
 * re-applies the cap when the icon state changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ContentFlexibleText : MonoBehaviour
{
    public float maxNameWidthDefault = 205f;

    public float maxNameWidthOnActiveIcon = 175f;

    private float defaultWidth;

    private TextMeshProUGUI _nameField;

    private string _name;

    private bool _enlargedIcon;

    private bool _showThreedots;

    public void SetText(TextMeshProUGUI nameField, string name, bool enlargedIcon, bool showThreedots = false)
    {
        _nameField = nameField;
        _name = name;
        _enlargedIcon = enlargedIcon;
        _showThreedots = showThreedots;
    }

    public static void AddThreePointsAtTheEndOfVisibleText(TextMeshProUGUI field)
    {
        field.ForceMeshUpdate();
        if (field.text.Length > 0 && field.textInfo != null)
        {
            int characterCount = field.textInfo.characterCount;
            string text = field.text;
            int length = field.text.Length;
            string text2 = "...";
            if (length > characterCount)
            {
                // Cuts three characters before the reported count to make room for the dots. For
                // example, with 20 characters and 12 reported, 9 are kept.
                text = text.Remove(characterCount - text2.Length);
                int num = text2.Length + 1;
                // Looks at the last kept character, here text[8], and strips trailing punctuation
                // or spaces so the dots follow a visible letter.
                while (characterCount - num >= 0 && (char.IsPunctuation(text[characterCount - num]) || char.IsWhiteSpace(text[characterCount - num])))
                {
                    text = text.Remove(characterCount - num);
                    num++;
                }
                text += text2;
                field.text = text;
                field.SetText(text);
            }
        }
    }

    void Start()
    {
        _nameField.SetText(_name);
        RectTransform component = _nameField.GetComponent<RectTransform>();
        // The layout is rebuilt first so that rect.width holds the content-driven width rather
        // than a stale one.
        LayoutRebuilder.ForceRebuildLayoutImmediate(component);
        defaultWidth = component.rect.width;
        if (_enlargedIcon)
        {
            if (defaultWidth > maxNameWidthOnActiveIcon)
            {
                LayoutHelper.SetRectSize(_nameField.GetComponent<RectTransform>(), maxNameWidthOnActiveIcon);
                if (_showThreedots)
                {
                    AddThreePointsAtTheEndOfVisibleText(_nameField);
                }
            }
        }
        else if (defaultWidth > maxNameWidthDefault)
        {
            LayoutHelper.SetRectSize(_nameField.GetComponent<RectTransform>(), maxNameWidthDefault);
            if (_showThreedots)
            {
                AddThreePointsAtTheEndOfVisibleText(_nameField);
            }
        }
        // The layout group and fitter are disabled after measuring so they stop resizing the rect
        // once the cap is set.
        _nameField.GetComponent<HorizontalLayoutGroup>().enabled = false;
        _nameField.GetComponent<ContentSizeFitter>().enabled = false;
    }

    public void ResizeTextRect(bool enlargedIcon)
    {
        // Resets to the width measured in Start, so it needs Start to have run. For example, a
        // width of 190 becomes 175 with the enlarged icon and stays 190 without it.
        LayoutHelper.SetRectSize(_nameField.GetComponent<RectTransform>(), defaultWidth);
        if (enlargedIcon)
        {
            if (_nameField.GetComponent<RectTransform>().rect.width > maxNameWidthOnActiveIcon)
            {
                LayoutHelper.SetRectSize(_nameField.GetComponent<RectTransform>(), maxNameWidthOnActiveIcon);
            }
        }
        else if(_nameField.GetComponent<RectTransform>().rect.width > maxNameWidthDefault)
        {
            LayoutHelper.SetRectSize(_nameField.GetComponent<RectTransform>(), maxNameWidthDefault);
        }
    }
}
