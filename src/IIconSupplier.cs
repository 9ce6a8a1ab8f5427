/*
 * Supplies an icon GameObject for a given integer layer.
 */
using UnityEngine;

public interface IIconSupplier
{
    GameObject SupplyIcon(int layer);
}
