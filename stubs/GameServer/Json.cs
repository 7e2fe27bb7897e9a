// Stand-in for the game's server: JSON in and out. Records are written by their public fields, the
// way the client's LitJson reads them back: MetaID as its text, ServerTime as its send form
// (seconds since 1970 with their fraction), MetaUTF8String as its escaped send form, enums as numbers.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	public static class Json
	{
		public static string Quote(string text)
		{
			return JsonSerializer.Serialize(text);
		}

		public static string Write(object value)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string)
			{
				sb.Append(Quote((string)value));
			}
			else if (value is MetaID)
			{
				sb.Append(Quote((string)(MetaID)value));
			}
			else if (value is ServerTime)
			{
				sb.Append(Quote(((ServerTime)value).SendString()));
			}
			else if (value is MetaUTF8String)
			{
				sb.Append(Quote(((MetaUTF8String)value).SendString()));
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is Enum)
			{
				sb.Append(Convert.ToInt32(value, CultureInfo.InvariantCulture));
			}
			else if (value is int || value is long)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is float || value is double)
			{
				double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				sb.Append(d.ToString(d == Math.Floor(d) ? "0.0" : "R", CultureInfo.InvariantCulture));
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						sb.Append(',');
					}
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
			}
			else
			{
				sb.Append('{');
				bool first = true;
				foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (!first)
					{
						sb.Append(',');
					}
					first = false;
					sb.Append(Quote(field.Name)).Append(':');
					Write(sb, field.GetValue(value));
				}
				sb.Append('}');
			}
		}
	}

	/// <summary>
	/// A message's values, as CardMessageMulti sends them.
	/// </summary>
	public class Request
	{
		public string sessionID = string.Empty;
		public string[] Strs = new string[0];
		public int[] Ints = new int[0];
		public string[] MIDs = new string[0];

		public static Request Parse(string data)
		{
			Request request = new Request();
			using (JsonDocument doc = JsonDocument.Parse(data))
			{
				JsonElement e;
				if (doc.RootElement.TryGetProperty("sessionID", out e) && e.ValueKind == JsonValueKind.String)
				{
					request.sessionID = e.GetString();
				}
				if (doc.RootElement.TryGetProperty("Strs", out e) && e.ValueKind == JsonValueKind.Array)
				{
					request.Strs = JsonSerializer.Deserialize<string[]>(e.GetRawText());
				}
				if (doc.RootElement.TryGetProperty("Ints", out e) && e.ValueKind == JsonValueKind.Array)
				{
					request.Ints = JsonSerializer.Deserialize<int[]>(e.GetRawText());
				}
				if (doc.RootElement.TryGetProperty("MIDs", out e) && e.ValueKind == JsonValueKind.Array)
				{
					request.MIDs = JsonSerializer.Deserialize<string[]>(e.GetRawText());
				}
			}
			return request;
		}

		public string Str(int i)
		{
			return i < Strs.Length ? Strs[i] : string.Empty;
		}

		public int Int(int i)
		{
			return i < Ints.Length ? Ints[i] : 0;
		}

		public string MID(int i)
		{
			return i < MIDs.Length ? MIDs[i] : string.Empty;
		}
	}
}
