/*
 * Maps one cmap name to a preset name for a material.
 */
using System;

[Serializable]
public class MaterialLanguageSetting {
    public string language = "en";
    public string preset;
}
