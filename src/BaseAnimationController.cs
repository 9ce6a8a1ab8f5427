/*
 * Drives a sheep's Animator from AnimationData requests. It swaps requests for baby or hat
 * variants, starts matching delayed sounds, and attaches poison or love particle effects.
 * SetAnimation records a target, updates currentAnim, notifies the callback and listeners, and
 * stores the state hash behind a dirty flag. LateUpdate then crossfades or plays that hash on the
 * base layer, and once 0.2 seconds pass it requests the target again if currentAnim still differs
 * from it. Three static lookup tables, built by the first Awake and shared by all instances, hold
 * the baby remapping, the hat remapping and the per-animation sounds. Init caches the components
 * everything else uses and is guarded so Start and SetAnimation can both call it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Subclasses supply IsLookingIntoCamera and SetHatSprite. The rest handles wool color, highlight
/// masks, frozen save data and achievement checks for pooled instances.
/// </summary>
public abstract class BaseAnimationController : MonoBehaviour, Highlightable, IPoolable, ISavegameSerializeable {
	/// <summary>
	/// When set, Init picks a random wool color through GetRandomLook; otherwise Init clears the
	/// hat.
	/// </summary>
	public bool randomizeOnStart;
	/// <summary>
	/// Assigned by InitializeMaterials to every SheepSprite renderer under this object, inactive
	/// ones included.
	/// </summary>
	public Material sharedMaterial;
	/// <summary>
	/// Routes requests through the baby remapping. Babies never use the hat remapping and get their
	/// own poison-bubble offset.
	/// </summary>
	public bool isBaby;
	
	/// <summary>
	/// Invoked by SetAnimation with the previous animation and the new, already remapped one,
	/// before currentAnim is replaced.
	/// </summary>
	public AnimationChangedDelegate animationChangedCallback;
	
	public delegate void AnimationChangedDelegate(AnimationData oldData, AnimationData newData);
	
	[HideInInspector]
	public AnimationClip editorAnimationClip;
	[HideInInspector]
	public float editorAnimationTime;
	[HideInInspector]
	public AnimationClip editorHeadAnimationClip;
	[HideInInspector]
	public float editorHeadAnimationTime;
	
	/// <summary>
	/// Reading refreshes editorAnimationClip from the first clip on the base layer and keeps the
	/// last known clip when none is reported. Writing only stores the name in clipName, which
	/// OnLoad plays when the sheep was saved frozen.
	/// </summary>
	[DebugSaveGameValue]
	public string saveEditorAnimationClip {
		get 
		{
			AnimatorClipInfo[] clipInfo = mAnimator.GetCurrentAnimatorClipInfo(0);
			
			if(clipInfo.Length > 0) {
				editorAnimationClip = clipInfo[0].clip;
			}
			
			return editorAnimationClip == null ? string.Empty : editorAnimationClip.name;
		}
		set 
		{
			clipName = value;
		}
	}
	
	string clipName = string.Empty;
	string headClipName = string.Empty;
	
	/// <summary>
	/// The head layer is only sampled while its weight is above zero; otherwise the cached head
	/// clip is reported. The setter plays the name at once through GetComponent, because mAnimator
	/// is only assigned once Init has run.
	/// </summary>
	[DebugSaveGameValue]
	public string saveEditorHeadAnimationClip 
	{
		get
		{
			if(mAnimator.GetLayerWeight(1) > 0f)
			{
				AnimatorClipInfo[] clipInfo = mAnimator.GetCurrentAnimatorClipInfo(1);
				
				if(clipInfo.Length > 0)
				{
					editorHeadAnimationClip = clipInfo[0].clip;
				}
			}
			
			return editorHeadAnimationClip == null ? string.Empty : editorHeadAnimationClip.name;
		}
		set 
		{			
			GetComponent<Animator>().Play(value, HEAD_ANIMATION_LAYER);
		}
	}
	
	/// <summary>
	/// This and the head time below are saved playback positions. OnLoad passes them to
	/// Animator.Play as normalized times of the saved clips.
	/// </summary>
	[DebugSaveGameValue]
	public float saveEditorAnimationTime {
		get {	
			return editorAnimationTime;
		}
		set {
			editorAnimationTime = value;
		}
	}
	
	[DebugSaveGameValue]
	public float saveEditorHeadAnimationTime {
		get {	
			return editorHeadAnimationTime;
		}
		set {
			editorHeadAnimationTime = value;
		}
	}
	
	/// <summary>
	/// A negative x scale counts as flipped. Setting true turns the first SheepMover found among
	/// the children, inactive ones included; setting false changes nothing.
	/// </summary>
	[DebugSaveGameValue]
	public bool flipSheep {
		get {
			return transform.localScale.x < 0;	
		}
		set {
			if(value) {
				SheepMover[] mover = GetComponentsInChildren<SheepMover>(true);
				if(mover.Length > 0) {
					mover[0].TurnAround(true);
				}
			}
		}
	}
	
	/// <summary>
	/// While true, LateUpdate returns at once, so no queued animation is applied and both animation
	/// timers stop.
	/// </summary>
	[HideInInspector]
	public bool freezeSheep = false;
	
	[DebugSaveGameValue]
	public bool saveFreezeSheep {
		get { return freezeSheep; }
		set { freezeSheep = value; }	
	}
	
	/// <summary>
	/// The most recent request before baby or hat remapping. LateUpdate keeps requesting it again
	/// while currentAnim differs from it.
	/// </summary>
	protected AnimationData mTargetAnim;
	/// <summary>
	/// Reset to the new animation's duration on each accepted change and reduced by frame time in
	/// LateUpdate. It holds float.MaxValue until the first change.
	/// </summary>
	protected float mRemainingTimeInCurrentAnimation = float.MaxValue;
	/// <summary>
	/// Seconds since the last accepted change. LateUpdate re-requests the target only after this
	/// passes 0.2.
	/// </summary>
	protected float mAnimDuration;
	
	protected float mAnimationSpeed = 1f;
	
	/// <summary>
	/// The animation actually sent to the Animator, after remapping; null until a first request is
	/// accepted.
	/// </summary>
	public AnimationData currentAnim {
		get; protected set;
	}
	
	public const int BASE_ANIMATION_LAYER = 0;
	public const int HEAD_ANIMATION_LAYER = 1;
	protected Animator mAnimator;
	protected SheepStateMachine mStateMachine;

	/// <summary>
	/// Set by SetAnimation and cleared by LateUpdate, which then starts mNextAnimationHash. Several
	/// requests in one frame leave only the last hash to play.
	/// </summary>
	bool mDirty = false;
	protected FlockSheep mFlockSheep;
	
	protected SheepSoundController mSoundController;
	
	protected List<IAnimationListener> mAnimationListeners = new List<IAnimationListener>();
	
	int mNextAnimationHash;
	/// <summary>
	/// Chooses between CrossFade and Play for the queued hash in LateUpdate.
	/// </summary>
	bool mNextAnimationShouldCrossfade = false;
	
	protected GameObject mAttachedEffect;
	/// <summary>
	/// The effect currently shown. PlayEffect does nothing when asked for the same one again.
	/// </summary>
	protected SheepEffects mCurrentEffect = SheepEffects.kNone;
	protected Transform mSheepHead;

	/// <summary>
	/// Guards Init so that repeated calls from Start, SetAnimation and Init's own PlayAnimation do
	/// the work only once.
	/// </summary>
	protected bool mInitialized = false;
	
	/// <summary>
	/// The stored default color; Start reapplies it and the achievement check compares against it.
	/// </summary>
	protected SheepColor mWoolColor = SheepColor.kWhite;
	
	protected Vector2 mCurrentHatOrientation;
	protected HatSpriteProvider.Hat mCurrentHat;
	protected AnimatedSprite.HatType mHatType;
	protected HatSpriteAnimationData.HatOrientation mOrientation;
	
	/// <summary>
	/// Hashed once so callers can pass them to SetFloat and GetFloat.
	/// </summary>
	public static readonly int animatorParamterHashForwardMovement = Animator.StringToHash("ForwardMovement");
	public static readonly int animatorParameterHashToyBlending = Animator.StringToHash("ToyBlending");
	
	//Mapping of Animations for regular to baby sheep
	static Dictionary<AnimationData, AnimationData> babyAnimationMapping = null;
	/// <summary>
	/// Adult animations with a hat-specific variant, used only for adults whose hat type is kHat.
	/// Animations missing from this table play unchanged.
	/// </summary>
	static Dictionary<AnimationData, AnimationData> hatAnimationMapping = null;

	/// <summary>
	/// Looked up with both the new and the previous animation in PlaySoundForAnimation.
	/// </summary>
	private static Dictionary<AnimationData, AnimationSound> soundMapping = null; //animation -> list of sounds
	
	/// <summary>
	/// A delayHappy or delayAngry of -1, the default, means no mood-specific delay, since
	/// PlaySoundForAnimation only uses values of zero or more. variation is handed through to the
	/// sound controller.
	/// </summary>
	struct AnimationSound {
		public SheepSoundController.SheepSoundType soundType;
		public float delay;
		public float delayHappy;
		public float delayAngry;
		public bool stopOnAnimationChange;
		public string variation;
		
		public AnimationSound(SheepSoundController.SheepSoundType _soundType, float _delay, bool _stopOnAnimationChange, string _variation = "", float _delayHappy = -1, float _delayAngry = -1){
			soundType = _soundType;
			delay = _delay;
			delayHappy = _delayHappy;
			delayAngry = _delayAngry;
			stopOnAnimationChange = _stopOnAnimationChange;
			variation = _variation;
		}
	};
	
	/// <summary>
	/// Fills the static tables once for all instances. Animations.Init must run first because every
	/// entry reads its fields, and Dictionary.Add throws on a repeated key, so each key may appear
	/// only once per table.
	/// </summary>
	void Awake(){
		if (!Animations.isInitialized){
			Animations.Init();	
		}

		//babyAnimationMapping
		if (babyAnimationMapping == null) {
			babyAnimationMapping = new Dictionary<AnimationData, AnimationData>();
			// Several adult animations share one baby animation: FullSniff, FullSniffShort and
			// both investigate animations all map to BabyFullSniff.
			babyAnimationMapping.Add(Animations.BodyIdleSeparated, Animations.BabyBodyIdle);
			babyAnimationMapping.Add(Animations.BodyWalkingSeparated, Animations.BabyBodyWalk);
			babyAnimationMapping.Add(Animations.BodyCarry, Animations.BabyBodyCarry);
			babyAnimationMapping.Add(Animations.FullDrinking, Animations.BabyFullDrink);
			babyAnimationMapping.Add(Animations.FullEating, Animations.BabyFullEat);
			babyAnimationMapping.Add(Animations.FullEatingHeadUp, Animations.BabyFullEatHeadUp);
			babyAnimationMapping.Add(Animations.FullFalling, Animations.BabyFullFalling);
			babyAnimationMapping.Add(Animations.FullLanding, Animations.BabyFullLanding);
			babyAnimationMapping.Add(Animations.FullSheepCrash, Animations.BabyFullHit);
			babyAnimationMapping.Add(Animations.FullBahShort, Animations.BabyFullBahShort);
			babyAnimationMapping.Add(Animations.FullBahLong, Animations.BabyFullBahLong);
			babyAnimationMapping.Add(Animations.FullHappyStarGain, Animations.BabyFullHappyGain);
			babyAnimationMapping.Add(Animations.FullGotoSleepWool, Animations.BabyFullGotoSleep);
			babyAnimationMapping.Add(Animations.FullGotoWarmWool, Animations.BabyFullGotoWarm);
			babyAnimationMapping.Add(Animations.FullWarmStandUp, Animations.BabyFullWarmStandUp);
			babyAnimationMapping.Add(Animations.FullWarmWoolDefault, Animations.BabyFullWarm);
			babyAnimationMapping.Add(Animations.FullWarmWoolIdleBlinking, Animations.BabyFullWarmIdleBlinking);
			babyAnimationMapping.Add(Animations.FullWarmWoolIdleSnout, Animations.BabyFullWarmIdleBlinking);
			babyAnimationMapping.Add(Animations.FullWarmWoolIdleWatching, Animations.BabyFullWarmIdleBlinking);
			babyAnimationMapping.Add(Animations.FullSleepingWoolIdle, Animations.BabyFullSleepingIdle);
			babyAnimationMapping.Add(Animations.FullSleepingWoolDefault, Animations.BabyFullSleepingDefault);
			babyAnimationMapping.Add(Animations.FullSniff, Animations.BabyFullSniff);
			babyAnimationMapping.Add(Animations.FullSniffShort, Animations.BabyFullSniff);
			babyAnimationMapping.Add(Animations.FullInvestigate1, Animations.BabyFullSniff);
			babyAnimationMapping.Add(Animations.FullInvestigate2, Animations.BabyFullSniff);
			babyAnimationMapping.Add(Animations.FullWakeUp, Animations.BabyFullWakeUp);
			babyAnimationMapping.Add(Animations.FullSelectedTouch, Animations.BabyFullSelectedTouch);
			babyAnimationMapping.Add(Animations.FullSelectedWatching, Animations.BabyFullSelectedIdle);
			babyAnimationMapping.Add(Animations.FullSelectedBlinking, Animations.BabyFullSelectedBlinking);
			babyAnimationMapping.Add(Animations.BodySheepTurn01, Animations.BabyFullTurn01);
			babyAnimationMapping.Add(Animations.BodySheepTurn02, Animations.BabyFullTurn02);
			babyAnimationMapping.Add(Animations.FullInjectionSmile, Animations.BabyFullInjectionSmile);
			babyAnimationMapping.Add(Animations.FullInjectionAngry, Animations.BabyFullInjectionAngry);
			babyAnimationMapping.Add(Animations.FullWaterBucket, Animations.BabyFullWaterbucket);
			babyAnimationMapping.Add(Animations.FullMilkbottle, Animations.BabyFullMilkbottle);
			babyAnimationMapping.Add(Animations.FullWaterbottle, Animations.BabyFullWaterbottle);
			babyAnimationMapping.Add(Animations.FullSeesawBlend, Animations.BabyFullSeesaw);
			babyAnimationMapping.Add(Animations.FullSeesawJumpBlend, Animations.BabyFullSeesawJump);
			babyAnimationMapping.Add(Animations.FullRollCharge, Animations.BabyFullRollCharge);
			babyAnimationMapping.Add(Animations.FullRollChargeIdle, Animations.BabyFullRollChargeIdle);
			babyAnimationMapping.Add(Animations.FullRollChargeIdleBlinking, Animations.BabyFullRollChargeIdleBlinking);
			babyAnimationMapping.Add(Animations.FullSledgeWool, Animations.BabyFullSledge);
		}
		
		//hatAnimationMapping
		if (hatAnimationMapping == null) {
			hatAnimationMapping = new Dictionary<AnimationData, AnimationData>();
			hatAnimationMapping.Add(Animations.FullColorize, Animations.FullColorize_Hat);
			hatAnimationMapping.Add(Animations.FullFreezingSneeze, Animations.FullFreezingSneeze_Hat);
			hatAnimationMapping.Add(Animations.FullLanding, Animations.FullLanding_Hat);
			hatAnimationMapping.Add(Animations.FullLandingLightning, Animations.FullLandingLightning_Hat);
			hatAnimationMapping.Add(Animations.FullMilkbottle, Animations.FullMilkbottle_Hat);
			hatAnimationMapping.Add(Animations.FullTiredYawn, Animations.FullTiredYawn_Hat);
			hatAnimationMapping.Add(Animations.FullWaterbottle, Animations.FullWaterbottle_Hat);
			hatAnimationMapping.Add(Animations.FullWaterBucket, Animations.FullWaterBucket_Hat);
		}

		//mapping sound played by animation
		if (soundMapping == null) {
			// Built in a local and published only when complete. If an Add throws, soundMapping
			// stays null and the next Awake tries again.
			Dictionary<AnimationData, AnimationSound> tmp = new Dictionary<AnimationData, AnimationSound>();
		
			//animation -> sound type
			tmp.Add(Animations.FullEating, new AnimationSound(SheepSoundController.SheepSoundType.kEating, 0.2f, false));
			tmp.Add(Animations.FullDrinking, new AnimationSound(SheepSoundController.SheepSoundType.kDrinking, 0.6f, false));
			tmp.Add(Animations.FullLoveMale, new AnimationSound(SheepSoundController.SheepSoundType.kLove, 3.0f, false));
			tmp.Add(Animations.FullLoveFemale, new AnimationSound(SheepSoundController.SheepSoundType.kLove, 1.25f, false));
			tmp.Add(Animations.BabyFullGrowUp, new AnimationSound(SheepSoundController.SheepSoundType.kGrow, 0.25f, false));
			tmp.Add(Animations.FullSheepFountainRejuvenate, new AnimationSound(SheepSoundController.SheepSoundType.kDrinkFromFountain, 0f, false));
			tmp.Add(Animations.FullHappyWhistle, new AnimationSound(SheepSoundController.SheepSoundType.kWhistling, 1.3f, true));
			tmp.Add(Animations.BabyFullCry, new AnimationSound(SheepSoundController.SheepSoundType.kCrying, 3.5f, false));
			tmp.Add(Animations.FullGotoSleepWool, new AnimationSound(SheepSoundController.SheepSoundType.kStartSleeping, 0.5f, false));
			tmp.Add(Animations.FullGotoSleepNaked, new AnimationSound(SheepSoundController.SheepSoundType.kStartSleeping, 1f, false));
			tmp.Add(Animations.FullGotoWarmWool, new AnimationSound(SheepSoundController.SheepSoundType.kStartSleeping, 0.5f, false));
			tmp.Add(Animations.FullGotoWarmNaked, new AnimationSound(SheepSoundController.SheepSoundType.kStartSleeping, 1f, false));
			tmp.Add(Animations.FullWakeUp, new AnimationSound(SheepSoundController.SheepSoundType.kStopSleeping, 0f, false));
			tmp.Add(Animations.FullWarmStandUp, new AnimationSound(SheepSoundController.SheepSoundType.kStopSleeping, 0f, false));
			tmp.Add(Animations.BabyHeadTiredYawn, new AnimationSound(SheepSoundController.SheepSoundType.kYawning, 0.8f, false));
			tmp.Add(Animations.BabyFullDodgeLightning, new AnimationSound(SheepSoundController.SheepSoundType.kJump, 1.25f, false));
			tmp.Add(Animations.FullSheepCrash, new AnimationSound(SheepSoundController.SheepSoundType.kHurt, 0f, false));
			tmp.Add(Animations.FullSheepDie, new AnimationSound(SheepSoundController.SheepSoundType.kDying, 0f, false));
			tmp.Add(Animations.FullFalling, new AnimationSound(SheepSoundController.SheepSoundType.kFlying, 0f, false));
			tmp.Add(Animations.FullTiredYawn, new AnimationSound(SheepSoundController.SheepSoundType.kYawning, 3.2f, false));
			tmp.Add(Animations.BabyFullTiredYawn, new AnimationSound(SheepSoundController.SheepSoundType.kYawning, 3.5f, false));
			tmp.Add(Animations.HeadLoveTalkMale, new AnimationSound(SheepSoundController.SheepSoundType.kLove, 0.75f, false));
			tmp.Add(Animations.FullEatingHeadUp, new AnimationSound(SheepSoundController.SheepSoundType.kEatingItem, 0f, false));
			tmp.Add(Animations.FullWaterBucket, new AnimationSound(SheepSoundController.SheepSoundType.kDrinkingWater, 0f, true));
			tmp.Add(Animations.FullColorize, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 2.5f, false));
			tmp.Add(Animations.BabyFullColorize, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 2.8f, false));
			tmp.Add(Animations.FullSniff, new AnimationSound(SheepSoundController.SheepSoundType.kSniff, 0f, true, "sfx_sniff_long"));
			tmp.Add(Animations.FullSniffShort, new AnimationSound(SheepSoundController.SheepSoundType.kSniff, 0f, true, "sfx_sniff_short"));
			tmp.Add(Animations.FullInjectionAngry, new AnimationSound(SheepSoundController.SheepSoundType.kInjection, 0.67f, false));
			tmp.Add(Animations.FullInjectionSmile, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.6f, false));
			tmp.Add(Animations.BabyFullInjectionAngry, new AnimationSound(SheepSoundController.SheepSoundType.kInjection, 0.08f, false));
			tmp.Add(Animations.BabyFullInjectionSmile, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.8f, false));
			tmp.Add(Animations.FullCoffee, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 6.5f, false));
			tmp.Add(Animations.FullFreezingSneeze, new AnimationSound(SheepSoundController.SheepSoundType.kSneeze, 4.2f, false));
			tmp.Add(Animations.BabyFullSniff, new AnimationSound(SheepSoundController.SheepSoundType.kSniff, 0.2f, true));
			tmp.Add(Animations.FullAngrySnort, new AnimationSound(SheepSoundController.SheepSoundType.kSnort, 0.01f, true));
			// Worked case: BabyFullBahShort waits 0.25 s at neutral mood, 0.83 s when moodModified
			// is above 50, and 0.5 s when it is below -50.
			tmp.Add(Animations.BabyFullBahShort, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.25f, false, string.Empty, 0.83f, 0.5f)); //matching with animation
			tmp.Add(Animations.BabyFullBahLong, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalLong, 0.25f, false, string.Empty, 0.33f, 0.5f));
			tmp.Add(Animations.BabyHeadBahShort, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.25f, false, string.Empty, 0.33f, 0.33f));
			tmp.Add(Animations.BabyHeadBahLong, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalLong, 0.25f, false, string.Empty, 0.33f, 0.33f));
			tmp.Add(Animations.HeadBahShort, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.75f, false, string.Empty, 0.75f, 0.75f));
			tmp.Add(Animations.HeadBahLong, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalLong, 0.75f, false, string.Empty, 0.75f, 0.75f));
			tmp.Add(Animations.FullBahShort, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalShort, 0.5f, false, string.Empty, 1f, 1f)); //matching with animation
			tmp.Add(Animations.FullBahLong, new AnimationSound(SheepSoundController.SheepSoundType.kTypeVocalLong, 0.17f, false, string.Empty, 0.17f, 0.5f));  //matching vocal with animation
			
			tmp.Add(Animations.BabyFullFountainGrowUp, new AnimationSound(SheepSoundController.SheepSoundType.kDrinkFromFountain, 0f, false));
			
			
			soundMapping = tmp;
			tmp = null;
		}
	}
	
	/// <summary>
	/// Runs as a coroutine. Initialization happens at once, and the wool tint from mWoolColor is
	/// applied again at the end of that first frame.
	/// </summary>
	protected virtual IEnumerator Start() {
		Init();
		yield return new WaitForEndOfFrame();
		
		//before the first frame we change the color to the correct one
		//this is currently needed for the dye procedure, so sheep do not show up strangely at the beginning
		GetComponent<ColorizableSheep>().WoolColorChanged(CustomColor.GetColor(mWoolColor));
	}
	
	/// <summary>
	/// Caches the sibling components that the other methods use. SetAnimation also calls it, so a
	/// request made before Start still finds them.
	/// </summary>
	protected virtual void Init(){
		if(mInitialized)
			return;
		// Set before the body runs because PlayAnimation below re-enters Init through
		// SetAnimation; the flag stops that recursion.
		mInitialized = true;
		
		mFlockSheep = GetComponent<FlockSheep>();
		mSoundController = GetComponent<SheepSoundController>();
		
		mAnimator = GetComponent<Animator>();
		
		mStateMachine = GetComponent<SheepStateMachine>();
		
		// First child of the SheepPartHead transform. Its x scale decides whether SetAnimation
		// crossfades, and the poison and love effects attach to it.
		mSheepHead = GetComponentInChildren<SheepPartHead>().transform.GetChild(0);
		
		mHatType = AnimatedSprite.HatType.kNone;
		mCurrentHat = HatSpriteProvider.Hat.kHatNone;
		
		InitializeMaterials();
		
		// Starts idle only when nothing was requested earlier, so a request made before
		// initialization is not overwritten.
		if(currentAnim == null && mTargetAnim == null) {
			PlayAnimation(Animations.BodyIdleSeparated);			
		}
				
		// Random colors are saved as default and run the achievement check; otherwise the hat is
		// cleared through the subclass.
		if(randomizeOnStart){
			GetRandomLook();
		} else {
			SetHatSprite(HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone);
		}
	}
	
	protected void InitializeMaterials() {
		SheepSprite[] sprites = gameObject.GetComponentsInChildren<SheepSprite>(true);
		
		foreach(SheepSprite sprite in sprites) {
			sprite.spriteRenderer.sharedMaterial = sharedMaterial;
		}
	}
	
	//we prefer sheep look a bit off
	protected virtual void GetRandomLook() {
		int i = Random.Range(0, 11); //sheepcolor has 13 values - right now we range from 0 to 10, prefering the default color
		// Values 0 to 10 are possible. 1, 2, 3, 7, 9 and 10 pick a color, while 0, 4, 5, 6 and 8
		// fall to white, so white comes up 5 times in 11.
		switch(i) {
		case 1: SetSheepColor(SheepColor.kDarkBrown, true); break;
		case 2: 
			SetSheepColor(SheepColor.kBlack, true); 
			// A black pick also reports one step of black-sheep challenge progress, at a point one
			// unit above the sheep.
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBlackSheep>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0,1,0));
			break;
		case 3: SetSheepColor(SheepColor.kBrightGrey, true); break;
			//we leave out raviolio sheep, it do not look cute at all on them ^-^
		case 7: SetSheepColor(SheepColor.kBeige, true); break;
		case 9: SetSheepColor(SheepColor.kGrey, true); break;
		case 10: SetSheepColor(SheepColor.kBrightOrange, true); break;
		default: SetSheepColor(SheepColor.kWhite, true); break;
		}
	}

#region animation handling
	/// <summary>
	/// Resolves a request to the clip that will play and rejects it when already shown or blocked
	/// by poison. Otherwise it updates state and queues the Animator change for LateUpdate; forced
	/// only turns off the crossfade.
	/// </summary>
	protected void SetAnimation(AnimationData animData, bool forced = false){
		// ad is the animation used for the sound lookup. It stays the request unless the baby
		// variant has its own sound: FullBahShort for a baby becomes BabyFullBahShort and uses
		// that entry, while FullEating becomes BabyFullEat, which has none, so the adult eating
		// sound plays.
		AnimationData ad = animData;
		if(isBaby && !animData.babyAnimation){
			if (babyAnimationMapping.ContainsKey(animData)) {
				mTargetAnim = animData;
				animData = babyAnimationMapping[animData]; //map to baby animation
				if (soundMapping.ContainsKey(animData)) {
					ad = animData;
				}
			} else {
				// Returning here leaves mTargetAnim unchanged, so the baby keeps its previous
				// target.
				return; //If this is not in the dictionary - we abort as there is no Animation for it
			}
		} else if(!isBaby && mHatType == AnimatedSprite.HatType.kHat){
			// Adults in a kHat-type hat play the hat variant if one exists. The target is always
			// the unmapped request.
			if (hatAnimationMapping.ContainsKey(animData)) {
				mTargetAnim = animData;
				animData = hatAnimationMapping[animData]; //map to hat animation
			} else {
				mTargetAnim = animData;
			}
		} else {
			//only set the target anim here, as the next lines will abort if the anim can not be swapped yet
			mTargetAnim = animData;
		}		
		
		// Called only after the remapping, which needs no components; the checks below use
		// mFlockSheep and mAnimator.
		Init();
		
		// The comparison uses the remapped animation. A poisoned sheep refuses animations without
		// showPoisonEffect, but mTargetAnim is already stored, so LateUpdate keeps requesting it
		// and it plays once the poison ends.
		if(animData.Equals(currentAnim) || (mFlockSheep.poison.isPoisoned && !animData.showPoisonEffect)) {
			return;
		}
		
		if(animationChangedCallback != null) {
			animationChangedCallback(currentAnim, animData);
		}
		
		// Runs before currentAnim is replaced so the old animation's stopOnAnimationChange flag is
		// read.
		PlaySoundForAnimation(ad, currentAnim);
		currentAnim = animData;
		int nextAnimationHash = GetAnimationHash(animData);
		// Duration goes through the remapping again and uses mood, while the hash above uses
		// moodModified.
		mRemainingTimeInCurrentAnimation = GetAnimationDuration(animData);
		mAnimDuration = 0f;
				
		OnAnimationChanged();
		
		// Animations without a separate head drop the head layer to weight 0, so the base clip
		// alone shows.
		if(animData.separateHeadAnimation){
			//we have to make sure that the head overrides whatever we play in the base layer
			mAnimator.SetLayerWeight(HEAD_ANIMATION_LAYER, 1f);
		} else {
			mAnimator.SetLayerWeight(HEAD_ANIMATION_LAYER, 0f);
		}
				
		mDirty = true;
		mNextAnimationHash = nextAnimationHash;
		// Crossfading is skipped when forced or when the head transform is mirrored on x;
		// LateUpdate then switches instantly with Play.
		if(forced || mSheepHead.localScale.x < 0f){
			mNextAnimationShouldCrossfade = false;
		} else {
			mNextAnimationShouldCrossfade = true;
		}
		
		// Effects are refreshed on every accepted change, so poison or love state changes show up
		// with the next animation.
		HandleEffects();
	}
	
	public void PlayAnimation(AnimationData animData) {
		SetAnimation(animData, false);
	}
	
	/// <summary>
	/// Toggles every MonoBehaviour on this object and its children, inactive ones included, except
	/// animation controllers and ShadowMeshGenerator. It also sets the Animator speed to 0 or 1;
	/// before Init assigns mAnimator only the behaviours are toggled.
	/// </summary>
	public void FreezeSheep(bool freeze) {
		freezeSheep = freeze;
		
		MonoBehaviour[] behaviours = GetComponentsInChildren<MonoBehaviour>(true);
		for(int i = 0; i < behaviours.Length; i++) {
			if(!(behaviours[i] is BaseAnimationController) && !(behaviours[i] is ShadowMeshGenerator)) {
				behaviours[i].enabled = !freezeSheep;
			}
		}
		
		if(mAnimator != null) {
			mAnimator.speed = freezeSheep ? 0 : 1;
		}
	}
	
	public void ForcePlayAnimation(AnimationData animData) {
		SetAnimation(animData, true);
	}
	
	/// <summary>
	/// Plays on the head layer at once, bypassing the queue, the target and currentAnim. Passing
	/// null as the old animation means no earlier sound is stopped, and the clip shows only while a
	/// separate-head animation holds that layer's weight at 1.
	/// </summary>
	public void PlayHeadAnimation(AnimationData animData)
	{
		int animHash = GetAnimationHash(animData);	
		mAnimator.Play(animHash, HEAD_ANIMATION_LAYER);
		
		PlaySoundForAnimation(animData, null);
		HandleEffects();
	}
	
	public abstract bool IsLookingIntoCamera();
#endregion

#region animation listeners
	/// <summary>
	/// Duplicate registrations are ignored, so each listener is called once per change.
	/// </summary>
	public void AddObserver(IAnimationListener listener) {
		if(mAnimationListeners.Contains(listener)) return;
	
		mAnimationListeners.Add(listener);
	}
	
	public void RemoveObserver(IAnimationListener listener) {
		mAnimationListeners.Remove(listener);
	}
	
	/// <summary>
	/// Called after currentAnim is assigned, so listeners get the new animation's name for the
	/// current moodModified.
	/// </summary>
	protected void OnAnimationChanged() {
		for(int i = 0; i < mAnimationListeners.Count; i++) {
			string anim = GetAnimationName(currentAnim);
			mAnimationListeners[i].OnAnimationChanged(anim);
		}
	}
#endregion
	
#region getters
	/// <summary>
	/// Name and hash are both looked up with moodModified, the same value used when the state is
	/// played.
	/// </summary>
	public string GetAnimationName(AnimationData animData){
		return animData.GetName(mFlockSheep.moodModified);
	}
	
	public int GetAnimationHash(AnimationData animData){
		return animData.GetHash(mFlockSheep.moodModified);
	}
	
	/// <summary>
	/// Applies the same baby and hat remapping as SetAnimation so the duration matches the clip
	/// that will play. A baby animation with no mapping returns 0.
	/// </summary>
	public float GetAnimationDuration(AnimationData animData){
		if(isBaby && !animData.babyAnimation){
			if (babyAnimationMapping.ContainsKey(animData)) {
				animData = babyAnimationMapping[animData]; //map to baby animation
			} else {
				return 0f; //If this is not in the dictionary - we abort as there is no Animation for it
			}
		} else if(!isBaby && mHatType == AnimatedSprite.HatType.kHat){
			if (hatAnimationMapping.ContainsKey(animData)) {
				animData = hatAnimationMapping[animData]; //map to hat animation
			}
		}
		
		return animData.GetDuration(mFlockSheep.mood);
	}
#endregion

#region animator proxy functions
	/// <summary>
	/// These forward to the Animator and need Init to have assigned mAnimator.
	/// </summary>
	public void SetFloat(int hash, float value)	{
		mAnimator.SetFloat(hash, value);
	}

	public float GetFloat(int hash) {
		return mAnimator.GetFloat(hash);
	}
#endregion
	
#region Sound and Sound Variables
	/// <summary>
	/// The old sound is stopped only if the previous animation's entry asks for it; the new sound
	/// starts only if the new animation has an entry.
	/// </summary>
	private void PlaySoundForAnimation(AnimationData newAnimationData, AnimationData currentAnimationData){
		//stop (if needed)
		if (currentAnimationData != null && soundMapping.ContainsKey(currentAnimationData)) {
			if (soundMapping[currentAnimationData].stopOnAnimationChange){
				mSoundController.StopSound();
			}
		}
		//play
		if (soundMapping.ContainsKey(newAnimationData)) {
			AnimationSound animationSoundData = soundMapping[newAnimationData];
			float delay = animationSoundData.delay;
			
			// Example with FullBahLong: moodModified -60 gives 0.5 s, 60 gives 0.17 s, and 0 gives
			// the base 0.17 s. The bounds are strict, so exactly 50 uses the base delay.
			float mod = mFlockSheep.moodModified;
			if (mod < -50f && animationSoundData.delayAngry >= 0 ) {
				delay = animationSoundData.delayAngry;
			} else if (mod > 50f && animationSoundData.delayHappy >= 0 ) {
				delay = animationSoundData.delayHappy;
			}
			
			// A delay of zero or less plays right away instead of being scheduled.
			if (delay > 0){
				mSoundController.PlaySoundDelayed(animationSoundData.soundType, delay, animationSoundData.variation);
			}else{
				mSoundController.PlaySound(animationSoundData.soundType, animationSoundData.variation);
			}
		}
	}
#endregion
	
	/// <summary>
	/// Only the visible tint changes unless saveAsDefault is set. Then the color becomes
	/// mWoolColor, which Start and GetWoolColor use, and achievements are checked again.
	/// </summary>
	public void SetSheepColor(SheepColor woolColor, bool saveAsDefault = false) {
		GetComponent<ColorizableSheep>().WoolColorChanged(CustomColor.GetColor(woolColor));
		
		if(saveAsDefault) {
			mWoolColor = woolColor;
			CheckForAchievements();
		}
	}
	
	/// <summary>
	/// Color.Lerp clamps percentage to 0..1, so 0.5 gives the midpoint and 1.5 gives the target.
	/// Saving the target here does not run the achievement check.
	/// </summary>
	public void FadeSheepColor(SheepColor startColor, SheepColor targetColor, float percentage, bool saveTargetAsDefault = false){
		Color start = CustomColor.GetColor(startColor);
		Color target = CustomColor.GetColor(targetColor);
		
		Color nextColor = Color.Lerp(start, target, percentage);
		
		GetComponent<ColorizableSheep>().WoolColorChanged(nextColor);
		
		if(saveTargetAsDefault) {
			mWoolColor = targetColor;
		}
	}
	
	public SheepColor GetWoolColorType() {
		return mWoolColor;
	}
	
	public Color GetWoolColor()	{
		return CustomColor.GetColor(mWoolColor);
	}
	
	public HatSpriteProvider.Hat GetHatSprite() {
		return mCurrentHat;	
	}
	
	public AnimatedSprite.HatType GetHatType() {
		return mHatType;	
	}
	
	public abstract void SetHatSprite(HatSpriteProvider.Hat hat, AnimatedSprite.HatType type);
	
	/// <summary>
	/// Poison wins over love. love.value below -50 shows hearts, and any other state removes the
	/// attached effect.
	/// </summary>
	public void HandleEffects() {
		if(mFlockSheep.poison.isPoisoned) {
			PlayEffect(SheepEffects.kPoision);
		} else if(mFlockSheep.love.value < -50f) {
			PlayEffect(SheepEffects.kLove);
		} else {
			StopEffect();
		}
	}
	
	/// <summary>
	/// Replaces any attached effect with a particle prefab loaded from the particles bundle and
	/// parented to the head's first child at a fixed offset.
	/// </summary>
	protected void PlayEffect(SheepEffects effect){
		if(mCurrentEffect == effect)
			return;
		
		mCurrentEffect = effect;
		
		if(mAttachedEffect != null)
			Destroy(mAttachedEffect);
		
		GameObject bubbleTemplate = null;
		Transform bubbleParent = null;	
		Vector3 particlePos = Vector3.zero;
		
		switch(effect){
		case SheepEffects.kPoision:
			bubbleTemplate = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("particles", "poisonBubbleParticle");
			SheepPartHead head = GetComponentInChildren<SheepPartHead>();
			if(head != null){
				bubbleParent = head.transform.GetChild(0);
			}
			//there are different positions for adult and baby sheep
			if(!isBaby) {
				particlePos = new Vector3(-0.25f,-0.75f,-0.075f);
			} else {
				particlePos = new Vector3(-0.25f,-0.2f,-0.1f);
			}
			break;
		case SheepEffects.kLove:
			bubbleTemplate = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("particles", "heartParticle");
			SheepPartHead head2 = GetComponentInChildren<SheepPartHead>();
			if(head2 != null){
				bubbleParent = head2.transform.GetChild(0);
			}
			particlePos = new Vector3(-0.125f,0.35f,-0.1f);
			break;
		}
		
		// If the asset or the head is missing, the effect is recorded as none so the next
		// HandleEffects call tries again.
		if(bubbleTemplate != null && bubbleParent != null){
			// Spawned at the sheep's position, then parented and moved to the offset in the head's
			// local space.
			GameObject go = Instantiate(bubbleTemplate, transform.position, Quaternion.identity) as GameObject;
			go.transform.parent = bubbleParent;
			go.transform.localPosition = particlePos;
			mAttachedEffect = go;
		}else{
			mCurrentEffect = SheepEffects.kNone;
		}
	}
	
	/// <summary>
	/// mCurrentEffect is reset only when an effect object exists to destroy.
	/// </summary>
	public void StopEffect(){
		if(mAttachedEffect != null) {
			GameObject.Destroy(mAttachedEffect);
			mCurrentEffect = SheepEffects.kNone;
		}
	}
	
	/// <summary>
	/// Applies the change SetAnimation queued, after every Update of the frame.
	/// </summary>
	protected virtual void LateUpdate(){
		if(freezeSheep)
			return;
		
		if(mDirty) {
			mDirty = false;
			
			if(mNextAnimationShouldCrossfade)
			{	
				AnimatorStateInfo stateInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
				// CrossFade takes the duration as a fraction, so 80 ms is divided by the current
				// base clip length: a 0.4 s clip gives 0.2.
				float clipLength = stateInfo.length;
				
				//set translation time to 80 ms
				float fadeTime = 0.08f/clipLength;
				
				mAnimator.CrossFade(mNextAnimationHash, fadeTime, 0);
			} else {
				mAnimator.Play(mNextAnimationHash, BASE_ANIMATION_LAYER);
			}
		} else {
			// With nothing queued, the base layer is sent back to the last requested hash whenever
			// its state's short name hash differs.
			if(mAnimator.GetCurrentAnimatorStateInfo(BASE_ANIMATION_LAYER).shortNameHash != mNextAnimationHash) {
				mAnimator.Play(mNextAnimationHash, BASE_ANIMATION_LAYER); //we often run into the case that the animation was changed too much
			}
		} 
		
		// Both timers advance only when not frozen, because of the return above.
		mRemainingTimeInCurrentAnimation -= Time.deltaTime;
		mAnimDuration += Time.deltaTime;
		if (mAnimDuration > 0.2f)
		{
			// After 0.2 seconds, a target that differs from currentAnim is requested again. For
			// baby or hat remaps this stops early in SetAnimation, because the remapped clip is
			// already current.
			if (currentAnim == null || !currentAnim.Equals(mTargetAnim))
			{
				//Location handling is done else where
				if (currentAnim != Animations.BabyFullTurn01 && currentAnim != Animations.BodySheepTurn01)
				{
					SetAnimation (mTargetAnim, false);
				}
			}
		}

	}
	
#region Highlightable implementation
	/// <summary>
	/// Returns 0 while the state derives from StateUseToy (StateUseToy itself does not count) or
	/// cannot be aborted by a shop item. Otherwise it returns the baby or adult bit, plus the hair
	/// bit for adults that are not naked; sheep without a state machine count as abortable.
	/// </summary>
	public virtual int GetHighlightMask() {
		int mask = 0;
		ISheepState currentState = null;
		
		// only use state if it's an active sheep
		if(mStateMachine != null) {
			currentState = mStateMachine.GetCurrentState();
		}
		
		if(currentState == null || !currentState.GetType().IsSubclassOf(typeof(StateUseToy))) {
			if(currentState == null || currentState.CanBeAborted(ISheepState.AbortType.kAbortByShopItem)) {
				mask = isBaby ? HighlightProperties.HIGHLIGHT_SHEEP_BABY : HighlightProperties.HIGHLIGHT_SHEEP_ADULT;
				if(!isBaby && mFlockSheep.GetWoolSize() != WoolSizeController.WoolSize.kSizeNaked) {
					mask |= HighlightProperties.HIGHLIGHT_SHEEP_WITH_HAIR;
				}
			}
		}
		
		return mask;
	}
#endregion

#region SaveGameSerializable
	/// <summary>
	/// Only a sheep saved frozen is restored here. It subscribes LoadFinished, plays the saved
	/// clips at their stored normalized times, and sets Time.timeScale to 0, which pauses time for
	/// the whole game.
	/// </summary>
	public void OnLoad(List<System.Type> attributes) {
		if(freezeSheep){
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += LoadFinished;
			
			// OnLoad can run before Init, so the Animator is fetched here if it is still missing.
			if(mAnimator == null){
				mAnimator = GetComponent<Animator>();
			}
			
			if(clipName != string.Empty){
				mAnimator.Play(clipName, BASE_ANIMATION_LAYER, editorAnimationTime);
			}
			
			if(headClipName != string.Empty){
				mAnimator.Play(headClipName, HEAD_ANIMATION_LAYER, editorHeadAnimationTime);
			}
			
			Time.timeScale = 0;
		}
	}
	
	/// <summary>
	/// Applies the saved freeze once loading is over, disabling the sheep's other behaviours and
	/// stopping the Animator.
	/// </summary>
	void LoadFinished() {
		FreezeSheep(freezeSheep);
	}
#endregion

#region IPoolable implementation
	void OnEnvironmentChanged(bool savegameReload) {
		CheckForAchievements();
	}
	
	/// <summary>
	/// Does nothing before Init because it reads mFlockSheep. Only males count, and progress is
	/// added when the current environment, hat and white wool match one of the two combinations.
	/// </summary>
	protected virtual void CheckForAchievements() {
		if(!mInitialized)
			return;
		
		if(mFlockSheep.gender == FlockSheep.SheepGender.Male)
		{
			Environments curEnv = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
			
			if(curEnv == Environments.kPirate && mCurrentHat == HatSpriteProvider.Hat.kHatPirate && mWoolColor == SheepColor.kWhite)
			{
				GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.captainblackbaa", 1);
			} 
			else if(curEnv == Environments.kWildWest && mCurrentHat == HatSpriteProvider.Hat.kHatCowboy && mWoolColor == SheepColor.kWhite)
			{
				GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.billythesheep", 1);
			}
		}
	}
	
	/// <summary>
	/// Each activation subscribes and each deactivation unsubscribes, so a pooled sheep that is
	/// reused keeps a single handler per event.
	/// </summary>
	public void OnActivated() {
		CheckForAchievements();
		GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged += OnEnvironmentChanged;
		GlobalGameObjects.AchievementManager.OnAchievementsReloaded += CheckForAchievements;
	}
	
	public void OnDeactivated() {
		GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged -= OnEnvironmentChanged;
		GlobalGameObjects.AchievementManager.OnAchievementsReloaded -= CheckForAchievements;
	}
	
	public void OnCreated() { }

	/// <summary>
	/// Sheeps have a very high priority - to make sure that locator are popped before
	/// destroying the prefabs
	/// </summary>
	/// <returns>The pool priority.</returns>
	public int GetPoolPriority() {
		return 1;
	}
#endregion
}
