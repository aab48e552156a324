/*
 * Serializable holder for the list of language codes that a story chapter supports.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

[System.Serializable]
public class StoryChapterLanguageSupport2
{
    public List<LanguageCode> supportedLanguages;

    public StoryChapterLanguageSupport2()
    {
    }
}
