using UnityEngine;

/// <summary>
/// One clip of the sheep's animator. A clip name with {0} has one variant per mood: "happy"
/// above 50, "angry" below -50, else "default".
/// </summary>
public class AnimationData
{
	private const float kHappyMood = 50f;
	private const float kAngryMood = -50f;

	private readonly string mName;
	private readonly bool mHasMoodVariants;
	private readonly int[] mHashes = new int[3];
	private readonly string[] mNames = new string[3];

	/// <summary>
	/// The body clip leaves the head layer free for a head clip.
	/// </summary>
	public readonly bool separateHeadAnimation;

	/// <summary>
	/// A clip of the baby rig (no mapping to a baby clip needed).
	/// </summary>
	public readonly bool babyAnimation;

	/// <summary>
	/// The clip may play while the sheep is poisoned (it keeps the poisoned look).
	/// </summary>
	public readonly bool showPoisonEffect;

	public AnimationData(string name, bool separateHead, bool baby, bool poisonEffect)
	{
		mName = name;
		mHasMoodVariants = name.Contains("{0}");
		separateHeadAnimation = separateHead;
		babyAnimation = baby;
		showPoisonEffect = poisonEffect;

		string[] moods = { "angry", "default", "happy" };
		for (int i = 0; i < 3; i++)
		{
			mNames[i] = mHasMoodVariants ? string.Format(name, moods[i]) : name;
			mHashes[i] = Animator.StringToHash(mNames[i]);
		}
	}

	private int MoodIndex(float mood)
	{
		if (mood < kAngryMood)
		{
			return 0;
		}
		return mood > kHappyMood ? 2 : 1;
	}

	public string GetName(float mood = 0f)
	{
		return mNames[MoodIndex(mood)];
	}

	public int GetHash(float mood = 0f)
	{
		return mHashes[MoodIndex(mood)];
	}

	/// <summary>
	/// Length in seconds of the clip that plays at this mood.
	/// </summary>
	public float GetDuration(float mood = 0f)
	{
		return AnimationLoader.GetAnimationDuration(GetName(mood));
	}

	public override string ToString()
	{
		return mName;
	}
}
