using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Keeps the player's statistics as tokens (a label key and a value text) for the statistics
/// popup: days played, experience, collected resources and the oldest sheep. Saved with the game.
/// </summary>
public class StatisticsManager : MonoBehaviour, ISavegameSerializeable
{
	public enum StatisticsTokenIdentifier
	{
		GameDays,
		Experience,
		CollectedHappyStars,
		CollectedBallsOfWool,
		CollectedWood,
		CollectedFlowerPetals,
		CollectedGems,
		OldestSheep,
		OldestSheepAge,
		OldestLivingSheep,
		OldestLivingSheepAge
	}

	/// <summary>
	/// One statistic: text is the localisation key of its label, value the text shown for it.
	/// </summary>
	public class StatisticsToken
	{
		public StatisticsTokenIdentifier identifier;
		public string text;
		public string value;

		public StatisticsToken(StatisticsTokenIdentifier _identifier, string _text, string _value)
		{
			identifier = _identifier;
			text = _text;
			value = _value;
		}
	}

	private const string kNoSheep = "-";

	private List<StatisticsToken> mStatistics = new List<StatisticsToken>
	{
		new StatisticsToken(StatisticsTokenIdentifier.GameDays, "T_STATISTICS_DAYS_PLAYED", "0"),
		new StatisticsToken(StatisticsTokenIdentifier.Experience, "T_STATISTICS_EXPERIENCE", "0"),
		new StatisticsToken(StatisticsTokenIdentifier.CollectedHappyStars, "T_STATISTICS_COLLECTED_HAPPY_STARS", "0"),
		new StatisticsToken(StatisticsTokenIdentifier.CollectedBallsOfWool, "T_STATISTICS_COLLECTED_BALLS_OF_WOOL", "0"),
		new StatisticsToken(StatisticsTokenIdentifier.CollectedWood, "T_STATISTICS_COLLECTED_WOOD", "0"),
		new StatisticsToken(StatisticsTokenIdentifier.CollectedFlowerPetals, "T_STATISTICS_COLLECTED_FLOWER_PETALS", "0"),
		new StatisticsToken(StatisticsTokenIdentifier.CollectedGems, "T_STATISTICS_COLLECTED_GEMS", "0"),
		new StatisticsToken(StatisticsTokenIdentifier.OldestSheep, "T_STATISTICS_OLDEST_SHEEP", kNoSheep),
		new StatisticsToken(StatisticsTokenIdentifier.OldestSheepAge, string.Empty, "0"),
		new StatisticsToken(StatisticsTokenIdentifier.OldestLivingSheep, "T_STATISTICS_OLDEST_LIVING_SHEEP", kNoSheep),
		new StatisticsToken(StatisticsTokenIdentifier.OldestLivingSheepAge, string.Empty, "0")
	};

	/// <summary>
	/// The tokens in display order. Loading merges saved values into the declared tokens, so a
	/// statistic added later keeps its start value.
	/// </summary>
	[SaveGameValue]
	public List<StatisticsToken> savedStatistics
	{
		get { return mStatistics; }
		set
		{
			for (int i = 0; i < value.Count; i++)
			{
				StatisticsToken token = GetToken(value[i].identifier);
				if (token != null && value[i].value != null)
				{
					token.value = value[i].value;
				}
			}
		}
	}

	public void OnLoad(List<Type> attributes)
	{
	}

	/// <summary>
	/// Sets a numeric statistic, or adds to it when add is set.
	/// </summary>
	public void UpdateStatisticsToken(StatisticsTokenIdentifier identifier, float value, bool add)
	{
		StatisticsToken token = GetToken(identifier);
		if (add)
		{
			value += ParseNumber(token.value);
		}
		token.value = value.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Experience is shown as the level with the experience gathered in it.
	/// </summary>
	public void UpdateExperience(int level, int experience)
	{
		GetToken(StatisticsTokenIdentifier.Experience).value = level.ToString(CultureInfo.InvariantCulture) + " (" + experience.ToString(CultureInfo.InvariantCulture) + ")";
	}

	/// <summary>
	/// A positive age is a candidate for the oldest sheep ever and replaces it when older. A
	/// negative or zero age sets the oldest sheep now living to that name and age; ("-", 0) clears
	/// it before the living sheep are counted.
	/// </summary>
	public void UpdateSheepAge(string sheepName, float age)
	{
		if (age > 0f)
		{
			if (age > ParseNumber(GetStatisticsTokenValue(StatisticsTokenIdentifier.OldestSheepAge)))
			{
				GetToken(StatisticsTokenIdentifier.OldestSheep).value = sheepName;
				GetToken(StatisticsTokenIdentifier.OldestSheepAge).value = age.ToString(CultureInfo.InvariantCulture);
			}
		}
		else
		{
			GetToken(StatisticsTokenIdentifier.OldestLivingSheep).value = sheepName;
			GetToken(StatisticsTokenIdentifier.OldestLivingSheepAge).value = (-age).ToString(CultureInfo.InvariantCulture);
		}
	}

	public string GetStatisticsTokenValue(StatisticsTokenIdentifier identifier)
	{
		return GetToken(identifier).value;
	}

	/// <summary>
	/// The statistic that counts collected units of a resource.
	/// </summary>
	public static StatisticsTokenIdentifier GetCollectedToken(Resource resource)
	{
		switch (resource)
		{
		case Resource.HappyStars:
			return StatisticsTokenIdentifier.CollectedHappyStars;
		case Resource.Wool:
			return StatisticsTokenIdentifier.CollectedBallsOfWool;
		case Resource.Wood:
			return StatisticsTokenIdentifier.CollectedWood;
		case Resource.Petal:
			return StatisticsTokenIdentifier.CollectedFlowerPetals;
		default:
			return StatisticsTokenIdentifier.CollectedGems;
		}
	}

	private StatisticsToken GetToken(StatisticsTokenIdentifier identifier)
	{
		for (int i = 0; i < mStatistics.Count; i++)
		{
			if (mStatistics[i].identifier == identifier)
			{
				return mStatistics[i];
			}
		}
		return null;
	}

	private static float ParseNumber(string text)
	{
		float number;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0f;
	}
}
