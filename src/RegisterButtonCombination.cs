/*
 * A repeatable class attribute that registers a button combination: its button codes, an order,
 * and either a fixed description or a description getter found by reflection. An optional
 * allow-method name lets CheckIfButtonCombiAllowed call a non-public instance method on the
 * handler to ask whether the combination is permitted right now.
 */
using System;
using System.Reflection;

[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
public class RegisterButtonCombination : Attribute
{
	public int[]    ButtonCombis;
	public string   CombiDescription;
	public string	AllowMethod;
	public MethodInfo descriptionGetter;
	public int		Order;

	public RegisterButtonCombination(string combiDescription, string allowedMethod, int order, params int[] buttonCombis)
	{
		ButtonCombis = buttonCombis;
		CombiDescription = combiDescription;
		AllowMethod = allowedMethod;
		Order = order;
	}

	public RegisterButtonCombination(string combiDescription, int order, params int[] buttonCombis)
	{
		ButtonCombis = buttonCombis;
		CombiDescription = combiDescription;
		AllowMethod = string.Empty;
		Order = order;
	}

	public RegisterButtonCombination (Type t, string methodName, int order, params int[] buttonCombis)
	{
		ButtonCombis = buttonCombis;
		CombiDescription = string.Empty;
		AllowMethod = string.Empty;

		// With these flags GetMethod matches only non-public instance methods; descriptionGetter
		// stays null if no such method exists.
		descriptionGetter = t.GetMethod(methodName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance); 
		Order = order;
	}

	public RegisterButtonCombination (Type t, string methodName, string allowedMethod, int order, params int[] buttonCombis)
	{
		ButtonCombis = buttonCombis;
		CombiDescription = string.Empty;
		AllowMethod = allowedMethod;

		descriptionGetter = t.GetMethod(methodName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance); 
		Order = order;
	}

	public static bool CheckIfButtonCombiAllowed(RegisterButtonCombination combi, object handler)
	{
		// A null or empty AllowMethod always allows the combination; otherwise the named method
		// must return a bool, or the cast throws.
		if (!string.IsNullOrEmpty(combi.AllowMethod))
		{
			Type type = handler.GetType();
			return (bool)type.InvokeMember(combi.AllowMethod, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, handler, null);
		}
		return true;
	}
}
