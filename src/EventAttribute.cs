/*
 * Attribute for marking a field so a property drawer can pick it up, with an optional default
 * value that stays null when the parameterless constructor is used.
 */
using UnityEngine;

public class EventAttribute : PropertyAttribute
{
    public readonly string defaultValue;

    public EventAttribute()
    {
    }

    public EventAttribute(string defaultValue)
    {
        this.defaultValue = defaultValue;
    }
}
