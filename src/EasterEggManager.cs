using System;
using UnityEngine;

/// <summary>
/// Around Easter (a week before to a week after Easter Sunday) hides a few easter eggs on the
/// pasture, once per loaded pasture.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Manager/EasterEggManager")]
public class EasterEggManager : MonoBehaviour
{
	// Days before and after Easter Sunday on which eggs are hidden.
	private const int kEasterDays = 7;

	public int eggsToHide = 3;

	// Whether the eggs of the loaded pasture are hidden already; cleared when the scene is reset.
	private static bool sEggsHidden = false;

	public static void Reset()
	{
		sEggsHidden = false;
	}

	void Update()
	{
		if (sEggsHidden || !ObjectPool.isInitialized)
		{
			return;
		}
		sEggsHidden = true;
		if (IsEasterTime(DateTime.Now))
		{
			HideEggs();
		}
	}

	public static bool IsEasterTime(DateTime date)
	{
		DateTime easter = GetEasterSunday(date.Year);
		return Math.Abs((date.Date - easter).TotalDays) <= kEasterDays;
	}

	/// <summary>
	/// Easter Sunday of the year in the Gregorian calendar (the anonymous Gregorian algorithm).
	/// </summary>
	public static DateTime GetEasterSunday(int year)
	{
		int a = year % 19;
		int b = year / 100;
		int c = year % 100;
		int d = b / 4;
		int e = b % 4;
		int f = (b + 8) / 25;
		int g = (b - f + 1) / 3;
		int h = (19 * a + b - d - g + 15) % 30;
		int i = c / 4;
		int k = c % 4;
		int l = (32 + 2 * e + 2 * i - h - k) % 7;
		int m = (a + 11 * h + 22 * l) / 451;
		int month = (h + l - 7 * m + 114) / 31;
		int day = (h + l - 7 * m + 114) % 31 + 1;
		return new DateTime(year, month, day);
	}

	/// <summary>
	/// Eggs already on the pasture (from the save game) count toward the number to hide.
	/// </summary>
	private void HideEggs()
	{
		ObjectPool pool = ObjectPool.GetInstance();
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		for (int n = pool.GetObjectCount(ObjectPool.ObjectType.kPropEasterEgg); n < eggsToHide; n++)
		{
			Vector3 position = new Vector3(UnityEngine.Random.Range(constraints.worldMin.x, constraints.worldMax.x), 0f, UnityEngine.Random.Range(constraints.worldMin.y, constraints.worldMax.y));
			position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
			pool.GetObject(ObjectPool.ObjectType.kPropEasterEgg, 0, true, true, position);
		}
	}
}
