namespace BririTec.IO
{
	/// <summary>
	/// Directory access for the game, handed on to System.IO.Directory.
	/// </summary>
	public static class Directory
	{
		public static bool Exists(string path)
		{
			return System.IO.Directory.Exists(path);
		}

		public static string[] GetFiles(string path, string searchPattern)
		{
			return System.IO.Directory.GetFiles(path, searchPattern);
		}
	}
}
