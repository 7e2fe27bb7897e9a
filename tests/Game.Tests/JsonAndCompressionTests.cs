/*
 * Checks three round trips. An AssetList is serialized, read back, and has its lookup maps
 * rebuilt. A MakeItRainData list goes through FastJson. A file is compressed and then decompressed
 * back to the same bytes.
 */
using System.Collections.Generic;
using System.IO;
using ZALVATIA;
using Xunit;

public class JsonAndCompressionTests : EngineReset
{
	[Fact]
	public void AssetListWrittenWithLitJsonIsReadBackWithFastJson()
	{
		var list = new AssetList { dataVersion = 12 };
		list.assetInfo.Add(new AssetInfo("bundles/weapons/ak.unity3d", "Weapons/AK", "weapons/ak", "g-1", new[] { "bundles/shared.unity3d" }, false, true, false));
		list.assetInfo.Add(AssetInfo.CreateRuntimeAssetInfo("UI/Logo"));

		AssetList read = AssetList.DeSerialize(AssetList.Serialize(list));
		// The maps are rebuilt on the deserialized copy before any lookup by asset name or bundle
		// path is made.
		read.BuildAssetMaps();

		Assert.Equal(12, read.dataVersion);
		// The asset is found by the third constructor argument, and by its bundle path, the first
		// argument; both lookups must return the same instance.
		AssetInfo ak = read.FindAsset("weapons/ak");
		Assert.Equal("g-1", ak.guid);
		Assert.True(ak.compressedAsset);
		Assert.Equal(new List<string> { "bundles/shared.unity3d" }, ak.dependencyBundles);
		Assert.Same(ak, read.FindAssetInfoByBundle("bundles/weapons/ak.unity3d"));
		Assert.Null(read.FindAsset("missing"));
	}

	[Fact]
	public void GameDataListsRoundTripThroughFastJson()
	{
		var days = new List<MakeItRainData> { new MakeItRainData { day = 3, cashValue = 500, maxMultiplier = 2.5f, specialGacha = "gacha_gold" } };
		string json = ZalleLix.ToJson(days, ZalleLix.JsonLib.FastJson);
		List<MakeItRainData> read = ZalleLix.ToObject<List<MakeItRainData>>(json, ZalleLix.JsonLib.FastJson);
		Assert.Equal(3, read[0].day);
		Assert.Equal(500, read[0].cashValue);
		Assert.Equal(2.5f, read[0].maxMultiplier);
		Assert.Equal("gacha_gold", read[0].specialGacha);
	}

	[Fact]
	public void CompressedFileDecompressesToTheOriginal()
	{
		string dir = Path.Combine(Path.GetTempPath(), "assetcompressor-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		var original = new byte[20000];
		for (int i = 0; i < original.Length; i++)
		{
			// Each 97-byte cycle starts with 50 'a' bytes and continues with i % 13, so the data
			// repeats enough that the packed file must be smaller; for example, i = 60 gives 60 %
			// 13 = 8.
			original[i] = (byte)(i % 97 < 50 ? 'a' : i % 13);
		}
		File.WriteAllBytes(Path.Combine(dir, "src.bin"), original);

		AssetCompressor.CompressFile(Path.Combine(dir, "src.bin"), Path.Combine(dir, "packed.lz4"));
		AssetCompressor.DecompressFile(Path.Combine(dir, "packed.lz4"), Path.Combine(dir, "out.bin"));

		Assert.True(new FileInfo(Path.Combine(dir, "packed.lz4")).Length < original.Length);
		Assert.Equal(original, File.ReadAllBytes(Path.Combine(dir, "out.bin")));
		// The temporary directory is removed only when both assertions above pass.
		Directory.Delete(dir, true);
	}
}
