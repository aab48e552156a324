/*
 * Mutable holder with public fields, no validation and independent flags.
 */
using System;

internal class ItemState
{
	public ItemState()
	{
	}

	public string Name;

	public int Index;

	public bool IsActive;

	public bool IsVisible;

	public bool IsLocked;
}
