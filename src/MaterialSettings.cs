/*
 * Named presets, plus per-material settings that refer to those presets by name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MaterialSettings : ScriptableObject {
    public List<MaterialSettingsPreset> presets = new List<MaterialSettingsPreset>();
    public List<MaterialSetting> settings = new List<MaterialSetting>();
}
