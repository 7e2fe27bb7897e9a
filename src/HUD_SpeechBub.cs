/*
 * Builds a speech bubble mesh once at start: a rectangle of half-width x and half-height y with a
 * pointed tail of size b at its lower-left corner. The shape is fanned from the top-left vertex
 * into three triangles. Every X coordinate is multiplied by Flip, and negated again during
 * left-handed play when flipForLeftHandedPlay is set, which mirrors the tail to the other side.
 */
using UnityEngine;

public sealed class HUD_SpeechBub : MonoBehaviour
{
    private int NumVerts = 5 ;
    private int NumQuads = 3 ;
    private Vector3[] Verts ;
    private Vector2[] UVs ;
    private Color[] VertColors ;
    private int[] Tris ;
	private MeshFilter meshFilter ;
    private Vector2 TL = new Vector2( 0, 1 ) ;
    private Vector2 TR = new Vector2( 1, 1 ) ;
    private Vector2 BL = new Vector2( 0, 0 ) ;
    private Vector2 BR = new Vector2( 1, 0 ) ;
    private float[] GridX ;
    private float[] GridY ;
    public float x ;
    public float y ;
    public float b ;
    public Color VertColor = new Color( 1, 1, 1, 1 ) ;
    public float Flip = 1.0f;
    public bool flipForLeftHandedPlay = false;
    private void Start()
    {
        meshFilter = ( MeshFilter )gameObject.AddComponent( typeof( MeshFilter ) );
        Mesh mesh = new Mesh() ;
        meshFilter.mesh = mesh ;
        Tris = new int[6*NumQuads] ;
        Verts = new Vector3[NumVerts] ;
        UVs = new Vector2[NumVerts] ;
        VertColors = new Color[NumVerts] ;
        float currentFlip = Flip;

        if (flipForLeftHandedPlay && (HUDManager.instance) && HUDManager.instance.leftHandOn)
        {
            currentFlip = -currentFlip;
        }

        // Example: x 2, y 1, b 0.5 and flip 1 give vertices (-2,1), (2,1), (2,-1), (-1.5,-1) and
        // the tail tip (-2,-1.5).
        GridX = new float[] { -x*currentFlip, x*currentFlip, x*currentFlip, (-x+b)*currentFlip, -x*currentFlip } ;
        GridY = new float[] { y, y, -y, -y, -y-b } ;
        for( int j = 0 ; j < NumVerts ; j++ )
        {
            Verts[j] = new Vector3( GridX[j], GridY[j], 0) ;
            VertColors[j] = VertColor ;
        }
        // Only the tail tip samples the texture's bottom edge; the other four vertices use v 1.
        UVs = new Vector2[]
        {
            TL,
            TR,
            TR,
            TL,
            BL,
        } ;
        Tris = new int[9]
        {
            0,1,2,
            0,2,3,
            0,3,4,
        } ;
        meshFilter.mesh.vertices = Verts ;
        meshFilter.mesh.colors = VertColors ;
        meshFilter.mesh.uv = UVs ;
        meshFilter.mesh.triangles = Tris ;
    }
}
