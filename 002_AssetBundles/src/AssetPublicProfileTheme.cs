/*
 * Stores one profile-screen theme as a Unity asset: an index, a theme variant, tint and text
 * colours, a brightness factor, an anthology value, a censored-build flag and seven sprite slots.
 * Other code reads the fields and calls the checks; nothing here changes state. Every method runs
 * the same seven-way null test over the sprite slots, with half returning true when all seven are
 * set and half returning the opposite. The casts send each comparison through UnityEngine.Object's
 * equality operator, so a reference to a destroyed or missing asset counts as empty, not only a C#
 * null.
 */
using UnityEngine;

/// <summary>
/// Adds an entry under the ROMANCE submenu of the Create menu. A new asset gets the default file
/// name and the field initializers below, and order 1 sets where the entry sits among its sibling
/// items.
/// </summary>
[CreateAssetMenu(fileName = "assetPublicProfileThemeX", menuName = "ROMANCE/Create assetPublicProfileThemeX", order = 1)]
public class AssetPublicProfileTheme : ScriptableObject
{
	/// <summary>
	/// Plain serialized integer with no range check in this class; it is zero until set in the
	/// inspector.
	/// </summary>
	public int index;

	/// <summary>
	/// Serialized per asset, and nothing here ties this variant to the colour fields below.
	/// </summary>
	public ThemeVariant colorTheme;

	/// <summary>
	/// Initializers such as this opaque white apply only when an asset is first created or reset.
	/// Values already saved in an existing asset override them.
	/// </summary>
	public Color gradientsColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Defaults to a multiplier of 1. No clamping is done here, so negative or very large values
	/// are stored unchanged.
	/// </summary>
	public float gradientsBrightness = 1f;

	public Color accentColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Starts at -1 rather than the int default of 0, and the class never checks it against any
	/// range.
	/// </summary>
	public int anthologyIndex = -1;

	/// <summary>
	/// Defaults to true, so a designer must clear it explicitly to mark a theme as unavailable in
	/// that build.
	/// </summary>
	public bool availableInCensoredBuild = true;

	/// <summary>
	/// These seven sprite fields are exactly the set that every check below tests. Adding another
	/// slot means editing each condition.
	/// </summary>
	public Sprite spriteBack;

	public Sprite spriteHeaderBig;

	public Sprite spriteHeaderBigRandom;

	public Sprite spriteHeaderSmall;

	public Sprite spriteHeaderHallOfFame;

	public Sprite spriteHeaderChat;

	public Sprite spriteHeaderAvatarBorder;

	/// <summary>
	/// Near-white, fully opaque default for header text.
	/// </summary>
	public Color headerTextColor = new Color(0.98039216f, 0.93333334f, 0.99215686f, 1f);

	/// <summary>
	/// White with reduced alpha by default, unlike the opaque colours above.
	/// </summary>
	public Color closeButtonColor = new Color(1f, 1f, 1f, 0.4627451f);

	/// <summary>
	/// Returns true when at least one of the seven slots is empty. The &amp;&amp; chain stops at
	/// the first empty slot: with only spriteHeaderChat unset, the first five tests pass and the
	/// sixth fails, so the body is skipped and true is returned without reading
	/// spriteHeaderAvatarBorder.
	/// </summary>
	public bool HasMissingSprite()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exact negation of HasMissingSprite: true only when all seven slots hold a live object. A
	/// freshly created asset, with every slot unset, returns false.
	/// </summary>
	public bool AllSpritesAssigned()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gives the same result as HasMissingSprite for every combination of slots.
	/// </summary>
	public bool SpritesNotReady()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True if any slot is empty. A sprite whose asset was deleted after assignment also makes this
	/// true, because the Object operator treats it as null.
	/// </summary>
	public bool SpriteSetIncomplete()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only when every slot is set, matching AllSpritesAssigned.
	/// </summary>
	public bool AllSpritesBound()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same test as AllSpritesAssigned: a single empty slot anywhere in the chain yields false.
	/// </summary>
	public bool SpriteSetReady()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when any of the seven slots is empty, like HasMissingSprite.
	/// </summary>
	public bool HasUnsetSprite()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns false only when all seven sprites are present; otherwise true.
	/// </summary>
	public bool LacksSprites()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same result as HasMissingSprite. The order of the tests affects only which slot stops
	/// evaluation, not the result.
	/// </summary>
	public bool MissingAnySprite()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True when at least one slot is empty, not only when all are. With six sprites set and one
	/// missing, it still returns true.
	/// </summary>
	public bool SpriteSlotsEmpty()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks only that the seven references are non-null in Unity's sense. It does not load or
	/// inspect the sprites, and it matches AllSpritesAssigned.
	/// </summary>
	public bool SpritesFullyLoaded()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Negation of AllSpritesAssigned over the same seven fields.
	/// </summary>
	public bool AnySpriteUnset()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True whenever any slot is empty, the same as HasMissingSprite.
	/// </summary>
	public bool NotFullySpriteBound()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Also true when no slot is set at all, not only when some are: with all seven empty, the
	/// first test fails and true is returned.
	/// </summary>
	public bool SpritesPartlySet()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only when all seven slots are filled, as in AllSpritesAssigned.
	/// </summary>
	public bool AllSpriteSlotsFilled()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True if any slot is empty, matching HasMissingSprite.
	/// </summary>
	public bool SpriteGapExists()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same condition as AllSpritesAssigned, returning true only for a full set.
	/// </summary>
	public bool SpriteSetComplete()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only when every one of the seven references is live.
	/// </summary>
	public bool AllSpritesPresent()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true for one or more empty slots, like HasMissingSprite.
	/// </summary>
	public bool SpriteSetHasGaps()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Tests only the seven sprite fields; the colour, index and flag fields never affect the
	/// result. It returns true if any sprite is empty.
	/// </summary>
	public bool AnyAssetSlotEmpty()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True when all seven sprite references are set, matching AllSpritesAssigned.
	/// </summary>
	public bool SpriteRefsComplete()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Negation of SpriteRefsComplete: true when any slot is empty.
	/// </summary>
	public bool SpriteRefsMissing()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only for a complete set of seven sprites, like AllSpritesAssigned.
	/// </summary>
	public bool SpriteBindingsReady()
	{
		if ((Object)null != (Object)(object)spriteBack && (Object)null != (Object)(object)spriteHeaderBig && (Object)null != (Object)(object)spriteHeaderBigRandom && (Object)null != (Object)(object)spriteHeaderSmall && (Object)null != (Object)(object)spriteHeaderHallOfFame && (Object)null != (Object)(object)spriteHeaderChat && (Object)null != (Object)(object)spriteHeaderAvatarBorder)
		{
			return true;
		}
		return false;
	}
}
