/*
 * Holds line-break character ids: one list that applies to every language, and lists per language
 * that BitmapManager merges for the current cmap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class LineBreakCharacter : ScriptableObject {
    public List<LineBreakCharacterInformation> characterInformation = new List<LineBreakCharacterInformation>();
    public List<int> globalCharacterInformation = new List<int>();
}

[Serializable]
public class LineBreakCharacterInformation {
    /// <summary>
    /// Compared with the cmap name.
    /// </summary>
    public string language; 
    public List<int> characterIds = new List<int>();
    public LineBreakCharacterInformation(string _language) {
        language = _language;
    }
}
