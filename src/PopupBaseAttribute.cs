/*
 * Base for popup attributes, each of which names the module type it adds.
 */
using System;

public abstract class PopupBaseAttribute : Attribute
{
	public abstract Type GetModuleType();
}
