using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Plays the sheep's sounds at the sheep. Each SheepSoundType is the sound group "Sheep" + its
/// name without the k (kPullTailDefault plays "SheepPullTailDefault").
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SheepSoundController")]
public class SheepSoundController : MonoBehaviour
{
	public enum SheepSoundType
	{
		kTypeVocalShort,
		kTypeVocalLong,
		kEating,
		kEatingItem,
		kDrinking,
		kDrinkingWater,
		kDrinkFromFountain,
		kFountainGrowUp,
		kFountainShrink,
		kLove,
		kGrow,
		kWhistling,
		kCrying,
		kStartSleeping,
		kStopSleeping,
		kSleeping,
		kYawning,
		kJump,
		kHurt,
		kDying,
		kFlying,
		kSniff,
		kSnort,
		kSneeze,
		kInjection,
		kPullTailDefault,
		kPullTailExtend,
		kPullTailShorten,
		kSnapBackTail
	}

	private const string kGroupPrefix = "Sheep";

	public static string GetSoundGroup(SheepSoundType type)
	{
		return kGroupPrefix + type.ToString().Substring(1);
	}

	public void PlaySound(SheepSoundType type, string variation = "")
	{
		PlaySoundDelayed(type, 0f, variation);
	}

	public void PlaySoundDelayed(SheepSoundType type, float delay, string variation = "")
	{
		string variationName = string.IsNullOrEmpty(variation) ? null : variation;
		MasterAudio.PlaySound3DFollowTransform(GetSoundGroup(type), transform, 1f, null, delay, variationName);
	}

	/// <summary>
	/// Stops every sound of this sheep.
	/// </summary>
	public void StopSound()
	{
		MasterAudio.StopAllSoundsOfTransform(transform);
	}

	public void StopSound(SheepSoundType type)
	{
		MasterAudio.StopSoundGroupOfTransform(transform, GetSoundGroup(type));
	}

	private void OnDisable()
	{
		StopSound();
	}
}
