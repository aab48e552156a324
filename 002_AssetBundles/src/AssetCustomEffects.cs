/*
 * A ScriptableObject, created from the asset menu, that holds one effect's id, event kind, shader,
 * noise and mask textures, default duration, parameter vector and animation-scale factor.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "assetCustomEffectsX", menuName = "ROMANCE/Create assetCustomEffects", order = 1)]
public class AssetCustomEffects : ScriptableObject
{
	public int index;

	public string effectId = "";

	public CharacterEventKind effectType;

	public Shader shader;

	public Texture2D noiseTexture;

	public Texture2D maskTexture;

	public float defaultDuration = 0.4f;

	public Vector4 params0 = Vector4.zero;

	public float animationScaleImpact = 1f;
}
