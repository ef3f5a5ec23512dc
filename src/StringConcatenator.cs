using System.Text;

/// <summary>
/// Shared string builder: Add chains parts, getString returns the text and empties the buffer.
/// </summary>
public class StringConcatenator
{
	public static readonly StringConcatenator Instance = new StringConcatenator();
	readonly StringBuilder builder = new StringBuilder();

	public StringConcatenator Add(string part)
	{
		builder.Append(part);
		return this;
	}

	public string getString()
	{
		string text = builder.ToString();
		builder.Length = 0;
		return text;
	}
}
