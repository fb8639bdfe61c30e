/*
 * Marks a notification class with the event name the converter maps to it; Name returns that name
 * unchanged.
 */
using System;

namespace Utilities;

[AttributeUsage(AttributeTargets.Class)]
internal class NotificationNameAttribute : Attribute
{
    private readonly string _name;

    public NotificationNameAttribute(string name)
    {
        _name = name;
    }

    public string Name()
    {
        return _name;
    }
}
