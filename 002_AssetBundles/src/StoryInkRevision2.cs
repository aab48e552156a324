/*
 * Serializable record pairing a revision number with the languages it supports.
 */
using System;




using SimpleJSON;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using TMPro;

[Serializable]
public class StoryInkRevision2 {

	public int revision;

	public List<LanguageCode> supportedLanguages;

}
