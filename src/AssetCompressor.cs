/*
 * Reads a whole file, or takes bytes already in memory, runs them through LZ4Ash packing or
 * unpacking, and writes the resulting buffer to the destination path. The private Pack and Unpack
 * wrappers hold the only LZ4Ash calls, and their uint results are discarded.
 */
using BririTec.IO;
using UnityEngine;
using ZALVATIA;

public static class AssetCompressor
{
	#region METHODS main

	public static void CompressFile( string srcPath, string dstPath )
	{
		byte[] source = File.ReadAllBytes( srcPath );
		// Starts null; the output buffer comes back through the ref parameter.
		byte[] destination = null;

		Pack( ref source, ref destination );
		File.WriteAllBytes( dstPath, destination );
	}

	public static void DecompressFile( string srcPath, string dstPath )
	{
		byte[] source = File.ReadAllBytes( srcPath );
		byte[] destination = null;

		Unpack( ref source, ref destination );
		File.WriteAllBytes( dstPath, destination );
	}

	public static void DecompressBytes( byte[] src, string dstPath )
	{
		byte[] destination = null;

		Unpack( ref src, ref destination );
		File.WriteAllBytes( dstPath, destination );
	}

	#endregion

	#region METHODS packers

	static uint Pack( ref byte[] src, ref byte[] dst )
	{
		return LZ4Ash.Pack( ref src, ref dst );
	}

	static uint Unpack( ref byte[] src, ref byte[] dst )
	{
		return LZ4Ash.Unpack( ref src, ref dst );
	}

	#endregion
}
