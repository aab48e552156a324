/*
 * Drives the story scene's visuals and gating: it switches which backdrop objects are active,
 * zooms the chosen one, applies saved layer visibility, writes avatar parts into the active story,
 * and decides when loading may start. Environment and NPC ids first go through the story body's
 * alias resolution, and the result is matched against GameObject names in the environments and
 * frontEnvironments lists. Avatar and layer data are read from and written to Account.Instance2's
 * active story. FinishLoadingWhenReady keeps rescheduling itself through
 * RequestPendingPremiumHistory until LoungeOverflowChoices is empty, and only then starts
 * BeginStoryLoad2.
 */
using System;
using UnityEngine;

public partial class SceneStoryManager : MonoBehaviour
{

	/// <summary>
	/// Hides every backdrop, then shows the first front and back objects whose name equals the
	/// resolved id. If no back object matches, it looks for an environment that lists the name in
	/// its mappings and retries with that environment's own name. If that also fails, it falls back
	/// to "default".
	/// </summary>
	private void ShowEnvironment2(string environmentId)
	{
		string environmentName = storyProgress.Body.ResolveItemAlias(environmentId);
		for (int b = 0; b < environments.Count; b += 1)
		{
			if (environments[b].gameObject.activeSelf)
			{
				environments[b].gameObject.SetActive(false);
			}
		}

		for (int c = 0; c < frontEnvironments.Count; c += 1)
		{
			if (frontEnvironments[c].gameObject.activeSelf)
			{
				frontEnvironments[c].gameObject.SetActive(false);
			}
		}

		// Only the first matching front object is activated. A front match stays active even when
		// no back match exists, until the fallback path hides it again.
		for (int f = 0; f < frontEnvironments.Count; f += 1)
		{
			if (frontEnvironments[f].gameObject.name.Equals(environmentName))
			{
				frontEnvironments[f].OptimizeParticleSystems();
				frontEnvironments[f].gameObject.SetActive(true);
				break;
			}
		}

		// Returning here on a back match skips the whole mapping fallback, so only a back-list hit
		// counts as success.
		for (int g = 0; g < environments.Count; g += 1)
		{
			if (environments[g].gameObject.name.Equals(environmentName))
			{
				environments[g].OptimizeParticleSystems();
				environments[g].gameObject.SetActive(true);
				return;
			}
		}

		try
		{
			for (int i = 0; i < environments.Count; i += 1)
			{
				for (int k = 0; k < environments[i].mappings.Count; k += 1)
				{
					if (environments[i].mappings[k].Equals(environmentName))
					{
						GameUtils.LogDebugIfEnabled("Environment " + environmentName + " not found, replacing with " + environments[i].name);
						// After this reassignment, the failure log below reports the replacement
						// name rather than the requested one.
						environmentName = environments[i].name;
						for (int n = 0; n < environments.Count; n += 1)
						{
							if (environments[n].gameObject.activeSelf)
							{
								environments[n].gameObject.SetActive(false);
							}
						}

						for (int p = 0; p < frontEnvironments.Count; p += 1)
						{
							if (frontEnvironments[p].gameObject.activeSelf)
							{
								frontEnvironments[p].gameObject.SetActive(false);
							}
						}

						for (int r = 0; r < frontEnvironments.Count; r += 1)
						{
							if (frontEnvironments[r].gameObject.name.Equals(environmentName))
							{
								frontEnvironments[r].OptimizeParticleSystems();
								frontEnvironments[r].gameObject.SetActive(true);
								break;
							}
						}

						for (int t = 0; t < environments.Count; t += 1)
						{
							if (environments[t].gameObject.name.Equals(environmentName))
							{
								environments[t].OptimizeParticleSystems();
								environments[t].gameObject.SetActive(true);
								return;
							}
						}

						// This break leaves only the inner mapping loop. The outer loop keeps
						// scanning, now comparing mappings against the replaced name.
						break;
					}
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}

		GameUtils.LogDebugIfOn("Error. ShowEnvironment(), environment " + environmentName + " not found.");
		// This guard stops endless recursion when "default" itself has no matching object.
		if (!environmentName.Equals("default"))
		{
			ShowEnvironment2("default");
		}
	}

	private bool IsMappingEligible(ShopOfferRules mapping)
	{
		return LoungeMappingIsEligible(mapping, Account.Instance2.ResolveCurrentStory(), null, eligibilityFilter);
	}

	/// <summary>
	/// Id strings of length 0 or 1 are ignored. componentId must be non-null, but fallbackId may be
	/// null. The fallback id is tried only when the first lookup returns nothing, and it is looked
	/// up with FindAvatarComponentById instead.
	/// </summary>
	private void AssignAvatarMapping(AvatarPartSlot slot, string componentId, string fallbackId, bool storeInAvatar = true)
	{
		if (componentId.Length > 1)
		{
			AssetAvatarComponent assetAvatarComponent = AssetLookup.FindAvatarComponentById(slot, componentId, null);
			if (null == assetAvatarComponent && fallbackId != null && fallbackId.Length > 1)
			{
				componentId = fallbackId;
				assetAvatarComponent = AssetLookup.FindAvatarComponentById(slot, componentId, null);
			}
			if (null != assetAvatarComponent)
			{
				// Exposed components are recorded as unlocked under the current wardrobe index and
				// stored as a story variable holding the host pack index.
				if (assetAvatarComponent.exposition == VisibilityState.exposed)
				{
					Account.Instance2.GetFallbackSlot().AddComponent(componentId, assetAvatarComponent.GetAssignedPackHeader().index, Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex);
					Account.Instance2.GetActiveStory2(-1).Body.AddAvatarComponent(componentId, assetAvatarComponent.GetHostPackHeader().index);
				}
				if (storeInAvatar)
				{
					// partIds is indexed by the slot's integer value and receives whichever id
					// matched, so that may be the fallback id.
					Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[(int)slot] = componentId;
				}
			}
			else
			{
				GameUtils.LogDebugIfOn("p" + componentId);
			}
		}
	}

	/// <summary>
	/// Returns true once the save is at or past the given position: chapter is the gate's story index
	/// ("sind") and scene its chapter index ("cind"), compared with the save's story Index and chapter.
	/// For a gate at 3/5: a save at 3/4 gives false, 3/5 gives true, 4/0 gives true, and 2/9 gives
	/// false. A null save gives false.
	/// </summary>
	public static bool LoungeMappingGateReached(StorySaveData save, int chapter, int scene)
	{
		if (save == null)
		{
			return false;
		}
		if (save.Header.Index < chapter)
		{
			return false;
		}
		if (save.Header.Index == chapter && save.Header.GetCurrentProgressIndex() < scene)
		{
			return false;
		}
		return true;
	}

	private void FinishLoadingWhenReady()
	{
		// While overflow choices remain, it retries in 0.25 seconds and leaves the history state
		// unchanged.
		if (SceneStoryManager.LoungeOverflowChoices.Count > 0)
		{
			base.Invoke(nameof(RequestPendingPremiumHistory), 0.25f);
			return;
		}
		SceneStoryManager.loungePremiumChoicesHistoryState = 2;
		// The flag is cleared before BeginStoryLoad2, so a later call here does not start a second
		// load.
		if (this.awaitingLoungeHistory)
		{
			this.awaitingLoungeHistory = false;
			CommonUserInterface.Instance.HideConnectingAnimation();
			this.BeginStoryLoad2();
		}
	}

	/// <summary>
	/// Resolves an NPC id through its alias and returns the input unchanged when the alias is null
	/// or empty. When no story NPC asset exists for the alias, the id of a storyNpcs entry that
	/// lists it in its mappings is used instead. The result is always passed through
	/// ResolveReplacementNpcId.
	/// </summary>
	private string ResolveEnvironmentId(string npcId)
	{
		string resolvedId = Account.Instance2.GetActiveStory2(-1).Body.ResolveItemAlias(npcId);
		if (resolvedId == null || resolvedId.Length == 0)
		{
			return npcId;
		}
		if (null == AssetLookup.FindStoryNpc(resolvedId, ""))
		{
			for (int i = 0; i < this.storyNpcs.Count; i += 1)
			{
				if (null != this.storyNpcs[i] && this.storyNpcs[i].mappings != null)
				{
					for (int k = 0; k < this.storyNpcs[i].mappings.Count; k += 1)
					{
						if (this.storyNpcs[i].mappings[k].Equals(resolvedId))
						{
							resolvedId = this.storyNpcs[i].id;
							break;
						}
					}
				}
			}
		}
		return this.ResolveReplacementNpcId(resolvedId);
	}

	/// <summary>
	/// Uses ResolveEnvironmentAlias rather than the ResolveAlias used by ShowEnvironment2. Every
	/// non-matching object in both lists has its zoom reset or its tweens killed, so only the named
	/// backdrop stays zoomed.
	/// </summary>
	private void ApplyZoomToEnvironments(string environmentId, float zoomScale, float zoomDuration)
	{
		bool found = false;
		string environmentName = storyProgress.Body.LookupText(environmentId);
		for (int i = 0; i < frontEnvironments.Count; i += 1)
		{
			if (frontEnvironments[i].gameObject.name.Equals(environmentName))
			{
				frontEnvironments[i].SetZoomOutParams(zoomScale, zoomDuration);
				frontEnvironments[i].ZoomOut(null);
			}
			else
			{
				frontEnvironments[i].ResetZoom();
			}
		}
		for (int k = 0; k < environments.Count; k += 1)
		{
			if (environments[k].gameObject.name.Equals(environmentName))
			{
				found = true;
				environments[k].SetZoomOutParams(zoomScale, zoomDuration);
				environments[k].ZoomOut(null);
			}
			else
			{
				environments[k].ResetZoom();
			}
		}
		// Only the back list decides found. A missing backdrop is logged, with no fallback.
		if (!found)
		{
			GameUtils.LogDebugMessageIfEnabled("needtorestartgeneric" + environmentName + ", ");
		}
	}

	private void QuitApplication()
	{
		UnityEngine.Application.Quit();
	}

	/// <summary>
	/// Returns the settings entry at the story's WardrobeIndex when the anthology defines custom
	/// settings and the list reaches that index. In every other case, including any exception,
	/// which is logged, it returns null.
	/// </summary>
	private CustomWardrobeSettings GetCurrentWardrobeSettings()
	{
		try
		{
			if (storyProgress != null && null != anthology && anthology.header.HasCustomWardrobeSettings() && this.storyProgress.Body.WardrobeIndex < anthology.header.customWardrobeSettings.Count)
			{
				return anthology.header.customWardrobeSettings[this.storyProgress.Body.WardrobeIndex];
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return null;
	}

	/// <summary>
	/// Applies saved layer visibility and returns true if any visible layer name contains
	/// "layervideo". In version 2 and later, hidden layers are applied before visible ones. Older
	/// versions apply visible layers first. A name in both lists therefore ends with whichever call
	/// came last.
	/// </summary>
	private bool SetupLoungeLayers(bool particlesOnly = false)
	{
		bool hasVideoLayer = false;
		if (!particlesOnly)
		{
			if (this.storyProgress.Body.GetDataVersion() >= 2)
			{
				for (int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.GlassesItems.Count; i += 1)
				{
					this.ShowHideEnvironmentLayer3(Account.Instance2.GetActiveStory2(-1).Body.GlassesItems[i], 0f, 0f, 0f, false, false);
				}
				for (int k = 0; k < Account.Instance2.GetActiveStory2(-1).Body.EquippedItems.Count; k += 1)
				{
					if (Account.Instance2.GetActiveStory2(-1).Body.EquippedItems[k].Contains("layervideo"))
					{
						hasVideoLayer = true;
					}
					this.ShowHideEnvironmentLayer3(Account.Instance2.GetActiveStory2(-1).Body.EquippedItems[k], 1f, 1f, 0f, true, false);
				}
				for (int n = 0; n < Account.Instance2.GetActiveStory2(-1).Body.HiddenSecondaryItems.Count; n += 1)
				{
					this.ShowHideEnvironmentLayer3(Account.Instance2.GetActiveStory2(-1).Body.HiddenSecondaryItems[n], 0f, 0f, 0f, false, false);
				}
				for (int p = 0; p < Account.Instance2.GetActiveStory2(-1).Body.HiddenVideoLayers.Count; p += 1)
				{
					if (Account.Instance2.GetActiveStory2(-1).Body.HiddenVideoLayers[p].Contains("layervideo"))
					{
						hasVideoLayer = true;
					}
					this.ShowHideEnvironmentLayer3(Account.Instance2.GetActiveStory2(-1).Body.HiddenVideoLayers[p], 1f, 1f, 0f, true, false);
				}
			}
			else
			{
				for (int r = 0; r < Account.Instance2.GetActiveStory2(-1).Body.EquippedItems.Count; r += 1)
				{
					if (Account.Instance2.GetActiveStory2(-1).Body.EquippedItems[r].Contains("layervideo"))
					{
						hasVideoLayer = true;
					}
					this.ShowHideEnvironmentLayer3(Account.Instance2.GetActiveStory2(-1).Body.EquippedItems[r], 1f, 1f, 0f, true, false);
				}
				for (int t = 0; t < Account.Instance2.GetActiveStory2(-1).Body.GlassesItems.Count; t += 1)
				{
					this.ShowHideEnvironmentLayer3(Account.Instance2.GetActiveStory2(-1).Body.GlassesItems[t], 0f, 0f, 0f, false, false);
				}
				for (int u = 0; u < Account.Instance2.GetActiveStory2(-1).Body.HiddenVideoLayers.Count; u += 1)
				{
					if (Account.Instance2.GetActiveStory2(-1).Body.HiddenVideoLayers[u].Contains("layervideo"))
					{
						hasVideoLayer = true;
					}
					this.ShowHideEnvironmentLayer3(Account.Instance2.GetActiveStory2(-1).Body.HiddenVideoLayers[u], 1f, 1f, 0f, true, false);
				}
				for (int v = 0; v < Account.Instance2.GetActiveStory2(-1).Body.HiddenSecondaryItems.Count; v += 1)
				{
					this.ShowHideEnvironmentLayer3(Account.Instance2.GetActiveStory2(-1).Body.HiddenSecondaryItems[v], 0f, 0f, 0f, false, false);
				}
			}
		}
		else if (this.storyProgress.Body.GetDataVersion() >= 2)
		{
			for (int i2 = 0; i2 < Account.Instance2.GetActiveStory2(-1).Body.EquippedItems.Count; i2 += 1)
			{
				this.PlayParticlesForLayer(Account.Instance2.GetActiveStory2(-1).Body.EquippedItems[i2]);
			}
			for (int num = 0; num < Account.Instance2.GetActiveStory2(-1).Body.HiddenVideoLayers.Count; num += 1)
			{
				this.PlayParticlesForLayer(Account.Instance2.GetActiveStory2(-1).Body.HiddenVideoLayers[num]);
			}
		}
		return hasVideoLayer;
	}
}
