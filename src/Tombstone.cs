using System;
using System.Collections.Generic;
using galrerel;
using UnityEngine;

/// <summary>
/// A tombstone on the pasture for one or more sheep that died. Its inscription names the first
/// sheep, the second one too, and for more only how many others lie there. The names are saved.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Props/Tombstone")]
public class Tombstone : MonoBehaviour, ISavegameSerializeable
{
	// Separates the names in the save game.
	private const char kNameSeparator = '|';

	private List<string> mNames = new List<string>();
	private FlockSheep.SheepGender mGender = FlockSheep.SheepGender.Female;

	#region savegame
	[SaveGameValue]
	public string _names
	{
		get { return string.Join(kNameSeparator.ToString(), mNames.ToArray()); }
		set
		{
			mNames.Clear();
			if (!string.IsNullOrEmpty(value))
			{
				mNames.AddRange(value.Split(kNameSeparator));
			}
		}
	}

	[SaveGameValue]
	public FlockSheep.SheepGender _gender
	{
		get { return mGender; }
		set { mGender = value; }
	}
	#endregion

	public void OnLoad(List<Type> attributes)
	{
		UpdateInscription();
	}

	/// <summary>
	/// Buries one more sheep here; the first one decides the gender of the inscription.
	/// </summary>
	public void AddSheep(string sheepName, FlockSheep.SheepGender gender)
	{
		if (mNames.Count == 0)
		{
			mGender = gender;
		}
		mNames.Add(sheepName);
		UpdateInscription();
	}

	/// <summary>
	/// A stone handed out by the pool again starts without names.
	/// </summary>
	public void Clear()
	{
		mNames.Clear();
		UpdateInscription();
	}

	public string GetInscription()
	{
		if (mNames.Count == 0)
		{
			return string.Empty;
		}
		bool male = mGender == FlockSheep.SheepGender.Male;
		if (mNames.Count == 1)
		{
			return Language.GetStringWithParams(male ? Strings.T_TOMBSTONE_MALE : Strings.T_TOMBSTONE_FEMALE, "name", mNames[0]);
		}
		if (mNames.Count == 2)
		{
			return Language.GetStringWithParams(male ? Strings.T_TOMBSTONE_MALE_SECOND : Strings.T_TOMBSTONE_FEMALE_SECOND, "name", mNames[0], "name2", mNames[1]);
		}
		return Language.GetStringWithParams(male ? Strings.T_TOMBSTONE_MALE_MULTIPLE : Strings.T_TOMBSTONE_FEMALE_MULTIPLE, "name", mNames[0], "amount", (mNames.Count - 1).ToString());
	}

	private void UpdateInscription()
	{
		CCText text = GetComponentInChildren<CCText>();
		if (text != null)
		{
			text.Text = GetInscription();
		}
	}
}
