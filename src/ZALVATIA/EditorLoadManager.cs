/*
 * Registers typed adapters and property setters with DelegateSupport so that component members can
 * be called through an untyped target and object array. It also defines PrefabRoot, which pairs
 * prefab components with integer file IDs. The static constructor runs once and passes f0 to f12
 * to DelegateSupport, keyed by generic target type and, for setters, by property name. PrefabRoot
 * keeps two serialized parallel arrays. FindComponent scans them by ID, while FindFileID builds an
 * instance-ID cache on first use and falls back to a scan. Destroying a PrefabRoot nulls both
 * arrays, so no lookup may follow it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ZALVATIA {
	// List of Unity assemblies searched by the Prefab Linker.
	// Strings in this file control static linking.
	//
	// Because this is a generated file, do not modify!
	//
	internal static class PrefabLinkGlobals {
		/// <summary>
		/// The assembly names list. Each string is a full component type name followed by the assembly it is located in,
		/// in the form "<TypeName>, <AssemblyName>".
		/// </summary>
		public static string[] PrefabLinkGlobalAssemblies = new string[] {
		"UnityEngine.Animator, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.Camera, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.Light, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.Rigidbody, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.Transform, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.MeshRenderer, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.MeshFilter, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.MeshCollider, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.BoxCollider, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		"UnityEngine.CapsuleCollider, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
		};
		/// <summary>
		/// The string table of property names used by the linked components.
		/// </summary>
		public static string[] PrefabLinkGlobalStrings = new string[] {
		"enabled",
		"EditorOnly",
		"localPosition",
		"localRotation",
		"localScale",
		"castShadows",
		"lightmapIndex",
		"lightmapTilingOffset",
		"receiveShadows",
		"useLightProbes",
		"m_ScaleInLightmap",
		"convex",
		"isTrigger",
		"material",
		"mesh",
		"smoothSphereCollisions",
		"size",
		"center",
		"radius",
		"height",
		"direction",
		};
		/// <summary>
		/// The legacy string table of capitalized property names.
		/// </summary>
		public static string[] PrefabLinkGlobalStrings_Legacy = new string[] {
		"Enabled",
		"LocalPosition",
		"LocalRotation",
		"LocalScale",
		"CastShadows",
		"LightmapIndex",
		"LightmapTilingOffset",
		"ReceiveShadows",
		"UseLightProbes",
		"Convex",
		"IsTrigger",
		"Material",
		"Mesh",
		"SmoothSphereCollisions",
		};

		// The properties referenced below are kept from being removed
		// by the managed code stripping process.
		static bool forceLinkMethods = false;


		/// <summary>
		/// Casts d__ back to Action&lt;Transform, Vector3&gt; and calls it with the target and the
		/// unboxed parms__[0]. It returns null because an Action has no result. A delegate of
		/// another signature or a wrong-typed argument throws InvalidCastException, and an empty
		/// parms__ throws IndexOutOfRangeException. f1 to f7 follow the same pattern for their own
		/// type pairs.
		/// </summary>
		static Func<object, object[], Delegate, object> f0 = (target__, parms__, d__) =>
		{
			((Action<UnityEngine.Transform, UnityEngine.Vector3>)d__)((UnityEngine.Transform)target__, (UnityEngine.Vector3)parms__[0]);
			return null;
		};
		static Func<object, object[], Delegate, object> f1 = (target__, parms__, d__) =>
		{
			((Action<UnityEngine.Transform, UnityEngine.Quaternion>)d__)((UnityEngine.Transform)target__, (UnityEngine.Quaternion)parms__[0]);
			return null;
		};
		static Func<object, object[], Delegate, object> f2 = (target__, parms__, d__) =>
		{
			((Action<UnityEngine.Renderer, System.Boolean>)d__)((UnityEngine.Renderer)target__, (System.Boolean)parms__[0]);
			return null;
		};
		static Func<object, object[], Delegate, object> f3 = (target__, parms__, d__) =>
		{
			((Action<UnityEngine.ParticleSystem, System.Boolean>)d__)((UnityEngine.ParticleSystem)target__, (System.Boolean)parms__[0]);
			return null;
		};
		static Func<object, object[], Delegate, object> f4 = (target__, parms__, d__) =>
		{
			((Action<UnityEngine.Collider, System.Boolean>)d__)((UnityEngine.Collider)target__, (System.Boolean)parms__[0]);
			return null;
		};
		static Func<object, object[], Delegate, object> f5 = (target__, parms__, d__) =>
		{
			((Action<UnityEngine.Collider, System.Single>)d__)((UnityEngine.Collider)target__, (System.Single)parms__[0]);
			return null;
		};
		static Func<object, object[], Delegate, object> f6 = (target__, parms__, d__) =>
		{
			((Action<UnityEngine.MeshCollider, System.Boolean>)d__)((UnityEngine.MeshCollider)target__, (System.Boolean)parms__[0]);
			return null;
		};
		static Func<object, object[], Delegate, object> f7 = (target__, parms__, d__) =>
		{
			((Action<UnityEngine.MeshCollider, UnityEngine.Mesh>)d__)((UnityEngine.MeshCollider)target__, (UnityEngine.Mesh)parms__[0]);
			return null;
		};

		/// <summary>
		/// Getter adapters ignore parms__ and return the boxed Vector2, or Vector3 in f9, produced
		/// by the Func, so the caller gets a value rather than null.
		/// </summary>
		static Func<object, object[], Delegate, object> f8 = (target__, parms__, d__) => { return ((Func<UIElement, UnityEngine.Vector2>)d__)((UIElement)target__); };
		static Func<object, object[], Delegate, object> f9 = (target__, parms__, d__) => { return ((Func<UIElement, UnityEngine.Vector3>)d__)((UIElement)target__); };


		// 10
		static Func<object, object[], object> fa = (target, parms) =>
		{
			((UnityEngine.Transform)target).localPosition = (UnityEngine.Vector3)parms[0];
			// Unlike f0 to f9, these setters take no delegate and assign the property directly on
			// the cast target. Passing a Vector2 here, for example, fails the Vector3 unboxing
			// with InvalidCastException.
			return null;
		};

		// 11
		static Func<object, object[], object> fb = (target, parms) =>
		{
			((UnityEngine.Transform)target).localRotation = (UnityEngine.Quaternion)parms[0];
			return null;
		};

		// 12
		static Func<object, object[], object> fc = (target, parms) =>
		{
			((UnityEngine.Transform)target).localScale = (UnityEngine.Vector3)parms[0];
			return null;
		};

		// 13
		static Func<object, object[], object> fd = (target, parms) =>
		{
			((UnityEngine.Renderer)target).castShadows = (bool)parms[0];
			return null;
		};

		// 14
		static Func<object, object[], object> fe = (target, parms) =>
		{
			((UnityEngine.Renderer)target).receiveShadows = (bool)parms[0];
			return null;
		};

		// 15
		static Func<object, object[], object> ff = (target, parms) =>
		{
			((UnityEngine.Collider)target).enabled = (bool)parms[0];
			return null;
		};

		// 16
		static Func<object, object[], object> f10 = (target, parms) =>
		{
			((UnityEngine.Collider)target).isTrigger = (bool)parms[0];
			return null;
		};

		// 17
		static Func<object, object[], object> f11 = (target, parms) =>
		{
			((UnityEngine.BoxCollider)target).size = (UnityEngine.Vector3)parms[0];
			return null;
		};

		// 18
		static Func<object, object[], object> f12 = (target, parms) =>
		{
			((UnityEngine.BoxCollider)target).center = (UnityEngine.Vector3)parms[0];
			return null;
		};

		/// <summary>
		/// C# runs the static field initializers before this body, so f0 to f12 are already
		/// assigned when they are passed in.
		/// </summary>
		static PrefabLinkGlobals()
		{
			// Each generic pair matches the casts inside its adapter. For example, f0 is
			// registered under <Transform, Vector3> and casts d__ to Action<Transform, Vector3>.
			DelegateSupport.RegisterActionType<UnityEngine.Transform, UnityEngine.Vector3>(f0);
			DelegateSupport.RegisterActionType<UnityEngine.Transform, UnityEngine.Quaternion>(f1);
			DelegateSupport.RegisterActionType<UnityEngine.Renderer, System.Boolean>(f2);
			DelegateSupport.RegisterActionType<UnityEngine.ParticleSystem, System.Boolean>(f3);
			DelegateSupport.RegisterActionType<UnityEngine.Collider, System.Boolean>(f4);
			DelegateSupport.RegisterActionType<UnityEngine.Collider, System.Single>(f5);
			DelegateSupport.RegisterActionType<UnityEngine.MeshCollider, System.Boolean>(f6);
			DelegateSupport.RegisterActionType<UnityEngine.MeshCollider, UnityEngine.Mesh>(f7);
			DelegateSupport.RegisterFunctionType<UIElement, UnityEngine.Vector2>(f8);
			DelegateSupport.RegisterFunctionType<UIElement, UnityEngine.Vector3>(f9);
			// Every property name registered here also appears in PrefabLinkGlobalStrings.
			DelegateSupport.RegisterSetMethod<UnityEngine.Transform>("localPosition", fa);
			DelegateSupport.RegisterSetMethod<UnityEngine.Transform>("localRotation", fb);
			DelegateSupport.RegisterSetMethod<UnityEngine.Transform>("localScale", fc);
			// fd and fe cast to Renderer, the base class of MeshRenderer, so the MeshRenderer
			// registration satisfies their cast.
			DelegateSupport.RegisterSetMethod<UnityEngine.MeshRenderer>("castShadows", fd);
			DelegateSupport.RegisterSetMethod<UnityEngine.MeshRenderer>("receiveShadows", fe);
			// ff and f10 cast to the base Collider, so the same setter instance serves both the
			// BoxCollider and the MeshCollider registrations.
			DelegateSupport.RegisterSetMethod<UnityEngine.BoxCollider>("enabled", ff);
			DelegateSupport.RegisterSetMethod<UnityEngine.MeshCollider>("enabled", ff);
			DelegateSupport.RegisterSetMethod<UnityEngine.BoxCollider>("isTrigger", f10);
			DelegateSupport.RegisterSetMethod<UnityEngine.MeshCollider>("isTrigger", f10);
			// size and center are registered only for BoxCollider, because f11 and f12 cast to
			// BoxCollider and would throw on any other collider.
			DelegateSupport.RegisterSetMethod<UnityEngine.BoxCollider>("size", f11);
			DelegateSupport.RegisterSetMethod<UnityEngine.BoxCollider>("center", f12);
			if (forceLinkMethods) {
				float intensity = ((UnityEngine.Light)null).intensity = 0;
				float range = ((UnityEngine.Light)null).range = 0;
				float fieldOfView = ((UnityEngine.Camera)null).fieldOfView = 0;
				float emissionRate = ((UnityEngine.ParticleSystem)null).emissionRate = 0;
				bool enableEmission = ((UnityEngine.ParticleSystem)null).enableEmission = false;
			}
		}
	}

	// The PrefabRoot component is a core system of the Prefab Linker. A PrefabRoot
	// is attached to prefabs and stores the file IDs of the prefab's components,
	// allowing components to be looked up by file ID and file IDs by component.
	//
	// Because this is a generated file, do not modify!
	//
	[ExecuteInEditMode]
	public
	sealed class PrefabRoot : MonoBehaviour 
	{
		/// <summary>
		/// The ID at each index belongs to the component at the same index in fileComponents. Both
		/// arrays must keep equal lengths, because each lookup loops over one array's length while
		/// indexing the other.
		/// </summary>
		[SerializeField] private
		int[] fileIDs;
		[SerializeField] private
		Component[] fileComponents;
		[SerializeField] private
		int prefabGuid;
		
		public
		int PrefabGuid { get { return prefabGuid; } }
		
		/// <summary>
		/// This cache is not serialized, so it is null after loading. Only the first FindFileID
		/// call builds it, and it is not rebuilt afterwards.
		/// </summary>
		private Dictionary<int, int> componentToFileIDDictionary;
		
		/// <summary>
		/// Returns the component paired with the first matching ID, or null if none matches. For
		/// example, fileIDs {7, 9} with fileID 9 returns fileComponents[1].
		/// </summary>
		public Component FindComponent(int fileID) 
		{
			for(int index = 0, length = fileIDs.Length; index < length; index++) 
				if(fileIDs[index] == fileID) 
					return fileComponents[index];
		
			return null;
		}
		
		/// <summary>
		/// Example with components A and B holding IDs 100 and 200: the first call for B builds the
		/// cache and returns 200. A later call for an absent component C misses the cache, scans,
		/// and returns 0.
		/// </summary>
		public int FindFileID(Component comp) 
		{
			int components = fileComponents.Length;
			if(components > 0) {
				int compID = comp.GetInstanceID();
				// The first call returns the build's result directly, so a component absent from
				// the cache gets 0 here without the scan below.
				if(componentToFileIDDictionary == null) return BuildComponentToFileIDDictionary(compID);
				if(componentToFileIDDictionary.TryGetValue(compID, out int result)) return result;
			}
			
			// This is reached on a cache miss or when the arrays are empty. With no components the
			// loop does nothing and 0 is returned.
			for (int i = 0; i < components; i++)
				if(fileComponents[i] == comp)
					return fileIDs[i];

			return 0;
		}
		
		/// <summary>
		/// Fills the cache and, in the same pass, records the file ID for tstCompID so the caller
		/// needs no second lookup. With a duplicate instance ID, the later index overwrites the
		/// earlier one in both the cache and the result.
		/// </summary>
		private int BuildComponentToFileIDDictionary(int tstCompID)
		{
			int components = fileComponents.Length;
			componentToFileIDDictionary = new Dictionary<int, int>(components);
			int result = 0;
			for (int i = 0; i < components; i++)
			{
				Component component = fileComponents[i];
				// Unity's bool conversion is false for null and destroyed components, so such
				// entries are left out of the cache.
				if(component)
				{
					int fileID = fileIDs[i];
					int compID = fileComponents[i].GetInstanceID();
					if(compID == tstCompID) result = fileID;
					componentToFileIDDictionary[compID] = fileID;
				}
			}
			return result;
		}
		
		
		/// <summary>
		/// Because of [ExecuteInEditMode], this also runs when the object is destroyed in the
		/// editor.
		/// </summary>
		public void OnDestroy() {
			ReleaseObjectReferences();
		}

		/// <summary>
		/// Clear references to objects used when storing the template to allow their destruction and garbage collection.
		/// </summary>
		internal void ReleaseObjectReferences() {
			// Both lookups read these arrays' lengths, so neither may be called after release.
			fileIDs = null;
			fileComponents = null;
		}
	}
}
