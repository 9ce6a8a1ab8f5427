/*
 * Names PopupGamepadModuleTriggerHandler as the module for popups that carry this attribute.
 */
using System;

public class PopupHandleGamepadTriggerAttribute : PopupBaseAttribute
{
	public override Type GetModuleType()
	{
		return typeof(PopupGamepadModuleTriggerHandler);
	}
}
