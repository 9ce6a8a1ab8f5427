/*
 * Declares attributes for serialized fields. Unity hands each PropertyAttribute on a field to the
 * matching PropertyDrawer, which reads the values stored here. The first three carry no data and
 * act only as markers.
 */
using UnityEngine;

public class HighlightPropertiesAttribute : PropertyAttribute {}

public class AnimationPopupAttribute : PropertyAttribute {}

public class EnumHierarchyAttribute : PropertyAttribute {}

/// <summary>
/// Holds the slider bounds as given; the constructor does not check that min is at most max.
/// </summary>
public class MinMaxSliderAttribute : PropertyAttribute
{
	public float min;
	public float max;
	
	public MinMaxSliderAttribute(float _min, float _max)
	{
		min = _min;
		max = _max;
	}
}

public class PathAttribute : PropertyAttribute
{
	public string path { get; private set; }
	public PathAttribute(string _path)
	{
		path = _path;
	}
}

public class LocaleStringAttribute : PropertyAttribute
{
    public string regexPattern { get; private set; }
    public string regexReplacement { get; private set; }
    public bool useRegex { get; private set; }

    /// <summary>
    /// Without arguments, useRegex is false and both regex strings are empty.
    /// </summary>
    public LocaleStringAttribute()
    {
        regexPattern = string.Empty;
        regexReplacement = string.Empty;
        useRegex = false;
    }

    public LocaleStringAttribute(string _regexPattern, string _regexReplacement)
    {
        regexPattern = _regexPattern;
        regexReplacement = _regexReplacement;
        useRegex = true;
    }
}

public class FolderContentsAttribute : PropertyAttribute
{
	public string folder { get; private set; }
    public bool includeSubDirectories { get; private set; }
	public string[] extensions { get; private set; }

    /// <summary>
    /// If no extensions are passed, params yields an empty array, not null.
    /// </summary>
    public FolderContentsAttribute(string _folder, bool _includeSubDirectories, params string[] _extensions)
	{
		folder = _folder;
        includeSubDirectories = _includeSubDirectories;
		extensions = _extensions;
	}
}

public class PopupFieldAttribute : PropertyAttribute
{
	public string[] entries { get; private set; }

	public PopupFieldAttribute(params string[] _entries)
	{
		entries = _entries;
	}
}
