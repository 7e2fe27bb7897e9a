using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The meta jobs of issue 10 that the first meta tests leave: each run once through the game's classes.</summary>
public class MetaJobsTests : EngineReset
{
	[Fact]
	public void G4_CardArtTakesASlotPerImageAndFreesItWhenTheLastCardLetsGo()
	{
		CardMaterialManager materials = MonoSingletonAuto<CardMaterialManager>.Instance;
		List<string> loaded = new List<string>();
		// as a card UI: once the material is there the card adds its reference
		AssetManager.AssetLoadedDelegate onLoaded = aref =>
		{
			if (materials.AddAsset(aref.AssetPath))
			{
				loaded.Add(aref.AssetPath);
			}
		};

		// the large card slots (four) all take an image; a fifth finds no free slot
		for (int i = 0; i < 4; i++)
		{
			Assert.True(materials.LoadAsset("Cards/G4Large" + i + ".mat", onLoaded, CardDefinitionManager.CardGFXType.Large));
		}
		Assert.False(materials.LoadAsset("Cards/G4Large4.mat", onLoaded, CardDefinitionManager.CardGFXType.Large));
		Assert.True(materials.AreAssetsLoading());
		for (int i = 0; i < 3; i++)
		{
			PlayerLoop.RunFrame(0.02f);
		}
		Assert.False(materials.AreAssetsLoading());
		Assert.Equal(4, loaded.Count);
		Assert.NotNull(AssetManager.FindAsset("Cards/G4Large2.mat").Asset);

		// a small card goes to its own slots; a material no slot holds is let go at once
		Assert.True(materials.LoadAsset("Cards/G4Small.mat", onLoaded, CardDefinitionManager.CardGFXType.Small));
		Assert.False(materials.AddAsset("Cards/G4NoSlot.mat"));

		// the last card that shows an image releases it: its slot takes the next image
		materials.RemoveAsset("Cards/G4Large2.mat");
		Assert.Null(AssetManager.FindAsset("Cards/G4Large2.mat"));
		Assert.True(materials.LoadAsset("Cards/G4Large4.mat", onLoaded, CardDefinitionManager.CardGFXType.Large));
		PlayerLoop.RunFrame(0.02f);
		PlayerLoop.RunFrame(0.02f);
		Assert.Contains("Cards/G4Large4.mat", loaded);
		Assert.Contains("Cards/G4Small.mat", loaded);

		// leaving the menus unloads every image
		materials.Reset();
		Assert.Null(AssetManager.FindAsset("Cards/G4Large0.mat"));
		Assert.Null(AssetManager.FindAsset("Cards/G4Small.mat"));
	}
}
