/*
 * Animates a mesh as waves. Start caches the vertices once, and each frame Update rebuilds them
 * from that cache with a sine-based y offset, then recalculates normals.
 */
using UnityEngine;

public class Waves : MonoBehaviour {
	Vector3[] baseHeight;
	bool original;
	Mesh mesh;
	public float speed = 1.0f;
	public float height = 1.0f;
	// Use this for initialization
	void Start () {
		mesh = GetComponent<MeshFilter>().mesh;
		if(baseHeight == null) {
			// Offsets are applied to these cached positions, so they never accumulate across
			// frames.
			baseHeight = mesh.vertices;
		}
	}

	// Update is called once per frame
	void Update () {
		Vector3[] verts = new Vector3[baseHeight.Length];
		for(int i = 0; i < verts.Length; i++) {
			Vector3 v = baseHeight[i];
			if(original) { 
				v.y += Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y + baseHeight[i].z) * height;
			}
			else {
				// Two half-height sines add up to at most height, one varying with x and the other
				// with z.
				v.y += Mathf.Sin(Time.time * speed + baseHeight[i].x + baseHeight[i].y) * (height * 0.5f) +
					             Mathf.Sin(Time.time * speed + baseHeight[i].z + baseHeight[i].y) * (height * 0.5f);
			}
			verts[i] = v;
		}
		mesh.vertices = verts;
		mesh.RecalculateNormals();
	}
}
