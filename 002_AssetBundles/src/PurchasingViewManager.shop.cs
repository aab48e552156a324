/*
 * The names the lobby and the story scene use to open the purchasing view: SetVisible(true) opens
 * it as Show(true) does (false closes it), SetLocked(addCurrency) opens it with that flag.
 */
using UnityEngine;

public partial class PurchasingViewManager : MonoBehaviour
{
	public void SetVisible(bool visible)
	{
		if (visible)
		{
			Show(true);
		}
		else
		{
			Hide();
		}
	}

	public void SetLocked(bool showAndAddCurrency)
	{
		Show(showAndAddCurrency);
	}
}
