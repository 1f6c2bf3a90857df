/*
 * Draws a link from Begin to End by adding a shared quad mesh and a new unlit material whose
 * _Target vector holds End minus Begin.
 */
using UnityEngine;
using System.Collections.Generic;

public class DottedLink : MonoBehaviour {

    static Mesh smartQuad;

    public float Gap = 1.3f;

    public Vector3 Begin;
    public Vector3 End;

    float totalLen = 0.0f;
    List<GameObject> dotSpheres = new List<GameObject>();

	// Use this for initialization
	void Start ()
    {
        if ( smartQuad == null )
        {
            smartQuad = Resources.Load<Mesh>( "Models/smartQuad" );

            // Loaded once and shared by all links; its bounds widen to a 100-unit cube so culling
            // tests that box, not the quad.
            smartQuad.bounds = new Bounds( Vector3.zero, Vector3.one * 100 );
        }

        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();

        meshFilter.mesh = smartQuad;

        Material mat = new Material( Shader.Find( "Unlit/LinkShader" ) );
        mat.SetVector( "_Target", End - Begin );
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = mat;
    }
}
