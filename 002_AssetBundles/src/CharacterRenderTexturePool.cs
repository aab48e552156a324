/*
 * Hands out the story characters that the story and choice screens show. A slot holds one
 * instance of the player or non-player character prefab placed under the given parent, the
 * character's manager and a CanvasGroup that fades it. Released slots are destroyed. One pool
 * lives in the scene; GetOrCreate makes it when it is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CharacterRenderTexturePool : MonoBehaviour
{
	public class CharacterSlot
	{
		public GameObject RootObject;
		public CanvasGroup canvasGroup;
		public PlayerCharacterManager PlayerCharacter;
		public NonPlayerCharacterManager NonPlayerCharacter;
		/// <summary>
		/// The pool places characters directly, not through a camera, so a slot has no render
		/// texture or raw image; these stay null and shader transitions fall back to crossfades.
		/// </summary>
		public RenderTexture renderTexture;
		public UnityEngine.UI.RawImage rawImage;
	}

	private static CharacterRenderTexturePool instance;

	private readonly List<CharacterSlot> slots = new List<CharacterSlot>();

	public static CharacterRenderTexturePool GetInstance()
	{
		return instance;
	}

	public static CharacterRenderTexturePool GetOrCreate()
	{
		if (null == instance)
		{
			instance = new GameObject("CharacterRenderTexturePool").AddComponent<CharacterRenderTexturePool>();
		}
		return instance;
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public CharacterSlot AcquirePlayerCharacter(RectTransform parent, RectTransform anchor)
	{
		CharacterSlot slot = CreateSlot(AssetsManager.Instance2.playerCharacterPrefab, parent, anchor);
		if (slot != null)
		{
			slot.PlayerCharacter = slot.RootObject.GetComponent<PlayerCharacterManager>();
		}
		return slot;
	}

	public CharacterSlot AcquireNonPlayerCharacter(RectTransform parent, RectTransform anchor)
	{
		CharacterSlot slot = CreateSlot(AssetsManager.Instance2.nonPlayerCharacterPrefab, parent, anchor);
		if (slot != null)
		{
			slot.NonPlayerCharacter = slot.RootObject.GetComponent<NonPlayerCharacterManager>();
		}
		return slot;
	}

	/// <summary>
	/// The slot whose character is the given object, or null.
	/// </summary>
	public CharacterSlot GetSlotByCharacterObject(GameObject characterObject)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].RootObject == characterObject)
			{
				return slots[i];
			}
		}
		return null;
	}

	public void ReleaseSlot(CharacterSlot slot)
	{
		if (slot == null || !slots.Remove(slot))
		{
			return;
		}
		if (null != slot.RootObject)
		{
			Destroy(slot.RootObject);
		}
	}

	private CharacterSlot CreateSlot(GameObject prefab, RectTransform parent, RectTransform anchor)
	{
		if (null == prefab)
		{
			return null;
		}
		CharacterSlot slot = new CharacterSlot();
		slot.RootObject = Instantiate(prefab);
		slot.RootObject.transform.SetParent(null != parent ? parent : anchor, false);
		slot.canvasGroup = slot.RootObject.GetComponent<CanvasGroup>();
		if (null == slot.canvasGroup)
		{
			slot.canvasGroup = slot.RootObject.AddComponent<CanvasGroup>();
		}
		slots.Add(slot);
		return slot;
	}
}
