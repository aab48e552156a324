/*
 * Editor-created data asset holding a revision number and each chapter's supported-language
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetStoryInkHeader", menuName = "ROMANCE/Create assetStoryInkHeader", order = 1)]
public class AssetStoryInkHeader : ScriptableObject
{
	public int revision;

	public List<StoryChapterLanguageSupport2> chapterSupportedLanguages;
}
