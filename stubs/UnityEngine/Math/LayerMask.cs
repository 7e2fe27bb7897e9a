// Part of the stand-in for the Unity engine: LayerMask, with the project's layer table.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the game's own (as named by its Layers enum).
		static readonly string[] s_Names = BuildTable();

		static string[] BuildTable()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Player";
			names[9] = "Enemy";
			names[10] = "Weapon";
			names[11] = "Projectile";
			names[12] = "CarSurface";
			names[13] = "EPSUI";
			names[14] = "HUD";
			names[15] = "ShadowReceive";
			names[16] = "ThrownWeapons";
			names[17] = "DestroySurface";
			names[18] = "Bullet_PassThrough";
			names[31] = "UI3D";
			return names;
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask = new LayerMask();
			mask.m_Mask = intVal;
			return mask;
		}

		/// <summary>Index of the named layer, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName)
		{
			return layerName == null ? -1 : Array.IndexOf(s_Names, layerName);
		}

		/// <summary>Name of the layer, or an empty string for an unnamed one.</summary>
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_Names.Length)
			{
				return string.Empty;
			}
			return s_Names[layer] ?? string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
