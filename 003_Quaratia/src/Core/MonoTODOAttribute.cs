/*
 * Marker attribute with an optional message argument; neither constructor keeps any state.
 */
using System;

namespace Quaratia.Core;

public class MonoTODOAttribute : Attribute
{
    public MonoTODOAttribute()
    {
    }

    public MonoTODOAttribute(string message)
    {
    }
}
