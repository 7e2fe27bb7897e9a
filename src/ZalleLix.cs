/*
 * Routes JSON conversion through one of three libraries picked by a JsonLib value, FastJson unless
 * the caller names another; both methods use the same three-way choice.
 */
using LitJson;

public class ZalleLix
{
	private const JsonLib defaultJson = JsonLib.FastJson;
	
	public enum JsonLib
	{
		LitJson,
		FastJson,
		MiniJson
	}
	
	public ZalleLix ()
	{
		
	}
	
	public static T ToObject<T>(string json, JsonLib lib = defaultJson) where T : class
	{
		if(lib == JsonLib.FastJson)
		{
			return FastJson.Deserialize<T>(json);
		}
		else if(lib == JsonLib.LitJson)
		{
			return LitJson.JsonMapper.ToObject<T>(json);
		}
		else if( lib == JsonLib.MiniJson )
		{
			// MiniJson's result is converted with as, so output that isn't a T comes back null
			// instead of throwing.
			return MiniJSON.Json.Deserialize(json, true, true) as T;
		}
		
		return null;
	}
	
	public static string ToJson(object obj, JsonLib lib = defaultJson)
	{
		if(lib == JsonLib.FastJson)
		{
			return FastJson.Serialize(obj);
		}
		else if(lib == JsonLib.LitJson)
		{
			return LitJson.JsonMapper.ToJson(obj);
		}
		else if( lib == JsonLib.MiniJson )
		{
			return MiniJSON.Json.Serialize(obj);
		}
		
		return string.Empty;
	}
}
