/*
 * Abstract base of the marker attributes that select properties to save.
 */
using System;

public abstract class SaveGameValueBase : Attribute
{
}
