// Stand-in for the FastJson plugin: real JSON (public fields and properties, lists, dictionaries, nested
// objects, enums as numbers or names) handed on to Newtonsoft.Json.
using System;
using Newtonsoft.Json;

public static class FastJson
{
	private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
	{
		DateParseHandling = DateParseHandling.None
	};

	public static string Serialize(object obj)
	{
		return JsonConvert.SerializeObject(obj, settings);
	}

	public static T Deserialize<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json, settings);
	}

	public static object Deserialize(string json, Type type)
	{
		return JsonConvert.DeserializeObject(json, type, settings);
	}
}
