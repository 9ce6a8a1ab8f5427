/*
 * On Awake, colors every vertex of this object's mesh white, but only if the object has a
 * MeshFilter with a shared mesh.
 */
using UnityEngine;

[AddComponentMenu("Mesh/Add Vertex Color To Mesh")]
public class AddVertexColorToMesh : MonoBehaviour
{
	void Awake()
	{
		MeshFilter meshfilter = GetComponent<MeshFilter>();
		if(meshfilter != null && meshfilter.sharedMesh != null)
		{
			// Reading mesh gives this filter its own mesh instance, so the shared asset is left
			// unchanged.
			Mesh tempMesh = meshfilter.mesh;

			Color c = Constant.Color.white;			
			Color[] vertexColors = new Color[tempMesh.vertexCount];
			
			for(int i = 0; i < vertexColors.Length; i++)
			{
				vertexColors[i] = c;
			}
			
			tempMesh.colors = vertexColors;
			meshfilter.mesh = tempMesh;
		}
	}
}
