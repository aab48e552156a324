/*
 * An attribute that carries an int command index: -1 by default, or the cast value of a
 * CharacterEventKind.
 */
using UnityEngine;

public class CommandTypeAttribute : PropertyAttribute
{
    public readonly int commandIndex;

    public CommandTypeAttribute()
    {
        this.commandIndex = -1;
    }
    
    public CommandTypeAttribute(CharacterEventKind eventId)
    {
        commandIndex = (int)eventId;
    }

}
