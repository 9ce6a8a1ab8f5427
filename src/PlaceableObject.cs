using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object that the player places on the pasture. It stands on the ground, and while it is
/// moved it remembers where it stood, so that the decorative grass it covered there comes back
/// once it has been put down elsewhere.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/PlaceableObject")]
public class PlaceableObject : MonoBehaviour, ISavegameSerializeable
{
	// Height of the pivot above the ground.
	public float heightOffset = 0f;
	// The grass within this distance is covered by the object.
	public float grassRange = 0.5f;

	private Vector3 mStoredPosition;
	private bool mHasStoredPosition = false;

	/// <summary>
	/// Where it stands, kept in the save: a pooled object comes back from the save to its spot.
	/// </summary>
	[SaveGameValue]
	public Vector3 position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public void OnLoad(List<Type> attributes)
	{
	}

	/// <summary>
	/// Puts the object onto the ground where it stands.
	/// </summary>
	public void AdjustHeight()
	{
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		if (worldGenerator == null)
		{
			return;
		}
		Vector3 position = transform.position;
		position.y = worldGenerator.GetGroundHeight(position) + heightOffset;
		transform.position = position;
	}

	/// <summary>
	/// Called when the player starts to move the object.
	/// </summary>
	public void StoreCurrentPosition()
	{
		mStoredPosition = transform.position;
		mHasStoredPosition = true;
	}

	/// <summary>
	/// Called when the object has been put down: the grass at the old spot shows again, the grass
	/// at the new one hides.
	/// </summary>
	public void ReleaseStoredPosition()
	{
		if (!mHasStoredPosition)
		{
			return;
		}
		mHasStoredPosition = false;
		if (mStoredPosition == transform.position)
		{
			return;
		}
		SetGrassVisible(mStoredPosition, true);
		SetGrassVisible(transform.position, false);
	}

	private void SetGrassVisible(Vector3 position, bool visible)
	{
		Collider[] colliders = Physics.OverlapSphere(position, grassRange);
		for (int i = 0; i < colliders.Length; i++)
		{
			DekoGrass grass = colliders[i].GetComponent<DekoGrass>();
			if (grass == null)
			{
				continue;
			}
			if (visible)
			{
				grass.Show();
			}
			else
			{
				grass.Hide();
			}
		}
	}
}
