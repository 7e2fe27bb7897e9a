using System;

/// <summary>
/// A player-typed text (names, mottos, chat) as sent to the server: its send form is the text's
/// UTF-8 bytes percent-escaped (Uri.EscapeDataString). new MetaUTF8String(text) takes the plain
/// text; a string converts to it implicitly from the send form, which is how LitJson fills
/// MetaUTF8String fields from JSON. text, ToString() and the conversion to string give the
/// plain text.
/// </summary>
public class MetaUTF8String
{
	public string text;

	public MetaUTF8String(string text)
	{
		this.text = text;
	}

	public static string Encode(string text)
	{
		return Uri.EscapeDataString(text ?? string.Empty);
	}

	public static implicit operator MetaUTF8String(string sendString)
	{
		return (sendString == null) ? null : new MetaUTF8String(Uri.UnescapeDataString(sendString));
	}

	public static implicit operator string(MetaUTF8String s)
	{
		return (s == null) ? null : s.text;
	}

	public string SendString()
	{
		return Encode(text);
	}

	public override string ToString()
	{
		return text;
	}
}
