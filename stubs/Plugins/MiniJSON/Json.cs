// Stand-in for the MiniJSON library: real JSON handed on to Newtonsoft.Json. Deserialize gives MiniJSON's
// shapes: Dictionary<string, object>, List<object>, string, long, double, bool or null. The meaning of
// the two bool arguments of the 3-argument Deserialize is not known from the callers; they are ignored.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json, bool flag1, bool flag2)
		{
			if (json == null)
			{
				return null;
			}
			JsonReader reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
			return ToPlain(JToken.ReadFrom(reader));
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		private static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
			case JTokenType.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JProperty property in ((JObject)token).Properties())
				{
					dict[property.Name] = ToPlain(property.Value);
				}
				return dict;
			case JTokenType.Array:
				List<object> list = new List<object>();
				foreach (JToken item in (JArray)token)
				{
					list.Add(ToPlain(item));
				}
				return list;
			case JTokenType.Integer:
				return token.Value<long>();
			case JTokenType.Float:
				return token.Value<double>();
			case JTokenType.Boolean:
				return token.Value<bool>();
			case JTokenType.Null:
				return null;
			default:
				return token.ToString();
			}
		}
	}
}
