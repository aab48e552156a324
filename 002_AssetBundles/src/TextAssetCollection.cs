/*
 * Text tables of a text pack, all stored under one LoadingTextCategory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TextAssetCollection
{
    public LoadingTextCategory nameHint;
    public List<TextAsset> textAssets;
}
