/*
 * Switches every sprite used under this GameObject to the variant for a quality suffix, which is
 * the part of a sprite name after "@". SetQuality walks through Images, then Toggles, then
 * Buttons, then SpriteRenderers. Each sprite goes through the same steps: decide whether it needs
 * reloading, build a resource path from the base name, the language and the suffix, load it, and
 * fall back to the unlocalized path if the load fails. The whole pass is driven by
 * LanguageManager.Instance, which must exist before the call. Images alone also get optional
 * native sizing and a scaled width or height from HDTriggerPostProcess.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class HDTrigger : MonoBehaviour
{
	/// <summary>
	/// When true, each Image whose sprite is replaced is resized to the new sprite's pixel size
	/// before any HDTriggerPostProcess override is applied.
	/// </summary>
	public bool setNativeSize;

	public void SetQuality(string suffix)
	{
		// Includes this GameObject's own Image and those of its children; with no argument, Unity
		// skips components on inactive objects, so those keep their old sprites.
		Image[] componentsInChildren = base.gameObject.GetComponentsInChildren<Image>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (null == componentsInChildren[i].sprite)
			{
				continue;
			}
			// A sprite is reloaded when its name carries some other "@" suffix, or when
			// LanguageManager reports it localizable, even if it has no "@" at all. For example,
			// with suffix "hd", "icon@sd" is reloaded, while a non-localizable "icon@hd" or "icon"
			// is skipped.
			if ((!componentsInChildren[i].sprite.name.Contains("@") || componentsInChildren[i].sprite.name.Contains("@" + suffix)) && !LanguageManager.Instance.Localizable(componentsInChildren[i].sprite.name))
			{
				continue;
			}
			// Split takes the text before the first "@", so "icon@sd" gives "icon" and a name
			// without "@" is used whole.
			string path = componentsInChildren[i].sprite.name.Split('@')[0];
			path = LanguageManager.Instance.LocalizeFileName(path);
			path += "@" + suffix;
			Sprite sprite = Resources.Load<Sprite>(path);
			// If no localized variant exists, a localizable sprite retries with the plain base
			// name, so "icon@hd" is loaded instead. A sprite that is not localizable gets no
			// retry.
			if (null == sprite && LanguageManager.Instance.Localizable(componentsInChildren[i].sprite.name))
			{
				path = componentsInChildren[i].sprite.name.Split('@')[0];
				path = path + "@" + suffix;
				sprite = Resources.Load<Sprite>(path);
			}
			// When neither load finds a sprite, the current sprite and size stay untouched.
			if ((bool)sprite)
			{
				componentsInChildren[i].sprite = sprite;
				if (setNativeSize)
				{
					// This runs before the post-process step, so an HDTriggerPostProcess value
					// overrides the native width or height.
					componentsInChildren[i].SetNativeSize();
				}
				HDTriggerPostProcess component = componentsInChildren[i].gameObject.GetComponent<HDTriggerPostProcess>();
				// A negative value marks a dimension as unset. If both are set, only the width is
				// applied and the height is ignored.
				if (null != component && (component.rectTransformHeight >= 0f || component.rectTransformWidth >= 0f))
				{
					RectTransform component2 = componentsInChildren[i].gameObject.GetComponent<RectTransform>();
					if (component.rectTransformWidth >= 0f)
					{
						// Only one dimension of the RectTransform is written; the other keeps its
						// native or previous size.
						LayoutHelper.SetWidth(component2, DisplayTuning.ScaleBy07111(component.rectTransformWidth));
					}
					else
					{
						LayoutHelper.SetHeight(component2, DisplayTuning.ScaleBy07111(component.rectTransformHeight));
					}
				}
			}
		}
		Toggle[] componentsInChildren2 = base.gameObject.GetComponentsInChildren<Toggle>();
		for (int i = 0; i < componentsInChildren2.Length; i++)
		{
			// SpriteState is a struct, so this is a copy; changes reach the Toggle only through
			// the assignment back to spriteState.
			SpriteState spriteState = componentsInChildren2[i].spriteState;
			if (null != spriteState.pressedSprite && ((spriteState.pressedSprite.name.Contains("@") && !spriteState.pressedSprite.name.Contains("@" + suffix)) || LanguageManager.Instance.Localizable(spriteState.pressedSprite.name)))
			{
				string path = spriteState.pressedSprite.name.Split('@')[0];
				path = LanguageManager.Instance.LocalizeFileName(path);
				path += "@" + suffix;
				Sprite sprite = Resources.Load<Sprite>(path);
				if (null == sprite && LanguageManager.Instance.Localizable(spriteState.pressedSprite.name))
				{
					path = spriteState.pressedSprite.name.Split('@')[0];
					path = path + "@" + suffix;
					sprite = Resources.Load<Sprite>(path);
				}
				if ((bool)sprite)
				{
					spriteState.pressedSprite = sprite;
					// Each write-back stores the whole local copy, so a later highlighted or
					// disabled update keeps the pressed sprite set here.
					componentsInChildren2[i].spriteState = spriteState;
				}
			}
			if (null != spriteState.highlightedSprite && ((spriteState.highlightedSprite.name.Contains("@") && !spriteState.highlightedSprite.name.Contains("@" + suffix)) || LanguageManager.Instance.Localizable(spriteState.highlightedSprite.name)))
			{
				string path = spriteState.highlightedSprite.name.Split('@')[0];
				path = LanguageManager.Instance.LocalizeFileName(path);
				path += "@" + suffix;
				Sprite sprite = Resources.Load<Sprite>(path);
				if (null == sprite && LanguageManager.Instance.Localizable(spriteState.highlightedSprite.name))
				{
					path = spriteState.highlightedSprite.name.Split('@')[0];
					path = path + "@" + suffix;
					sprite = Resources.Load<Sprite>(path);
				}
				if ((bool)sprite)
				{
					spriteState.highlightedSprite = sprite;
					componentsInChildren2[i].spriteState = spriteState;
				}
			}
			// This is the Image skip rule inverted into a continue. A missing or already current
			// disabled sprite ends this Toggle's handling.
			if (null == spriteState.disabledSprite || ((!spriteState.disabledSprite.name.Contains("@") || spriteState.disabledSprite.name.Contains("@" + suffix)) && !LanguageManager.Instance.Localizable(spriteState.disabledSprite.name)))
			{
				continue;
			}
			string path2 = spriteState.disabledSprite.name.Split('@')[0];
			path2 = LanguageManager.Instance.LocalizeFileName(path2);
			path2 += "@" + suffix;
			Sprite sprite2 = Resources.Load<Sprite>(path2);
			if (null == sprite2 && LanguageManager.Instance.Localizable(spriteState.disabledSprite.name))
			{
				path2 = spriteState.disabledSprite.name.Split('@')[0];
				path2 = path2 + "@" + suffix;
				sprite2 = Resources.Load<Sprite>(path2);
			}
			if ((bool)sprite2)
			{
				spriteState.disabledSprite = sprite2;
				componentsInChildren2[i].spriteState = spriteState;
			}
		}
		Button[] componentsInChildren3 = base.gameObject.GetComponentsInChildren<Button>();
		for (int i = 0; i < componentsInChildren3.Length; i++)
		{
			// Buttons repeat the Toggle steps on their own SpriteState copy, with the same skip
			// rule and fallback for the pressed, highlighted and disabled sprites.
			SpriteState spriteState2 = componentsInChildren3[i].spriteState;
			if (null != spriteState2.pressedSprite && ((spriteState2.pressedSprite.name.Contains("@") && !spriteState2.pressedSprite.name.Contains("@" + suffix)) || LanguageManager.Instance.Localizable(spriteState2.pressedSprite.name)))
			{
				string path = spriteState2.pressedSprite.name.Split('@')[0];
				path = LanguageManager.Instance.LocalizeFileName(path);
				path += "@" + suffix;
				Sprite sprite = Resources.Load<Sprite>(path);
				if (null == sprite && LanguageManager.Instance.Localizable(spriteState2.pressedSprite.name))
				{
					path = spriteState2.pressedSprite.name.Split('@')[0];
					path = path + "@" + suffix;
					sprite = Resources.Load<Sprite>(path);
				}
				if ((bool)sprite)
				{
					spriteState2.pressedSprite = sprite;
					componentsInChildren3[i].spriteState = spriteState2;
				}
			}
			if (null != spriteState2.highlightedSprite && ((spriteState2.highlightedSprite.name.Contains("@") && !spriteState2.highlightedSprite.name.Contains("@" + suffix)) || LanguageManager.Instance.Localizable(spriteState2.highlightedSprite.name)))
			{
				string path = spriteState2.highlightedSprite.name.Split('@')[0];
				path = LanguageManager.Instance.LocalizeFileName(path);
				path += "@" + suffix;
				Sprite sprite = Resources.Load<Sprite>(path);
				if (null == sprite && LanguageManager.Instance.Localizable(spriteState2.highlightedSprite.name))
				{
					path = spriteState2.highlightedSprite.name.Split('@')[0];
					path = path + "@" + suffix;
					sprite = Resources.Load<Sprite>(path);
				}
				if ((bool)sprite)
				{
					spriteState2.highlightedSprite = sprite;
					componentsInChildren3[i].spriteState = spriteState2;
				}
			}
			// The continue only skips the disabled sprite; pressed and highlighted changes above
			// have already been written back.
			if (null == spriteState2.disabledSprite || ((!spriteState2.disabledSprite.name.Contains("@") || spriteState2.disabledSprite.name.Contains("@" + suffix)) && !LanguageManager.Instance.Localizable(spriteState2.disabledSprite.name)))
			{
				continue;
			}
			string path2 = spriteState2.disabledSprite.name.Split('@')[0];
			path2 = LanguageManager.Instance.LocalizeFileName(path2);
			path2 += "@" + suffix;
			Sprite sprite2 = Resources.Load<Sprite>(path2);
			if (null == sprite2 && LanguageManager.Instance.Localizable(spriteState2.disabledSprite.name))
			{
				path2 = spriteState2.disabledSprite.name.Split('@')[0];
				path2 = path2 + "@" + suffix;
				sprite2 = Resources.Load<Sprite>(path2);
			}
			if ((bool)sprite2)
			{
				spriteState2.disabledSprite = sprite2;
				componentsInChildren3[i].spriteState = spriteState2;
			}
		}
		// SpriteRenderers get the same reload and fallback, but no native sizing or
		// HDTriggerPostProcess resizing.
		SpriteRenderer[] componentsInChildren4 = base.gameObject.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < componentsInChildren4.Length; i++)
		{
			if (null == componentsInChildren4[i].sprite)
			{
				continue;
			}
			if ((!componentsInChildren4[i].sprite.name.Contains("@") || componentsInChildren4[i].sprite.name.Contains("@" + suffix)) && !LanguageManager.Instance.Localizable(componentsInChildren4[i].sprite.name))
			{
				continue;
			}
			string path = componentsInChildren4[i].sprite.name.Split('@')[0];
			path = LanguageManager.Instance.LocalizeFileName(path);
			path += "@" + suffix;
			Sprite sprite = Resources.Load<Sprite>(path);
			if (null == sprite && LanguageManager.Instance.Localizable(componentsInChildren4[i].sprite.name))
			{
				path = componentsInChildren4[i].sprite.name.Split('@')[0];
				path = path + "@" + suffix;
				sprite = Resources.Load<Sprite>(path);
			}
			if ((bool)sprite)
			{
				// Only the sprite is replaced; the renderer's transform scale is unchanged, so a
				// variant with a different pixel size or pixels-per-unit draws at its own world
				// size.
				componentsInChildren4[i].sprite = sprite;
			}
		}
	}
}
