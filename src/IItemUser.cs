/*
 * Gives the position, the size and a per-item offset for something that uses items.
 */
using UnityEngine;

public interface IItemUser
{
    Vector3 GetPosition();

    Vector3 GetOffset(Item item);

    Vector3 GetSize();
}
