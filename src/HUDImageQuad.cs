/*
 * Builds and owns one textured quad mesh for a HUD element, showing either a whole texture or one
 * named sprite from an atlas. Start and UpdateMesh run the same rebuild: release the mesh this
 * component made, clear the filter, then create a new quad through CreatePlaneMesh when the atlas
 * settings allow it. CreatePlaneMesh picks the UVs, and in atlas mode the atlas material, then
 * sizes the quad from the material's main texture in pixels times the scale fields. ReleaseMesh
 * frees the previous owned mesh on each rebuild and in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]

public sealed class HUDImageQuad : MonoBehaviour
{
    public UIAtlas atlas;
    /// <summary>
    /// When false, a rebuild clears atlas and maps the full texture; when true, a rebuild makes a
    /// mesh only if atlas is set.
    /// </summary>
    public bool UseAtlas = false;
    /// <summary>
    /// Sprite name looked up in atlas for the UVs when UseAtlas is true.
    /// </summary>
    public string atlasSprite = string.Empty;
	
    /// <summary>
    /// Multiply the quad's pixel size on each axis before it is turned into world units at 100
    /// pixels per unit.
    /// </summary>
    public float GeneratedScaleX = 1f;
    public float GeneratedScaleY = 1f;

    // The mesh this quad made itself; a clone's filter may still hold its source's mesh.
    private Mesh ownedMesh;
	
	/// <summary>
	/// Runs in edit mode too because of ExecuteInEditMode. With UseAtlas true and no atlas, neither
	/// branch runs and the filter is left with no mesh.
	/// </summary>
	void Start () 
    {
	    MeshFilter mf = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
	    ReleaseMesh();
	    // Clearing the filter means the sharedMesh == null tests below always pass, so only
	    // UseAtlas and atlas choose the branch.
	    mf.sharedMesh = null;
		
        if( (mf != null) && (mf.sharedMesh == null) && (UseAtlas == false) ) 
        { 
            atlas = null;
            mf.sharedMesh = ownedMesh = CreatePlaneMesh();
        } 
        else if( (mf != null) && (mf.sharedMesh == null) && (atlas != null) && (UseAtlas == true) ) 
        { 
            mf.sharedMesh = ownedMesh = CreatePlaneMesh();
        }
	}
	
	//create atlasqmesh
	public void UpdateMesh()
	{
	    // Same rebuild as Start; call it after changing the atlas, sprite or scale fields so the
	    // quad picks up the change.
	    MeshFilter mf = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
	    ReleaseMesh();
	    mf.sharedMesh = null;
		
		if( (mf != null) && (mf.sharedMesh == null) && (UseAtlas == false) ) 
        { 
            atlas = null;
            mf.sharedMesh = ownedMesh = CreatePlaneMesh();
        } 
        else if( (mf != null) && (mf.sharedMesh == null) && (atlas != null) && (UseAtlas == true) ) 
        { 
            mf.sharedMesh = ownedMesh = CreatePlaneMesh();
        }
	}
	
    void OnDestroy()
    {
        ReleaseMesh();
    }

    private void ReleaseMesh()
    {
        if (ownedMesh != null)
        {
            // Destroy is deferred and not allowed outside play mode, so edit-mode rebuilds need
            // DestroyImmediate.
            if (Application.isPlaying) Destroy(ownedMesh);
            else DestroyImmediate(ownedMesh);
            // Cleared so a second release, such as OnDestroy after a rebuild, does nothing.
            ownedMesh = null;
        }
    }

    Mesh CreatePlaneMesh()
    {
        const bool _PIXEL_PERFECTION = true;
		UIAtlas.SpriteUVs spriteuvs = new UIAtlas.SpriteUVs();
		
		switch(UseAtlas)
		{
		case false:
			spriteuvs.left   = 0f;
			spriteuvs.top    = 0f;
			spriteuvs.right  = 1f;
			spriteuvs.bottom = 1f;
			spriteuvs.width  = 1f;
			spriteuvs.height = 1f;
			break;
			
		// The constant is true, so this is the atlas case; it also replaces the renderer's
		// material with the atlas's active one before the size is read below.
		case _PIXEL_PERFECTION:
			spriteuvs = atlas.GetNamedSpriteUVs(atlasSprite);
			GetComponent<Renderer>().sharedMaterial = atlas.GetActiveMaterial(true);
			break;
		}
		
		// Fallback of one pixel per side when there is no material or no Texture2D main texture,
		// giving a 0.01 by 0.01 unit quad at scale 1.
		float VertWidth  = 1;
        float VertHeight = 1;
		float VertCentre = 0;
        float VertMiddle = 0;
		
        Material m = GetComponent<Renderer>().sharedMaterial;

        if (m != null) 
        {
            Texture2D t = (m.mainTexture as Texture2D);      
            if (t)
            {
                // Sprite size in texture pixels; a sprite 0.25 wide on a 512-pixel texture gives
                // 128.
                VertWidth = Mathf.RoundToInt(spriteuvs.width * t.width);
                VertHeight = Mathf.RoundToInt(spriteuvs.height * t.height);
            }
        }

        Mesh mesh = new Mesh();
        // Keeps this generated mesh out of saved scenes in the editor.
        mesh.hideFlags = HideFlags.DontSaveInEditor;
		
		// Half extents in world units; 128 pixels at scale 1 gives a quad 1.28 units wide, so
		// VertCentre is 0.64.
		VertCentre = ((VertWidth  * GeneratedScaleX) / 100f) / 2f;
		VertMiddle = ((VertHeight * GeneratedScaleY) / 100f) / 2f;
		
        Vector3[] vertices = 
		{
            new Vector3(-VertCentre, VertMiddle, 0f),
            new Vector3(VertCentre, VertMiddle, 0f),
            new Vector3(-VertCentre, -VertMiddle, 0f),
            new Vector3(VertCentre, -VertMiddle, 0f),
        };

        Vector2[] uvs = 
		{
            new Vector2(spriteuvs.left, 1f-spriteuvs.top),
            new Vector2(spriteuvs.right, 1f-spriteuvs.top),
            new Vector2(spriteuvs.left, 1f-spriteuvs.bottom),
            new Vector2(spriteuvs.right, 1f-spriteuvs.bottom)
        };

        // Vertices are top-left, top-right, bottom-left, bottom-right; these two triangles share
        // one winding and together cover the quad.
        int[] triangles = { 0, 1, 2, 2, 1, 3 };

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        return mesh;
    }
}
