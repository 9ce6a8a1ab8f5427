/*
 * Gives a well prop an 8-sided cylinder collider sized from colliderSize (x and z as diameters, y
 * as height) and a matching trigger child that forwards hits to its InputHandler. It also draws
 * that cylinder as a gizmo in the editor.
 */
using UnityEngine;

public class WellController : Prop
{
	public Vector3 colliderSize = Constant.Vector3.zero;
	
	void Awake() {
		Mesh cylinderMesh = Cylinder.CreateCylinder(8, colliderSize.x * 0.5f, colliderSize.z * 0.5f, colliderSize.y);
		
		MeshCollider mc = gameObject.GetComponent<MeshCollider>();
		mc.sharedMesh = cylinderMesh;
		
		CreateInputMesh(cylinderMesh);
	}
	
	void CreateInputMesh(Mesh cylinderMesh) {
		GameObject gameObject = new GameObject("InputMesh");
		gameObject.layer = LayerID.RaycastOnly;
		// Unlike a plain input trigger, this child is also tagged IgnoreInputArea.
		gameObject.tag = "IgnoreInputArea";
		gameObject.transform.parent = transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		MeshCollider collider = gameObject.AddComponent<MeshCollider>();
		collider.convex = true;
		collider.isTrigger = true;
		collider.sharedMesh = cylinderMesh;
		InputCollider inputCollider = gameObject.AddComponent<InputCollider>();
		inputCollider.handler = GetComponent<InputHandler>();
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0.2f, 0.7f, 0.833f);
		// The gizmo multiplies by local scale because it is drawn in world space, while the
		// collider mesh is scaled by the transform.
		float radiusX = colliderSize.x * 0.5f * transform.localScale.x;
		float height = colliderSize.y * transform.localScale.y;
		float radiusY = colliderSize.z * 0.5f * transform.localScale.z;
		Helper.DrawCylinder(new Vector3(radiusX,height,radiusY), transform.position);
		Gizmos.color = new Color(1,1,1);
	}
	
	public override Vector2 GetOffset(bool isBaby)
	{
		return new Vector2(isBaby ? 1.2f : 1.75f, 0.3f);
	}
}
