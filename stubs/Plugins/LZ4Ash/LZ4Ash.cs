// Stand-in for the LZ4Ash compression plugin: real LZ4 handed on to K4os.Compression.LZ4 (LZ4Pickler
// format, so what Pack writes Unpack reads back; files of the original plugin's own format are not read).
using K4os.Compression.LZ4;

public static class LZ4Ash
{
	public static uint Pack(ref byte[] src, ref byte[] dst)
	{
		dst = LZ4Pickler.Pickle(src);
		return (uint)dst.Length;
	}

	public static uint Unpack(ref byte[] src, ref byte[] dst)
	{
		dst = LZ4Pickler.Unpickle(src);
		return (uint)dst.Length;
	}
}
