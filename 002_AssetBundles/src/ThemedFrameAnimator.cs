/*
 * Keeps a static registry of bindings, each pairing an image with a profile id, and shows on that
 * image either a theme's frame animation or a still fallback sprite. CreateAndRegister replaces
 * any earlier binding for the same image at its old list position and applies the look at once. A
 * binding that could not animate stays pending. Repeated calls to RefreshPendingOnVersionChange
 * drop bindings whose image is gone and retry pending ones only when the themes version changes.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using UnityEngine.UI;
using TMPro;

using DG.Tweening;
using UnityEngine.SceneManagement;

public class ThemedFrameAnimator
			{
			public Image TargetImage;
			public ImageFrameAnimation FrameAnimation;
			public int ProfileId = -1;
			public bool IsPendingRefresh = true;

			private static List<ThemedFrameAnimator> registry = new List<ThemedFrameAnimator>();
			private static int lastThemesVersion = -1;

			/// <summary>
			/// Turns off any animation component so it cannot overwrite the still sprite.
			/// </summary>
			private void ShowFallbackSprite()
			{
				if (FrameAnimation == null)
				{
					FrameAnimation = TargetImage.GetComponent<ImageFrameAnimation>();
				}
				if (FrameAnimation != null)
				{
					FrameAnimation.enabled = false;
				}
				Sprite sprite = null;
				// Tries ProfileId, then id 0, then the parameterless lookup, keeping the first
				// non-null sprite. If the manager or asset is missing, the image gets a null
				// sprite.
				if (AssetsManager.Instance2 != null && AssetsManager.Instance2.profileDataAsset != null)
				{
					sprite = AssetsManager.Instance2.profileDataAsset.TryGetPlainThemeSprite(ProfileId);
					if (sprite == null)
					{
						sprite = AssetsManager.Instance2.profileDataAsset.TryGetPlainThemeSprite(0);
					}
					if (sprite == null)
					{
						sprite = AssetsManager.Instance2.profileDataAsset.GetDefaultThemeSpriteH();
					}
				}
				TargetImage.sprite = sprite;
				// Leaves the binding pending so a later themes version retries it.
				IsPendingRefresh = true;
			}

			public void ApplyAnimation()
			{
				// Failures are logged rather than thrown, so one bad binding does not stop the
				// refresh loop.
				try
				{
					if (TargetImage == null)
					{
						return;
					}
					if (AssetLookup.HasLiveProfileTheme(ProfileId))
					{
						AssetLiveProfileTheme theme = AssetLookup.FindLiveProfileTheme(ProfileId);
						// A theme that exists but has no frames is treated like a missing theme.
						if (theme == null || theme.frames == null || theme.frames.Count == 0)
						{
							ShowFallbackSprite();
							return;
						}
						// Reuses a component already on the image and adds one only when none
						// exists.
						if (FrameAnimation == null)
						{
							FrameAnimation = TargetImage.GetComponent<ImageFrameAnimation>();
						}
						if (FrameAnimation == null)
						{
							FrameAnimation = TargetImage.gameObject.AddComponent<ImageFrameAnimation>();
						}
						CopyThemeFrames(FrameAnimation, theme);
						FrameAnimation.enabled = true;
						IsPendingRefresh = false;
					}
					else
					{
						ShowFallbackSprite();
					}
				}
				catch (Exception e)
				{
					GameUtils.LogException3(e);
				}
			}

			public static void CopyThemeFrames(ImageFrameAnimation animation, AssetLiveProfileTheme theme)
			{
				if (animation == null || theme == null || theme.frames == null)
				{
					return;
				}
				animation.framesSD = theme.frames.ToArray();
				animation.pauseTime = theme.pauseTime;
				animation.pauseFrame = theme.pauseFrame;
				animation.frameChangeInterval = theme.frameChangeInterval;
				animation.reverseDirection = theme.reverseDirection;
			}

			public static int RemoveImageEntriesDisabling(Image image)
			{
				int removedIndex = -1;
				if (image == null)
				{
					return removedIndex;
				}
				// Walks backwards so RemoveAt does not skip entries. Because it walks backwards,
				// the lowest matching index is returned: matches at 2 and 5 give 2.
				for (int i = registry.Count - 1; i >= 0; i--)
				{
					if (registry[i].TargetImage == image)
					{
						if (registry[i].FrameAnimation != null)
						{
							registry[i].FrameAnimation.enabled = false;
						}
						removedIndex = i;
						registry.RemoveAt(i);
					}
				}
				return removedIndex;
			}

			public static ThemedFrameAnimator CreateAndRegister(Image image, int profileId)
			{
				if (image == null)
				{
					return null;
				}
				int index = RemoveImageEntriesDisabling(image);
				ThemedFrameAnimator animator = new ThemedFrameAnimator();
				animator.TargetImage = image;
				animator.ProfileId = profileId;
				// Applies before inserting, so the new binding is not yet in the registry during
				// its first apply.
				animator.ApplyAnimation();
				// Reinserts at the old slot so order stays stable when an image is rebound.
				if (index >= 0 && index <= registry.Count)
				{
					registry.Insert(index, animator);
				}
				else
				{
					registry.Add(animator);
				}
				return animator;
			}

			public static void ClearAll()
			{
				registry.Clear();
				// Resetting to -1 makes the next refresh retry pending bindings unless the version
				// itself is -1.
				lastThemesVersion = -1;
			}

			public static void RefreshPendingOnVersionChange()
			{
				try
				{
					// Runs before the version check, so destroyed images are pruned on every call.
					for (int i = registry.Count - 1; i >= 0; i--)
					{
						if (registry[i].TargetImage == null)
						{
							registry.RemoveAt(i);
						}
					}
					if (AssetsManager.Instance2 == null)
					{
						return;
					}
					int version = AssetsManager.Instance2.liveProfileThemesVersion;
					if (version == lastThemesVersion)
					{
						return;
					}
					lastThemesVersion = version;
					for (int i = 0; i < registry.Count; i++)
					{
						if (registry[i].IsPendingRefresh)
						{
							registry[i].ApplyAnimation();
						}
					}
				}
				catch (Exception e)
				{
					GameUtils.LogException3(e);
				}
			}

			public static List<int> CollectPendingProfileIds()
			{
				List<int> profileIds = new List<int>();
				for (int i = 0; i < registry.Count; i++)
				{
					ThemedFrameAnimator animator = registry[i];
					// Skips negative ids, such as the default -1, as well as hidden images and ids
					// already listed.
					if (animator.IsPendingRefresh && animator.TargetImage != null && animator.TargetImage.gameObject.activeInHierarchy && animator.ProfileId >= 0 && !profileIds.Contains(animator.ProfileId))
					{
						profileIds.Add(animator.ProfileId);
					}
				}
				return profileIds;
			}

			public static int GetControllerCount()
			{
				return registry.Count;
			}
			}
