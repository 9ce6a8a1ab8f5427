/*
 * Language entries for one material. AssignSettings uses the first entry that matches the cmap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MaterialSetting {
    public Material material;
    public List<MaterialLanguageSetting> settings = new List<MaterialLanguageSetting>();
}
