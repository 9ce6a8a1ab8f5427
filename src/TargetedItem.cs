using UnityEngine;

/// <summary>
/// An item together with the spot where its user should stand to use it.
/// </summary>
public class TargetedItem<T> where T : Item
{
	public T targetObject;
	public Vector3 targetPosition;

	public TargetedItem(T targetObject, Vector3 targetPosition)
	{
		this.targetObject = targetObject;
		this.targetPosition = targetPosition;
	}

	/// <summary>
	/// A zero position stands for "no valid position" (see Plan.GetTargetPosition), so the user
	/// has to find its own spot at the item.
	/// </summary>
	public bool hasTargetPosition
	{
		get { return targetPosition != Constant.Vector3.zero; }
	}

	/// <summary>
	/// The same target seen as a plain item, as plans keep it.
	/// </summary>
	public static TargetedItem<Item> Convert(TargetedItem<T> item)
	{
		if (item == null)
		{
			return null;
		}
		return new TargetedItem<Item>(item.targetObject, item.targetPosition);
	}
}
