/*
 * Turns this object's mesh inside out once at start. Each vertex is negated, which reverses
 * triangle winding, and each UV's u becomes 1 - u, e.g. 0.25 becomes 0.75.
 */
using UnityEngine;

public class SphereFlip : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Mesh.uv and Mesh.vertices return copies, so the edited arrays are assigned back at the
		// end.
		Vector2[] originalUVs = transform.GetComponent<MeshFilter>().mesh.uv;
		Vector3[] originalVertices = transform.GetComponent<MeshFilter>().mesh.vertices;
		for (int j=0; j< originalUVs.Length; j++) {				
			originalUVs[j] = new Vector2(1.0f - originalUVs[j].x, originalUVs[j].y);
		}
		
		int count = originalVertices.Length;
		for (int l=0; l < count; l++) {
			originalVertices[l] = - originalVertices[l];
		}
		
		transform.GetComponent<MeshFilter>().mesh.vertices = originalVertices;
		transform.GetComponent<MeshFilter>().mesh.uv = originalUVs;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
