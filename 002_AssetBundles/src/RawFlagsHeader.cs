/*
 * Unpacked header fields: a short index, level and slot bytes, a ushort size and four flags.
 */
using System;

internal struct RawFlagsHeader
{
    public short Index;
    public byte Level;
    public byte Slot;
    public ushort Width;
    public ushort Height;
    public bool IsLocked;
    public bool IsHidden;
    public bool IsFavorite;
    public bool IsNew;
}
