/*
 * Request kinds held as 64-bit values 100, 101 and 102, marked with the Flags attribute.
 */
using System;

[Flags]
internal enum RequestKind : ulong
{
    FIRST_OPEN_REQUEST = 100,
    SESSION_REQUEST = 101,
    INAPP_EVENT_REQUEST = 102
}
