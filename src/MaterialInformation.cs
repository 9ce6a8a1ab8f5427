/*
 * Pairs a material with the size that selects its distance-map texture and font. Ordering compares
 * material names, and null or other types sort after this one.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialInformation : IComparable {
    public Material Material;
    public DistanceMapSize Size;

    public int CompareTo(object obj) {
        if (obj == null) {
            return -1;
        }
        if (obj == this) {
            return 0;
        }
        if (!(obj is MaterialInformation)) {
            return -1;
        }
        return Material.name.CompareTo(((MaterialInformation)obj).Material.name);
    }
}
