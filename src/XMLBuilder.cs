/*
 * Holds the StringBuilder that node and value writers append to.
 */
using System.Text;

public class XMLBuilder
{
	public StringBuilder stringBuilder;

	public XMLBuilder()
	{
		stringBuilder = new StringBuilder();
	}
}
