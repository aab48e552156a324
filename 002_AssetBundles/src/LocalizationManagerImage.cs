/*
 * Keeps a UI Image showing the selected language's variant of its sprite: while enabled it listens
 * for the language-change event, and each call rebuilds the sprite name with the localized part
 * before '@', loads that name from Resources and swaps it in. The last applied language number
 * stops repeat work.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class LocalizationManagerImage : MonoBehaviour
{
    /// <summary>
    /// Starts at -1 so the first LocalizeImage call runs unless the language casts to -1.
    /// </summary>
    private int selectedLanguageNum = -1;
    public bool setNativeSize;
    private UnityEngine.UI.Image _image;

    void InitImage()
    {
        _image = gameObject.GetComponent<UnityEngine.UI.Image>();
    }
    void Awake()
    {
        InitImage();
    }

    void OnDisable()
    {
        if (AppManager.isQuitting)
            return;
        EventDispatcher.Instance.UnsubscribeC("OnLanguageChange", LocalizeImage);
    }

    void LocalizeImage()
    {
        if (selectedLanguageNum != (int)LanguageManager.Instance.GetSelectedLanguage() && null != _image)
        {
            // Recorded before the sprite checks, so a missing or failed load is not retried until
            // the language changes.
            selectedLanguageNum = (int)LanguageManager.Instance.GetSelectedLanguage();
            if (null != _image.sprite)
            {
                if (LanguageManager.Instance.Localizable(_image.sprite.name))
                {
                    string fileNamePart = _image.sprite.name.Split('@')[0];
                    string restOfFileNameFromUnderScore = _image.sprite.name.Split('@')[1];

                    fileNamePart = LanguageManager.Instance.LocalizeFileName(fileNamePart);

                    if (!_image.sprite.name.Equals(fileNamePart + "@" + restOfFileNameFromUnderScore))
                    {
                        Sprite loadedSprite = Resources.Load<Sprite>(fileNamePart + "@" + restOfFileNameFromUnderScore);
                        if (loadedSprite)
                        {
                            _image.sprite = loadedSprite;
                            if (setNativeSize)
                            {
                                _image.SetNativeSize();
                            }
                        }

                    }

                }
            }


        }
    }

    private void OnEnable()
    {

        EventDispatcher.Instance.Subscribe("OnLanguageChange", LocalizeImage);
        // Applies any language change made while this component was disabled.
        LocalizeImage();
    }

    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }
}
