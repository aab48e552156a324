/*
 * Serializable data for an NPC's animated prop: property name, sprite frames and offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AssetStoryNpcAnimationPropDesc
{
	public string property;

	public List<Sprite> frames;

	public int offsetX;

	public int offsetY;
}
