// Stand-in for Prime31's Utils: logObject writes the object to the log.
namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			UnityEngine.Debug.Log(obj);
		}
	}
}
