/*
 * Builds a mesh with a white material from ShaderID.Unlit, on the UI layer, joining StartPosition
 * to EndPosition as a step path. The path runs horizontally to the midpoint x, then vertically
 * there, then horizontally to the end. Create only stores the endpoints and Start builds the mesh
 * once, so values must be set before the object's first frame, and later changes are not drawn.
 */
using UnityEngine;

/// <summary>
/// A line between given coordinates which supports inclined lines, unlike UILine which does not...
/// </summary>
public class AngledLine : MonoBehaviour {
	public Vector3 StartPosition;
	public Vector3 EndPosition;
	public float ZLayer;

	protected Mesh mMesh;
	protected Material mMaterial;
	protected MeshRenderer mMeshRenderer;
	protected MeshFilter mMeshFilter;
	
	public static AngledLine Create(Vector3 startPosition, Vector3 endPosition, float zLayer = 0) {
		var go = new GameObject();
		var line = go.AddComponent<AngledLine>();

		line.StartPosition = startPosition;
		line.EndPosition = endPosition;
		line.ZLayer = zLayer;
		return line;
	}

	void Start() {
		mMesh = new Mesh();
		mMeshFilter = gameObject.AddComponent<MeshFilter>();
		mMeshRenderer = gameObject.AddComponent<MeshRenderer>();
        mMeshRenderer.DisableShadowAndReflectionSettings();
		
		mMaterial = new Material(ShaderID.Unlit);
		mMaterial.color = Constant.Color.white;

		float lineWidth = 0.01f; //1 percent screenspace
		
		// Both branches place eight vertices: two at each end and four at the mitered corners
		// around the midpoint x. Example: start (0,0) and end (1,1) give a vertical band from x
		// 0.495 to 0.505.
		if (StartPosition.y < EndPosition.y) {
			mMesh.vertices = new Vector3 [] {
				StartPosition + new Vector3(0, -lineWidth/2, 0),
				StartPosition + new Vector3((EndPosition - StartPosition).x/2 + lineWidth/2, -lineWidth/2, 0),
				StartPosition + new Vector3(0, lineWidth/2, 0),
				StartPosition + new Vector3((EndPosition - StartPosition).x/2 - lineWidth/2, lineWidth/2, 0),
				StartPosition + new Vector3((EndPosition - StartPosition).x/2 + lineWidth/2, (EndPosition - StartPosition).y - lineWidth/2, 0),
				EndPosition + new Vector3(0, -lineWidth/2, 0),
				EndPosition + new Vector3(-(EndPosition - StartPosition).x/2 - lineWidth/2, lineWidth/2, 0),
				EndPosition + new Vector3(0, lineWidth/2, 0)
			};

            mMesh.triangles = new int [] { 0, 2, 3, 0, 3, 1, 
				3, 6, 4, 3, 4, 1,
				4, 6, 7, 4, 7, 5
			};
		} else {
			// For a falling or level line the vertical offsets are mirrored, and the indices below
			// are reordered so the triangles keep the same winding as the rising branch.
			mMesh.vertices = new Vector3 [] {
				StartPosition + new Vector3(0, lineWidth/2, 0),
				StartPosition + new Vector3((EndPosition - StartPosition).x/2 + lineWidth/2, lineWidth/2, 0),
				StartPosition + new Vector3(0, -lineWidth/2, 0),
				StartPosition + new Vector3((EndPosition - StartPosition).x/2 - lineWidth/2, -lineWidth/2, 0),
				StartPosition + new Vector3((EndPosition - StartPosition).x/2 + lineWidth/2, (EndPosition - StartPosition).y + lineWidth/2, 0),
				EndPosition + new Vector3(0, lineWidth/2, 0),
				EndPosition + new Vector3(-(EndPosition - StartPosition).x/2 - lineWidth/2, -lineWidth/2, 0),
				EndPosition + new Vector3(0, -lineWidth/2, 0)
			};

            mMesh.triangles = new int[] { 2, 0, 1, 2, 1, 3,
				3, 1, 4, 6, 3, 4,
				6, 4, 7, 4, 5, 7
			};
		}
		
		mMeshFilter.mesh = mMesh;
		mMeshRenderer.material = mMaterial;
		// Vertices already hold the world endpoints, so the transform adds no x or y shift and
		// only adds ZLayer to depth.
		transform.position = new Vector3(0, 0, ZLayer);
		gameObject.layer = LayerID.UI;
	}
}
