/*
 * Fade bounds written as the outline and main minimum and maximum shader floats.
 */
using System;

[Serializable]
public class MaterialSettingsPreset {
    public string name;
    public float outlineFadeStart;
    public float outlineFadeEnd;
    public float mainFadeStart;
    public float mainFadeEnd;
}
