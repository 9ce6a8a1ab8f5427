/*
 * A serializable pair of a sprite and a mesh, editable in the Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteWithColliderMesh
{
	public Sprite 		sprite;
	public Mesh			mesh;
}
