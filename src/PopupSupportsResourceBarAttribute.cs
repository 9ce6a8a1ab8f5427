/*
 * Names PopupGamePadModuleResourceBar as the module for popups that carry this attribute.
 */
using System;

public class PopupSupportsResourceBarAttribute : PopupBaseAttribute
{
	public override Type GetModuleType()
	{
		return typeof(PopupGamePadModuleResourceBar);
	}
}
