using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Knows the length of the sheep's clips. The lengths are read once from the text asset
/// Resources/Animations/AnimationLengths ("clip_name seconds" per line); a clip not listed there
/// lasts kDefaultDuration.
/// </summary>
public static class AnimationLoader
{
	public const string kLengthsAsset = "Animations/AnimationLengths";
	public const float kDefaultDuration = 1f;

	private static Dictionary<string, float> sDurations;

	public static float GetAnimationDuration(string clipName)
	{
		if (sDurations == null)
		{
			Load();
		}

		float duration;
		if (clipName != null && sDurations.TryGetValue(clipName, out duration))
		{
			return duration;
		}
		return kDefaultDuration;
	}

	private static void Load()
	{
		sDurations = new Dictionary<string, float>();

		TextAsset asset = Resources.Load<TextAsset>(kLengthsAsset);
		if (asset == null)
		{
			return;
		}

		string[] lines = asset.text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			string[] parts = line.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			float duration;
			if (parts.Length >= 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
			{
				sDurations[parts[0]] = duration;
			}
		}
	}
}
