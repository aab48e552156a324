/*
 * Holds one character's animation data as a ScriptableObject asset: body frames with offsets and
 * intervals, plus emotion and prop frame sets. The finders scan their list in order and return the
 * first entry whose key matches and whose frames list meets a minimum count, or null. The
 * body-frame predicates all test the null-or-count state of bodyFrames. The end-of-cycle checks
 * combine frameSyncEnabled and a frame-count test with a comparison of the index against
 * bodyFrames.Count.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds a create-asset menu entry in the Unity editor so instances of this asset can be made there.
/// </summary>
[global::UnityEngine.CreateAssetMenu(fileName = "assetNpcAnimationPackX", menuName = "ROMANCE/Create assetNpcAnimationPackX", order = 1)]
public class AssetStoryNpcAnimation : ScriptableObject
{
	public int index;

	public string npcId;

	public List<Sprite> bodyFrames;

	public int bodyFramesOffsetX;

	public int bodyFramesOffsetY;

	public bool bodyFramesReplaceBody;

	public bool fallbackToAnimatedNeutralOrNothing;

	public List<AssetStoryNpcAnimationEmotionDesc> emotions;

	public List<AssetStoryNpcAnimationPropDesc> props;

	public string npcProperty = "";

	public float bodyFrameChangeInterval = 0.1f;

	/// <summary>
	/// When false, the four end-of-cycle checks skip the index comparison and return their fixed
	/// fallback.
	/// </summary>
	public bool frameSyncEnabled = true;

	public float emotionFrameChangeInterval = 0.1f;

	public float propFrameChangeInterval = 0.1f;

	public bool IsBodyFramesEmpty()
	{
		if (bodyFrames != null && bodyFrames.Count > 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Entries with a null frames list or only one frame are skipped even when the type matches, so
	/// an emotion with one frame returns null here but is found by FindEmotionByType.
	/// </summary>
	public AssetStoryNpcAnimationEmotionDesc FindMultiFrameEmotionByType(CharacterEmotion emotionType)
	{
		if (emotions == null)
		{
			return null;
		}
		for (int i = 0; i < emotions.Count; i++)
		{
			if (emotions[i].type == emotionType && emotions[i].frames != null && emotions[i].frames.Count > 1)
			{
				return emotions[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The match is case-sensitive and ordinal, and the first matching entry with at least one
	/// frame wins, so later duplicates are never returned; a null or empty name returns null
	/// without scanning.
	/// </summary>
	public AssetStoryNpcAnimationPropDesc FindPropByNameLoop(string property)
	{
		if (props == null || property == null || property.Length == 0)
		{
			return null;
		}
		for (int i = 0; i < props.Count; i++)
		{
			if (props[i].property != null && props[i].property.Equals(property) && props[i].frames != null && props[i].frames.Count > 0)
			{
				return props[i];
			}
		}
		return null;
	}

	public bool HasMultipleBodyFrames()
	{
		if (bodyFrames != null && bodyFrames.Count > 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when sync is off or there are fewer than two body frames; otherwise, with 4
	/// frames, index 4 gives true and index 3 gives false.
	/// </summary>
	public bool IsFrameAtBodyEndOrSyncOffMultiBody(int frameIndex)
	{
		if (!frameSyncEnabled || !HasMultipleBodyFramesFlag())
		{
			return true;
		}
		// bodyFrames cannot be null here because the guard above only passes with two or more
		// frames.
		return frameIndex == bodyFrames.Count;
	}

	public bool HasNoMultipleBodyFrames()
	{
		if (bodyFrames != null && bodyFrames.Count > 1)
		{
			return false;
		}
		return true;
	}

	public AssetStoryNpcAnimationPropDesc FindPropByNameScan(string property)
	{
		if (props == null || property == null || property.Length == 0)
		{
			return null;
		}
		for (int i = 0; i < props.Count; i++)
		{
			if (props[i].property != null && props[i].property.Equals(property) && props[i].frames != null && props[i].frames.Count > 0)
			{
				return props[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Cuts each value at its first space and overwrites the asset's fields, so "a b" becomes "a",
	/// and a value starting with a space becomes empty.
	/// </summary>
	public void TrimNpcIdAndPropertyAtFirstSpace()
	{
		if (npcId != null && npcId.Contains(" "))
		{
			npcId = npcId.Substring(0, npcId.IndexOf(" "));
		}
		if (npcProperty != null && npcProperty.Contains(" "))
		{
			npcProperty = npcProperty.Substring(0, npcProperty.IndexOf(" "));
		}
	}

	public AssetStoryNpcAnimationEmotionDesc FindEmotionByType(CharacterEmotion emotionType)
	{
		if (emotions == null)
		{
			return null;
		}
		for (int i = 0; i < emotions.Count; i++)
		{
			if (emotions[i].type == emotionType && emotions[i].frames != null && emotions[i].frames.Count > 0)
			{
				return emotions[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Unlike the method at 89, sync off or fewer than two frames yields false.
	/// </summary>
	public bool IsFrameAtBodyEndWhenSyncedMulti(int frameIndex)
	{
		if (!frameSyncEnabled || !HasMultipleBodyFramesCheck())
		{
			return false;
		}
		return frameIndex == bodyFrames.Count;
	}

	/// <summary>
	/// Needs only one body frame, so with a single frame only index 1 returns true.
	/// </summary>
	public bool IsFrameAtBodyEndWhenSyncedSingle(int frameIndex)
	{
		if (!frameSyncEnabled || !HasAnyBodyFrames())
		{
			return false;
		}
		return frameIndex == bodyFrames.Count;
	}

	public bool HasMultipleBodyFramesTrue()
	{
		if (bodyFrames != null && bodyFrames.Count > 1)
		{
			return true;
		}
		return false;
	}

	public bool HasBodyFramesPositive()
	{
		if (bodyFrames != null && bodyFrames.Count > 0)
		{
			return true;
		}
		return false;
	}

	public AssetStoryNpcAnimationPropDesc FindPropByNameIndexed(string property)
	{
		if (props == null || property == null || property.Length == 0)
		{
			return null;
		}
		for (int i = 0; i < props.Count; i++)
		{
			if (props[i].property != null && props[i].property.Equals(property) && props[i].frames != null && props[i].frames.Count > 0)
			{
				return props[i];
			}
		}
		return null;
	}

	/// <summary>
	/// With sync off or no body frames this returns true; otherwise it compares the index against
	/// the body frame count.
	/// </summary>
	public bool IsFrameAtBodyEndOrSyncOffHasBody(int frameIndex)
	{
		if (!frameSyncEnabled || !HasBodyFramesPositive())
		{
			return true;
		}
		return frameIndex == bodyFrames.Count;
	}

	/// <summary>
	/// Same lookup as the other prop finders, but the entry needs more than one frame.
	/// </summary>
	public AssetStoryNpcAnimationPropDesc FindMultiFramePropByName(string property)
	{
		if (props == null || property == null || property.Length == 0)
		{
			return null;
		}
		for (int i = 0; i < props.Count; i++)
		{
			if (props[i].property != null && props[i].property.Equals(property) && props[i].frames != null && props[i].frames.Count > 1)
			{
				return props[i];
			}
		}
		return null;
	}

	public bool HasAnyBodyFrames()
	{
		if (bodyFrames != null && bodyFrames.Count > 0)
		{
			return true;
		}
		return false;
	}

	public bool HasNoBodyFrames()
	{
		if (bodyFrames != null && bodyFrames.Count > 0)
		{
			return false;
		}
		return true;
	}

	public bool HasMultipleBodyFramesCheck()
	{
		if (bodyFrames != null && bodyFrames.Count > 1)
		{
			return true;
		}
		return false;
	}

	public AssetStoryNpcAnimationPropDesc FindPropByNameEnumerate(string property)
	{
		if (props == null || property == null || property.Length == 0)
		{
			return null;
		}
		for (int i = 0; i < props.Count; i++)
		{
			if (props[i].property != null && props[i].property.Equals(property) && props[i].frames != null && props[i].frames.Count > 0)
			{
				return props[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Applies the same matching rule as FindMultiFrameEmotionByType.
	/// </summary>
	public AssetStoryNpcAnimationEmotionDesc FindMultiFrameEmotionEnumerate(CharacterEmotion emotionType)
	{
		if (emotions == null)
		{
			return null;
		}
		for (int i = 0; i < emotions.Count; i++)
		{
			if (emotions[i].type == emotionType && emotions[i].frames != null && emotions[i].frames.Count > 1)
			{
				return emotions[i];
			}
		}
		return null;
	}

	/// <summary>
	/// This is the check the method at 89 uses to decide whether body frames are multi-frame.
	/// </summary>
	public bool HasMultipleBodyFramesFlag()
	{
		if (bodyFrames != null && bodyFrames.Count > 1)
		{
			return true;
		}
		return false;
	}
}
