// Part of the stand-in for the Unity engine: renderers, MeshFilter and StaticBatchingUtility.
// Nothing is drawn; renderers keep what is set on them, and bounds come from the mesh and transform.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] materialArray = new Material[0];
		private bool instanced;

		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public bool useLightProbes;

		public bool isPartOfStaticBatch { get; internal set; }

		public Material sharedMaterial
		{
			get { return materialArray.Length > 0 ? materialArray[0] : null; }
			set
			{
				Material[] array = materialArray.Length == 0 ? new Material[1] : (Material[])materialArray.Clone();
				array[0] = value;
				materialArray = array;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])materialArray.Clone(); }
			set { materialArray = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>The renderer's own copies of its materials, made on first use (as in Unity).</summary>
		public Material material
		{
			get
			{
				InstanceMaterials();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				instanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				InstanceMaterials();
				return sharedMaterials;
			}
			set
			{
				sharedMaterials = value;
				instanced = true;
			}
		}

		private void InstanceMaterials()
		{
			if (instanced)
			{
				return;
			}
			instanced = true;
			Material[] copies = new Material[materialArray.Length];
			for (int i = 0; i < materialArray.Length; ++i)
			{
				if (materialArray[i] != null)
				{
					Material copy = new Material(materialArray[i]);
					copy.name = materialArray[i].name + " (Instance)";
					copies[i] = copy;
				}
			}
			materialArray = copies;
		}

		internal virtual Mesh BoundsMesh
		{
			get { return null; }
		}

		/// <summary>World-space box around the mesh (a point at the transform when there is no mesh).</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				if (mesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = mesh.bounds;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int i = 0; i < 8; ++i)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
					Vector3 p = transform.TransformPoint(corner);
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Mesh BoundsMesh
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Mesh sharedMesh;
		public Transform rootBone;
		public bool updateWhenOffscreen;

		internal override Mesh BoundsMesh
		{
			get { return sharedMesh; }
		}
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		private Mesh shared;
		private bool instanced;

		public Mesh sharedMesh
		{
			get { return shared; }
			set
			{
				shared = value;
				instanced = false;
			}
		}

		/// <summary>The filter's own copy of its mesh, made on first use (a new mesh when there is none).</summary>
		public Mesh mesh
		{
			get
			{
				if (!instanced || shared == null)
				{
					shared = shared == null ? new Mesh() : new Mesh(shared);
					instanced = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				instanced = true;
			}
		}
	}

	public static class StaticBatchingUtility
	{
		/// <summary>Marks the mesh renderers of the given objects as batched; nothing else changes.</summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
			foreach (GameObject go in gos)
			{
				MeshRenderer renderer = go != null ? go.GetComponent<MeshRenderer>() : null;
				if (renderer != null && go.GetComponent<MeshFilter>() != null)
				{
					renderer.isPartOfStaticBatch = true;
				}
			}
		}
	}
}
