/// <summary>
/// Appends one element whose name and text are inserted verbatim, without escaping.
/// </summary>
public static class XMLBuilderValue
{
	public static void Write(XMLBuilder xb, string valueName, string valueValue)
	{
		xb.stringBuilder.AppendFormat("<{0}>{1}</{0}>\r\n", valueName, valueValue);
	}
}
