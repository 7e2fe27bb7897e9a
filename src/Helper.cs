/*
 * Static extension helpers for the scene tree, rectangles, matrices, array comparison and hashing.
 * The FindInChildren family gathers components with GetComponentsInChildren, including inactive
 * objects and the root itself, and returns the first one whose object name matches. The
 * Find*IncludingInactive helpers scan every loaded GameObject instead. The instantiation helpers
 * clone at the origin and attach the clone while the parent is briefly reset to identity, so the
 * clone lands at zero local position and identity local rotation. The hashing helpers build an int
 * from MD5 of raw element bytes, or run MurmurHash3 32-bit mixing in one-shot and incremental
 * forms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

public static class Helper
{
    public static GameObject FindInChildren(this GameObject go, string name)
    {
        if (go)
        {
            // Passing true includes inactive descendants. The root's own Transform comes first, so
            // a root with the requested name is returned itself.
            var components = go.GetComponentsInChildren<Transform>(true);
            if (components != null)
            {
                for (int i = 0, imax = components.Count(); i < imax; ++i)
                {
                    // Unity's bool conversion is false for destroyed objects, so those entries are
                    // skipped.
                    if (components[i]
                     && components[i].name == name)
                    {
                        return components[i].gameObject;
                    }
                }
            }
        }
        return null;
    }

    public static Component FindInChildren(this GameObject go, string name, Type componentType)
    {
        if (go)
        {
            // The Type overload returns Component[], so componentType must be a Component type for
            // any match.
            var components = (Component[])go.GetComponentsInChildren(componentType, true);
            if (components != null)
            {
                for (int i = 0, imax = components.Count(); i < imax; ++i)
                {
                    if (components[i]
                     && components[i].name == name)
                    {
                        return components[i];
                    }
                }
            }
        }
        return null;
    }

    public static T FindInChildren<T>(this GameObject go, string name) where T : Component
    {
        if (go)
        {
            var components = go.GetComponentsInChildren<T>(true);
            if (components != null)
            {
                for (int i = 0, imax = components.Count(); i < imax; ++i)
                {
                    if (components[i]
                     && components[i].name == name)
                    {
                        return components[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first T on the root or any descendant, active or not, with no name filter.
    /// Returns null if go is missing or has no T.
    /// </summary>
    public static T FindInChildren<T>(this GameObject go) where T : Component
    {
        if (go)
        {
            var components = go.GetComponentsInChildren<T>(true);
            if (components != null && components.Length > 0)
            {
                return components[0];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null only when go is missing; when nothing matches it returns an empty array.
    /// </summary>
    public static T[] FindAllInChildren<T>(this GameObject go) where T : Component
    {
        if (!go) return null;

        return go.GetComponentsInChildren<T>(true);
    }

    /// <summary>
    /// The name match is exact and case-sensitive. Once go exists the result is an array, possibly
    /// empty, and never null.
    /// </summary>
    public static T[] FindAllInChildren<T>(this GameObject go, string name) where T : Component
    {
        if (!go) return null;

        var components = go.GetComponentsInChildren<T>(true);
        if (components == null) return null;

        components = (from x in components
                      where x.name == name
                      select x).ToArray<T>();

        return components;
    }

    /// <summary>
    /// Same search as the GameObject overload, started from the behaviour's own object.
    /// </summary>
    public static T FindInChildren<T>(this MonoBehaviour mo, string name) where T : Component
    {
        if (mo)
        {
            var comps = mo.GetComponentsInChildren<T>(true);
            if (comps != null)
            {
                for (int i = 0, imax = comps.Count(); i < imax; ++i)
                {
                    if (comps[i]
                     && comps[i].name == name)
                    {
                        return (T)comps[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns t itself when its own name matches, because it is first in the result.
    /// </summary>
    public static Transform FindInChildren(this Transform t, string name)
    {
        if (t)
        {
            var transforms = t.GetComponentsInChildren<Transform>(true);
            if (transforms != null)
            {
                for (int i = 0, imax = transforms.Count(); i < imax; ++i)
                {
                    if (transforms[i].name == name)
                    {
                        return transforms[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Walks up from t through its ancestors and counts t itself, so HasParent(x, x) is true. A
    /// null or destroyed t returns false at once.
    /// </summary>
    public static bool HasParent(this Transform t, Transform p)
    {
        while (t)
        {
            if (t == p) return true;
            t = t.parent;
        }
        return false;
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns loaded assets such as prefabs, not just scene
    /// objects. The first name match may therefore not be in any scene.
    /// </summary>
    public static GameObject FindIncludingInactive(string name)
    {
        UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
        foreach(UnityEngine.Object o in objects) {
            if(o.name == name) {
                return o as GameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan as FindIncludingInactive, collecting every object whose tag matches exactly.
    /// </summary>
    public static GameObject[] FindAllTagIncludingInactive(string tag) {
        UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
        List<GameObject> resultObjects = new List<GameObject>();
        GameObject go = null;
        for(int i = 0; i < objects.Length; ++i) {
            go = objects[i] as GameObject;
            if(go.tag == tag) {
                resultObjects.Add(go);
            }
        }
        return resultObjects.ToArray();
    }

    /// <summary>
    /// Children are copied to a list first so the transform isn't enumerated while children are
    /// destroyed. Destroy is deferred to the end of the frame, so the children still exist right
    /// after this returns.
    /// </summary>
    public static void DestroyAllChildren (GameObject parent)
    {
        if (parent != null)
        {
            var childs = FetchChildList (parent.transform);
            foreach (GameObject child in childs)
            {
                GameObject.Destroy(child);
            }
        }
    }

    /// <summary>
    /// Returns null when parent or assetRef is missing or the asset is not a GameObject.
    /// </summary>
    public static GameObject InstanceAsset(GameObject parent, AssetRef assetRef)
    {
        if( parent != null && assetRef != null )
        {
            var assetObject = assetRef.Asset as GameObject;
            if (assetObject != null)
            {
                var instance = UnityEngine.Object.Instantiate(assetObject, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as GameObject;
                if (instance)
                {
                    var position = parent.transform.position;
                    var rotation = parent.transform.rotation;

                    // Attaching through transform.parent keeps the clone's world pose, so with the
                    // parent at the origin the clone gets zero local position and identity local
                    // rotation. Restoring the parent's pose afterwards carries the clone with it.
                    parent.transform.position = UnityEngine.Vector3.zero;
                    parent.transform.rotation = UnityEngine.Quaternion.identity;

                    instance.transform.parent = parent.transform;

                    parent.transform.position = position;
                    parent.transform.rotation = rotation;

                    return instance;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same steps as InstanceAsset, with the prefab passed directly.
    /// </summary>
    public static GameObject InstanceGameObject(GameObject parent, GameObject asset)
    {
        if (parent != null && asset != null)
        {
            var instance = UnityEngine.Object.Instantiate(asset, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as GameObject;
            if (instance)
            {
                var position = parent.transform.position;
                var rotation = parent.transform.rotation;

                parent.transform.position = UnityEngine.Vector3.zero;
                parent.transform.rotation = UnityEngine.Quaternion.identity;

                instance.transform.parent = parent.transform;

                parent.transform.position = position;
                parent.transform.rotation = rotation;

                return instance;
            }
        }
        return null;
    }

    /// <summary>
    /// The argument order is the reverse of the overload above. This one also zeroes the clone's
    /// world pose after attaching, which with the parent at identity gives the same local pose.
    /// </summary>
    public static GameObject InstanceGameObject(GameObject objToInstance, ref UnityEngine.Transform parent)
    {
        UnityEngine.GameObject pInstance = null;

        // handle the parent transform, or its attachment
        if (objToInstance != null && parent != null)
        {
            pInstance = UnityEngine.Object.Instantiate(objToInstance, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;

            if (pInstance != null)
            {
                UnityEngine.Vector3 position = parent.position;
                UnityEngine.Quaternion rotation = parent.rotation;

                parent.position = UnityEngine.Vector3.zero;
                parent.rotation = UnityEngine.Quaternion.identity;

                pInstance.transform.parent = parent;
                pInstance.transform.position = UnityEngine.Vector3.zero;
                pInstance.transform.rotation = UnityEngine.Quaternion.identity;

                parent.position = position;
                parent.rotation = rotation;
            }
        }
        return pInstance;
    }


    /// <summary>
    /// Looks up an existing T by type and adds a new one only when none exists, so repeated calls
    /// return the same component.
    /// </summary>
    public static T GetOrAddComponent<T>(this MonoBehaviour mo) where T : Component
    {
        Component com = mo.GetComponent(typeof(T)) as Component;
        if(com) {
            return (T)com;
        }
        return mo.gameObject.AddComponent<T>();
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        Component com = go.GetComponent(typeof(T)) as Component;
        if(com) {
            return (T)com;
        }
        return go.AddComponent<T>();
    }

    public static Component GetOrAddComponent(this GameObject go, System.Type type)
    {
        Component com = go.GetComponent(type);
        if(com) {
            return com;
        }
        return go.AddComponent(type);
    }

    /// <summary>
    /// Lists direct children only, in sibling order, with capacity preset to childCount.
    /// </summary>
    public static List<GameObject> FetchChildList(this Transform t)
    {
        List<GameObject> rResult = new List<GameObject>(t.childCount);
        foreach (Transform child in t)
        {
            rResult.Add(child.gameObject);
        }
        return rResult;
    }

    /// <summary>
    /// Toggles direct children only; deeper descendants keep their own activeSelf and t itself is
    /// untouched.
    /// </summary>
    public static void SetChildrenActive(this Transform t, bool makeActive)
    {
        List<GameObject> children = FetchChildList (t);
        foreach (GameObject child in children)
        {
            child.SetActive(makeActive);
        }
    }

    /// <summary>
    /// When recursive is true this visits every descendant depth-first; otherwise only go's own
    /// layer changes.
    /// </summary>
    public static void SetLayer(this GameObject go, int layer, bool recursive)
    {
        go.layer = layer;
        if (recursive)
        {
            var transform = go.transform;
            for (int i = 0, imax = transform.childCount; i < imax; ++i)
            {
                var child = transform.GetChild(i).gameObject;
                if (child)
                    SetLayer(child, layer, true);
            }
        }
    }

    public static void SetParentLocal(this GameObject go, Transform parentTransform)
    {
        SetParentLocal(go.transform, parentTransform);
    }

    /// <summary>
    /// worldPositionStays false keeps the local position, rotation and scale values, so the object
    /// moves to sit under the new parent.
    /// </summary>
    public static void SetParentLocal(this Transform thisTransform, Transform parentTransform)
    {
        thisTransform.SetParent(parentTransform, false);
    }

    /// <summary>
    /// Moves each edge inward by xy, and a negative xy grows the rect. A (0,0,100,50) rect shrunk
    /// by 10 becomes (10,10,80,30).
    /// </summary>
    public static Rect ShrinkRect(this Rect rc, float xy)
    {
        return new Rect(rc.xMin+xy, rc.yMin+xy, rc.width-(2*xy), rc.height-(2*xy));
    }

    public static Rect ShrinkRect(this Rect rc, float x, float y)
    {
        return new Rect(rc.xMin+x, rc.yMin+y, rc.width-(2*x), rc.height-(2*y));
    }

    public static Rect OffsetRect(this Rect rc, float x, float y)
    {
        return new Rect(rc.x+x, rc.y+y, rc.width, rc.height);
    }

    /// <summary>
    /// Scales the size about the center: (0,0,100,50) at scale 2 has center (50,25) and becomes
    /// (-50,-25,200,100).
    /// </summary>
    public static Rect InflateRect(this Rect rc, float scale)
    {
        float w = rc.width * scale, h = rc.height * scale;
        return new Rect(rc.center.x-(w*0.5f), rc.center.y-(h*0.5f), w, h);
    }

    /// <summary>
    /// Column 3 holds the translation of an affine transform matrix.
    /// </summary>
    public static Vector3 GetTranslation(this Matrix4x4 m)
    {
        Vector4 col3 = m.GetColumn(3);
        return new Vector3(col3.x, col3.y, col3.z);
    }

    /// <summary>
    /// Uses the Z column as forward and the Y column as up.
    /// </summary>
    public static Quaternion GetQuaternion(this Matrix4x4 m)
    {
        return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
    }

    public delegate void InstantiateDelegate(GameObject gameObject);

    /// <summary>
    /// Always returns an inactive clone. A parentless object that is active itself but not in the
    /// hierarchy, as a prefab asset is, gets switched off first so the clone is created inactive
    /// and then gets switched back on. Any other source is cloned as is and the clone is switched
    /// off afterwards.
    /// </summary>
    public static GameObject InstantiateDisabled(GameObject prefabObject, InstantiateDelegate InstantiateDelegate = null) {
        bool wasActiveSelf = prefabObject.activeSelf;
        var deactivateForClone =  prefabObject.activeSelf && !prefabObject.activeInHierarchy  && prefabObject.transform.parent == null;
        if (deactivateForClone)
            prefabObject.SetActive(false);

        GameObject instance = null;
        // Exceptions from Instantiate or the delegate are swallowed so the source's active state
        // is still restored. In that case instance is null or only partly set up.
        try {
            instance = UnityEngine.Object.Instantiate(prefabObject) as GameObject;
            if (instance && InstantiateDelegate != null)
                InstantiateDelegate(instance);
        }
        catch(System.Exception) {
        }

        if (deactivateForClone) 
            prefabObject.SetActive(wasActiveSelf);
        else if (instance) 
            instance.SetActive(false);

        return instance;
    }

    /// <summary>
    /// Two nulls or the same array count as equal through ReferenceEquals. Elements are compared
    /// with EqualityComparer&lt;T&gt;.Default, so an Equals override on T decides.
    /// </summary>
    public static bool ArraysEqual<T>(ref T[] a1, ref T[] a2 ){
        if(ReferenceEquals(a1,a2))
            return true;

        if(a1 == null || a2 == null)
            return false;

        if(a1.Length != a2.Length)
            return false;

        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for(int i = 0; i < a1.Length; i++){
            if (!comparer.Equals(a1[i], a2[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// Unity's Vector2 != compares approximately, so nearly equal vectors count as equal here.
    /// </summary>
    public static bool ArraysEqual( ref Vector2[] a1, ref Vector2[] a2 ){
        if(ReferenceEquals(a1,a2))
            return true;

        if(a1 == null || a2 == null)
            return false;

        if(a1.Length != a2.Length)
            return false;

        for(int i = 0; i < a1.Length; i++){
            if (a1[i] != a2[i]) return false;
        }
        return true;
    }

    /// <summary>
    /// Copies the array's raw bytes with Buffer.BlockCopy, which takes only arrays of primitive
    /// types; three ints, for example, fill 12 bytes. The first four MD5 bytes are packed
    /// little-endian into an int, and 0 becomes 1 so the result is never 0.
    /// </summary>
    public static int GenerateHash<T>(T [] array) {
        int size = Marshal.SizeOf (typeof(T));
        byte[] buf = new byte[array.Length * size];
        Buffer.BlockCopy(array, 0, buf, 0, buf.Length);
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] _hash = md5.ComputeHash(buf);
		
        int hash = _hash[0] | _hash[1] << 8 | _hash[2] << 16 | _hash[3] << 24;
        hash = hash == 0 ? 1 : hash;
        return hash;
    }

    /// <summary>
    /// MurmurHash3 32-bit over the first cbSize uints of array, and cbSize must not exceed
    /// array.Length. Because cbSize counts whole uints, len is in bytes and there is never a tail
    /// block. For example, cbSize 3 gives len 12 and 3 blocks.
    /// </summary>
    public static uint GenerateHash32(uint [] array, int cbSize, uint Seed = 0x561ccd1b)
    {
        var buf = array;
        int len = cbSize * 4;
        int nblocks = len / 4;
        uint h1 = Seed;
        const uint c1 = 0xcc9e2d51;
        const uint c2 = 0x1b873593;
        
        for (int i = 0; i < nblocks; ++i)
		{
            uint k1 = buf[i];
            k1 *= c1;
            k1 = MM3RotateLeft32(k1, 15);
            k1 *= c2;
            h1 ^= k1;
            h1 = MM3RotateLeft32(h1, 13);
            h1 = h1 * 5 + 0xe6546b64;
        }

		// finalization
		h1 ^= (uint)len;
		h1 = MM3FMix(h1);
		return h1;
    }

    /// <summary>
    /// The callers pass only 15 and 13.
    /// </summary>
    static uint MM3RotateLeft32(uint x, byte r) {
        return (x << r) | (x >> (32 - r));
    }

    /// <summary>
    /// Final avalanche step, so a one-bit input change spreads across the whole result.
    /// </summary>
    static uint MM3FMix(uint h)
    {
        h ^= h >> 16;
        h *= 0x85ebca6b;
        h ^= h >> 13;
        h *= 0xc2b2ae35;
        h ^= h >> 16;
		
        return h;
    }

    /// <summary>
    /// One block step of the same loop as GenerateHash32. Feeding n words through this from the
    /// same seed, then calling MM3Finalization with len n*4, gives the same value as GenerateHash32
    /// on those words.
    /// </summary>
    public static void MM3AddHash(uint k1, ref uint h1)
    {
        const uint c1 = 0xcc9e2d51;
        const uint c2 = 0x1b873593;
        k1 *= c1;
        k1 = MM3RotateLeft32(k1, 15);
		k1 *= c2;
		h1 = h1 ^ k1;
		h1 = MM3RotateLeft32(h1, 13);
		h1 = h1 * 5 + 0xe6546b64;
    }

    public static uint MM3Finalization(uint h, int len) 
    {
        h ^= (uint)len;
		h ^= h >> 16;
		h *= 0x85ebca6b;
		h ^= h >> 13;
		h *= 0xc2b2ae35;
		h ^= h >> 16;
		return h;
    }
}
