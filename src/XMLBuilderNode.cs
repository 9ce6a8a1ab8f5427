/*
 * Writes the opening tag when constructed and the closing tag on Dispose, so a using block
 * brackets nested content.
 */
using System;

public class XMLBuilderNode : IDisposable
{
	private XMLBuilder mXMLBuilder;

	private string mNodeName;

	public XMLBuilderNode(XMLBuilder xb, string nodeName)
	{
		mXMLBuilder = xb;
		mNodeName = nodeName;
		xb.stringBuilder.AppendFormat("<{0}>\r\n", nodeName);
	}

	public void Dispose()
	{
		mXMLBuilder.stringBuilder.AppendFormat("</{0}>\r\n", mNodeName);
	}
}
