using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The adult body that jumps on the trampoline in place of the real sheep: it shows the sheep's
/// colour, hat and eyes, and plays only what the trampoline state sets (no own animation logic,
/// highlight or achievements).
/// </summary>
public class SheepTrampolineAnimationController : BaseAnimationController
{
	private readonly List<AnimatedSprite> mHatSprites = new List<AnimatedSprite>();

	protected override IEnumerator Start()
	{
		Init();
		yield break;
	}

	protected override void Init()
	{
		if (mInitialized)
		{
			return;
		}
		mInitialized = true;
		mFlockSheep = GetComponent<FlockSheep>();
		mSoundController = GetComponent<SheepSoundController>();
		mAnimator = GetComponent<Animator>();
		mSheepHead = GetComponentInChildren<SheepPartHead>().transform.GetChild(0);
		InitializeMaterials();
		mHatSprites.AddRange(GetComponentsInChildren<AnimatedSprite>(true));
	}

	/// <summary>
	/// Shows the eyes of the sheep's gender and hides the others.
	/// </summary>
	public void SetEyes(FlockSheep.SheepGender gender)
	{
		SheepPartEyesMale male = GetComponentInChildren<SheepPartEyesMale>(true);
		SheepPartEyesFemale female = GetComponentInChildren<SheepPartEyesFemale>(true);
		if (male != null)
		{
			male.gameObject.SetActive(gender == FlockSheep.SheepGender.Male);
		}
		if (female != null)
		{
			female.gameObject.SetActive(gender == FlockSheep.SheepGender.Female);
		}
	}

	/// <summary>
	/// Puts the hat's sprites (front, middle, back layer, looking down) on the hat renderers of
	/// its type; all other hat renderers are hidden.
	/// </summary>
	public override void SetHatSprite(HatSpriteProvider.Hat hat, AnimatedSprite.HatType type)
	{
		Init();
		mCurrentHat = hat;
		mHatType = (hat == HatSpriteProvider.Hat.kHatNone) ? AnimatedSprite.HatType.kNone : type;

		Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> front = null;
		Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> middle = null;
		Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> back = null;
		if (mHatType != AnimatedSprite.HatType.kNone)
		{
			GlobalGameObjects.HatSpriteProvider.GetHatSprites(hat, out front, out middle, out back);
		}

		for (int i = 0; i < mHatSprites.Count; i++)
		{
			SpriteRenderer renderer = mHatSprites[i].GetComponent<SpriteRenderer>();
			if (renderer == null)
			{
				continue;
			}

			bool show = mHatType != AnimatedSprite.HatType.kNone && mHatSprites[i].type == mHatType;
			renderer.enabled = show;
			if (show)
			{
				Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> layer =
					mHatSprites[i].layout == AnimatedSprite.HatLayout.kFront ? front :
					(mHatSprites[i].layout == AnimatedSprite.HatLayout.kMiddle ? middle : back);
				renderer.sprite = layer[HatSpriteAnimationData.HatOrientation.kDown];
			}
		}
	}

	public override bool IsLookingIntoCamera()
	{
		return false;
	}

	protected override void LateUpdate()
	{
		// The trampoline state drives this animator directly.
	}

	public override int GetHighlightMask()
	{
		return 0;
	}

	protected override void CheckForAchievements()
	{
		// The stand-in body is not the sheep; its looks earn nothing.
	}
}
