/*
 * Balloon for a social quest. Init decodes the quest's reward bytes into a ResourcePackage and
 * floats icons for the first non-zero resource, checked in fixed order. Init also switches
 * quest-specific objects on or off by the package's quest id. Start subscribes to the static
 * QuestCompleted event, so the balloon pops with success when its quest completes elsewhere. On
 * success, DestroyBallon spawns boosted XP and every resource kind from the package. Balloons
 * restored from a save are destroyed at once.
 */
using UnityEngine;
using System.Collections.Generic;
using galrerel;
using System;
using System.Linq;
using miberen;

public class SocialQuestBalloon : BalloonModule
{ 
	/// <summary>
	/// Each entry switches its objects on when its value equals the quest id byte, and off
	/// otherwise.
	/// </summary>
	public GameObjectsForQuest[] gameObjectsForQuest;

	private GameObject mCarrier;

	private SocialGamingManager.Quest mQuest;
	public SocialGamingManager.Quest Quest
	{
		get
		{
			return mQuest;
		}
	}

	protected override void Start()
	{
		base.Start();
		// The base lifecycle hooks run before the subscription is made.
		OnCreated();
		OnActivated();

        // Subscription to a static event; DestroyBallon and OnDestroy remove it so the destroyed
        // balloon is not called again.
        SocialQuestManager.QuestCompleted += SocialQuestManager_QuestCompleted;
	}

	private void OnDestroy()
	{
		SocialQuestManager.QuestCompleted -= SocialQuestManager_QuestCompleted;
	}

    private void SocialQuestManager_QuestCompleted(SocialGamingManager.Quest obj)
    {
        // Every live balloon receives each completion, but only the one holding that quest pops.
        if (obj == mQuest)
            DestroyBallon(true);
    }

	public void Init(SocialGamingManager.Quest quest)
	{
		base.Init ();
		this.mQuest = quest;

		mTutorialCountdownDefault = -1.0f;
		mTutorialCountdown = mTutorialCountdownDefault;

		// Transform SocialGamingManager.Quest.RewardData into a readable ResourcePackage.
		ResourcePackage package = new ResourcePackage();
		package.Bytes = quest.RewardData;

		// Gem, happy star, wool, wood and flower are checked in that order, and only the first
		// non-zero one is shown. For example, 0 gems and 5 wool shows five wool icons. If all are
		// zero, no carrier is made.
		if (package.GetInfo((int)ResourceType.RESOURCE_GEM) != 0)
		{
			ShowResource(GlobalGameObjects.ResourceManager.resourceIcons[4], package.GetInfo((int)ResourceType.RESOURCE_GEM));
		}
		else if (package.GetInfo((int)ResourceType.RESOURCE_HAPPY_STAR) != 0)
		{
			ShowResource(GlobalGameObjects.ResourceManager.resourceIcons[0], package.GetInfo((int)ResourceType.RESOURCE_HAPPY_STAR));
		}
		else if (package.GetInfo((int)ResourceType.RESOURCE_WOOL) != 0)
		{
			ShowResource(GlobalGameObjects.ResourceManager.resourceIcons[1], package.GetInfo((int)ResourceType.RESOURCE_WOOL));
		}
		else if (package.GetInfo((int)ResourceType.RESOURCE_WOOD) != 0)
		{
			ShowResource(GlobalGameObjects.ResourceManager.resourceIcons[2], package.GetInfo((int)ResourceType.RESOURCE_WOOD));
		}
		else if (package.GetInfo((int)ResourceType.RESOURCE_FLOWER) != 0)
		{
			ShowResource(GlobalGameObjects.ResourceManager.resourceIcons[3], package.GetInfo((int)ResourceType.RESOURCE_FLOWER));
		}

		if (gameObjectsForQuest != null && gameObjectsForQuest.Length > 0)
		{
			// GetInfo returns a byte here, so the id and the amounts shown range from 0 to 255.
			byte id = package.GetInfo((int)ResourceType.RESOURCE_QUEST_ID);
			for (int index = 0; index < gameObjectsForQuest.Length; index++)
			{
				gameObjectsForQuest[index].SetActiveByType(id);
			}
		}
	}

	protected override void ShowPopup(Vector3 screenPosition)
	{
		// The popup is left to SocialGamingManager, identified by the quest's identifier.
		SocialGamingManager.Instance.ShowQuest(mQuest.QuestIdentifier, null);
	}
	
	public override void DestroyBallon(bool success)
	{
        // Unsubscribes first, so a later completion event cannot pop this balloon a second time.
        SocialQuestManager.QuestCompleted -= SocialQuestManager_QuestCompleted;

		Vector3 initialPosition = transform.position;
		float yClipShouldBe = Mathf.Max(0.0f, GlobalGameObjects.WorldConstraints.worldMin.y + 3.0f - initialPosition.z);
		if (yClipShouldBe > 0)
		{
			initialPosition.z += yClipShouldBe;
			initialPosition.y -= Mathf.Tan(Mathf.PI / 15) * yClipShouldBe;
		}

		if (success)
		{
			ResourcePackage package = new ResourcePackage();
			package.Bytes = mQuest.RewardData;

			// Amounts are read from the same reward bytes that Init used; each kind is passed to
			// SpawnResources, even when its amount is zero.
			ExpBubbles.Spawn(GlobalGameObjects.XpBoostManager.GetBoostedExperience(package.GetInfo((int)ResourceType.RESOURCE_EXPERIENCE)), initialPosition);
			ResourceManager.SpawnResources(Resource.Gem, package.GetInfo((int)ResourceType.RESOURCE_GEM), initialPosition, 0f);
			ResourceManager.SpawnResources(Resource.HappyStars, package.GetInfo((int)ResourceType.RESOURCE_HAPPY_STAR), initialPosition, 0f);
			ResourceManager.SpawnResources(Resource.Wool, package.GetInfo((int)ResourceType.RESOURCE_WOOL), initialPosition, 0f);
			ResourceManager.SpawnResources(Resource.Wood, package.GetInfo((int)ResourceType.RESOURCE_WOOD), initialPosition, 0f);
			ResourceManager.SpawnResources(Resource.Petal, package.GetInfo((int)ResourceType.RESOURCE_FLOWER), initialPosition, 0f);
		}
		
		base.DestroyBallon(success);		
	}

	private void ShowResource(Sprite sprite, int amount)
	{			
		// Throws if there is no child named "BalloonSprite".
		GameObject child = gameObject.GetComponentsInChildren<Transform>().Where(x => x.name == "BalloonSprite").ToArray()[0].gameObject;	
		SpriteRenderer mBalloonRenderer = child.GetComponent<SpriteRenderer>();		
		mCarrier = new GameObject("resourceCarrier");
		mCarrier.transform.parent = child.transform;
		mCarrier.transform.localPosition = new Vector3(0.05f, 0.075f, 0.001f);
		mCarrier.transform.localRotation = Quaternion.identity;
		
		Bounds spriteRendererBounds = mBalloonRenderer.bounds;
		float startOffsetRadians = UnityEngine.Random.value * 2 * Mathf.PI;
		int layerId = LayerID.ExcludeFromScreenshot;
		Material balloonMaterial = GetComponentInChildren<SpriteRenderer>().sharedMaterial;
		// Gives each icon a distinct random depth, 0.001 apart in z, the same way as the gem
		// balloon.
		List<int> depths = new List<int>(Enumerable.Range(0, amount));
		Vector2 maxItemOffset = new Vector2(spriteRendererBounds.size.x * 0.25f, spriteRendererBounds.size.y * 0.25f);
		for (int i = 0; i < amount; ++i) 
		{
			GameObject item = new GameObject("resource" + 0);
			item.layer = layerId;
			item.transform.parent = mCarrier.transform;
			// Resource icons are scaled to 0.45, smaller than the 0.675 used for gems.
			item.transform.localScale = Vector3.one * 0.45f;
			
			SpriteRenderer spriteRenderer = item.AddComponent<SpriteRenderer>();
			spriteRenderer.sortingOrder = mBalloonRenderer.sortingOrder;
			spriteRenderer.sprite = sprite;
			spriteRenderer.sharedMaterial = balloonMaterial;
			
			float rad = (2f * Mathf.PI / amount * i) + startOffsetRadians;
			// A single icon sits centred; more icons are spread 0.5–1 of the way out to a quarter
			// of the sprite bounds.
			float fraction = (amount == 1) ? 0f : UnityEngine.Random.Range(0.5f, 1f);
			int randomDepth = depths[UnityEngine.Random.Range(0, depths.Count)];
			depths.Remove(randomDepth);
			item.transform.localPosition = new Vector3(fraction * maxItemOffset.x * Mathf.Sin(rad), fraction * maxItemOffset.y * Mathf.Cos(rad), 0.001f * randomDepth);
			item.transform.localRotation = Quaternion.identity;
			
			StartCoroutine(Helper.AnimateSinY(item, i));
		}
	}

	#region SaveGame

	public override void OnLoad(System.Collections.Generic.List<Type> attributes)
	{
		base.OnLoad(attributes);
		// Saved social-quest balloons are not restored; they are removed right after the base
		// load.
		Destroy(gameObject);
	}
	#endregion

	[Serializable]
	public class GameObjectsForQuest
	{
		[SerializeField]
		private byte value;
		[SerializeField]
		private GameObject[] gameObjects;
		public void SetActiveByType(byte _value)
		{
			// An entry with no objects does nothing.
			if (gameObjects == null || gameObjects.Length == 0)
			{
				return;
			}

			bool active = value == _value;
			for (int index = 0; index < gameObjects.Length; index++)
			{
				gameObjects[index].SetActive(active);
			}
		}
	}
}
