/*
 * Material entries that BitmapManager searches by material name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MaterialMap : ScriptableObject {
    public List<MaterialInformation> Infos = new List<MaterialInformation>();
}
