/*
 * The lounge blurs its header and, with it, the character band: the characters this pool has
 * placed. Each slot's character gets a blur component that follows the header's blur state.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public partial class CharacterRenderTexturePool
{
	/// <summary>
	/// The state last set through SetCharacterBandBlur.
	/// </summary>
	public static bool CharacterBandBlurred { get; private set; }

	/// <summary>
	/// Turns the blur of every placed character on or off. It runs even without a header blur
	/// component or a pool; the state is kept either way.
	/// </summary>
	public static void SetCharacterBandBlur(BlurOptimized headerBlur, bool blurred)
	{
		CharacterBandBlurred = blurred;
		if (null == instance)
		{
			return;
		}
		for (int i = 0; i < instance.slots.Count; i++)
		{
			GameObject root = instance.slots[i].RootObject;
			if (null == root)
			{
				continue;
			}
			BlurOptimized blur = root.GetComponent<BlurOptimized>();
			if (null == blur && blurred)
			{
				blur = root.AddComponent<BlurOptimized>();
			}
			if (null != blur)
			{
				blur.enabled = blurred;
			}
		}
	}
}
