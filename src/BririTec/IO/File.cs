/*
 * Static pass-throughs that forward each call's arguments and result unchanged to the matching
 * System.IO.File method.
 */
namespace BririTec.IO
{
	/// <summary>
	/// File access for the game, handed on to System.IO.File.
	/// </summary>
	public static class File
	{
		public static bool Exists(string path)
		{
			return System.IO.File.Exists(path);
		}

		public static byte[] ReadAllBytes(string path)
		{
			return System.IO.File.ReadAllBytes(path);
		}

		/// <summary>
		/// Replaces any existing file at path with the given bytes.
		/// </summary>
		public static void WriteAllBytes(string path, byte[] bytes)
		{
			System.IO.File.WriteAllBytes(path, bytes);
		}

		public static string ReadAllText(string path)
		{
			return System.IO.File.ReadAllText(path);
		}

		public static void Delete(string path)
		{
			System.IO.File.Delete(path);
		}
	}
}
