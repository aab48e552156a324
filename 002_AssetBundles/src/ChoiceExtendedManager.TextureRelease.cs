/*
 * Render texture hand-back of ChoiceExtendedManager on disable.
 */
using UnityEngine;

public partial class ChoiceExtendedManager : MonoBehaviour
{
	/// <summary>
	/// Gives every pooled character render texture back and removes the character objects, the
	/// player characters first, then the non-player characters, so a disabled panel holds no slot
	/// of the shared pool.
	/// </summary>
	private void ReleaseCharacterRenderTextures()
	{
		ClearPlayerCharacters();
		ClearNonPlayerCharacters();
	}
}
