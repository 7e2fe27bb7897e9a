/*
 * Keeps inspector-assigned prefabs, textures and materials referenced so they survive the
 * unloading of their asset bundles, and looks them up by object name. Start copies each list into
 * a name-keyed dictionary, so lookups work only after Start has run, and items added to the lists
 * afterwards are never found.
 */
using UnityEngine;
using System.Collections.Generic;

//This is currently used to hold references for resources which are loaded from asset bundles. 
//When the asset bundle is unloaded it also destroys the object which the asset bundle refers to; so by keeping a list of these objects, we keep a reference to them and don't lose them.
public class GameResourceHolder : MonoSingleton<GameResourceHolder> 
{
    //This holds references to prefabs so that they dont get unloaded and destroyed when the asset bundles are unloaded
    public List<GameObject> prefabReferences = new List<GameObject>();
    private Dictionary<string, GameObject> prefabMap = new Dictionary<string,GameObject>();

    public List<Texture> textureReferences = new List<Texture>();
    private Dictionary<string, Texture> textureMap = new Dictionary<string, Texture>();

    public List<Material> materialReferences = new List<Material>();
    private Dictionary<string, Material> materialMap = new Dictionary<string, Material>();

    void Start()
    {
        // Indexer assignment means a later item with a duplicate name overwrites the earlier one
        // instead of throwing.
        foreach (GameObject go in prefabReferences) prefabMap[go.name] = go;
        foreach (Texture tx in textureReferences) textureMap[tx.name] = tx;
        foreach (Material mat in materialReferences) materialMap[mat.name] = mat;
    }

    public GameObject GetReferencedPrefab(string prefabName)
    {
        GameObject prefab;
        // An unknown name leaves the out value null, so callers get null rather than an exception.
        prefabMap.TryGetValue(prefabName, out prefab);
        return prefab;
    }

    public Texture GetReferencedTexture(string textureName)
    {
        Texture texture;
        textureMap.TryGetValue(textureName, out texture);
        return texture;
    }

    public Material GetReferencedMaterial(string materialName)
    {
        Material material;
        materialMap.TryGetValue(materialName, out material);
        return material;
    }
}
