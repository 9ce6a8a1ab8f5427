/*
 * Builds a lookup from the serialized hatData array to sprites by hat, layer and facing.
 * Initialize must run before either getter. For each entry it stores adult front, middle and back
 * layers with down, up and camera-facing sprites, and baby front and back layers with down and
 * camera sprites only. GetHatSprites and GetBabyHatSprites hand out the stored
 * orientation-to-sprite maps themselves, so all callers share one dictionary per hat and layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class HatSpriteProvider : ScriptableObject{
	
	public enum Hat { 
		kHatNone = 0,
		kHatCowboy,
		kHatZylinder,
		kHatBasecap,
		kHatBeret, 
		kHatChinese,
		kHatSombrero,
		kHatViking, 
		kHatFootball,
		kHatScarf,
		kHatPirate,
		kHatFloppy,
		kHatShepherd, 
		kHatFeather, 
		kHatSoldier, 
		kHatFemale01, 
		kHatFemale02, 
		kHatFemale03, 
		kHatFemale04, 
		kHatFemale05, 
		kHatFemale06, 
		kHatChristmas, 
		kHatEarMuffs,
		kHatFur, 
		kHatWoolenCap, 
		kHatBunny, 
		kHatEasterBasket
	};
	
	private enum HatLayout
	{
		kLayoutFront = 1,
		kLayoutMiddle = 2,
		kLayoutBack = 3
	}
	
	[System.Serializable]
	public class HatData
	{
		public Sprite spriteFront;
		public Sprite spriteMiddle;
		public Sprite spriteBack;
	}
	
	[System.Serializable]
	public class HatSpriteData
	{
		public Hat hat;
		public HatData orientationDown;
		public HatData orientationUp;
		public HatData orientationCamera;
		public HatData orientationDownBaby;
		public HatData orientationCameraBaby;
	}
	
	public HatSpriteData[] hatData;
	
	/// <summary>
	/// Keyed by GetIndex, with each value mapping orientation to sprite. It stays null until
	/// Initialize runs.
	/// </summary>
	Dictionary<int, Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>> sHats;
	
	public void Initialize()
	{
		sHats = new Dictionary<int, Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>>();

		foreach( HatSpriteData data in hatData )
		{
			AddEntry( GetIndex( data.hat, HatLayout.kLayoutFront , false), data.orientationDown.spriteFront , data.orientationUp.spriteFront, data.orientationCamera.spriteFront );
			AddEntry( GetIndex( data.hat, HatLayout.kLayoutMiddle, false), data.orientationDown.spriteMiddle , data.orientationUp.spriteMiddle, data.orientationCamera.spriteMiddle );
			AddEntry( GetIndex( data.hat, HatLayout.kLayoutBack , false), data.orientationDown.spriteBack , data.orientationUp.spriteBack, data.orientationCamera.spriteBack );
			
			// Baby hats have no middle layer and no up view, so their kUp slot is stored as null.
			AddEntry( GetIndex( data.hat, HatLayout.kLayoutFront , true), data.orientationDownBaby.spriteFront , null, data.orientationCameraBaby.spriteFront );
			AddEntry( GetIndex( data.hat, HatLayout.kLayoutBack , true), data.orientationDownBaby.spriteBack , null, data.orientationCameraBaby.spriteBack );
		}
	}
	
	void AddEntry(int id,
	              Sprite down, Sprite up, Sprite front)
	{
		// Dictionary.Add throws on a key that is already present, so a hat listed twice in hatData
		// makes Initialize fail.
		sHats.Add( id, new Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>( new HatSpriteAnimationData.HatOrientationComparer() ) );
		
		sHats[id].Add(HatSpriteAnimationData.HatOrientation.kDown, down);
		sHats[id].Add(HatSpriteAnimationData.HatOrientation.kUp, up);
		sHats[id].Add(HatSpriteAnimationData.HatOrientation.kFront, front);
	}
	
	/// <summary>
	/// Keys are hat*100 plus the layout, plus another 50 for adults. For kHatCowboy (1), the back
	/// layer is 153 for an adult and 103 for a baby. Layouts 1..3 stay below 50, so keys never
	/// collide.
	/// </summary>
	private int GetIndex(Hat hat, HatLayout hatLayout, bool isBaby)
	{
		if (isBaby)
			return (int)hat * 100 + (int)hatLayout;
		else
			return (int)hat * 100 + 50 + (int)hatLayout;
	}
	
	public void GetHatSprites( Hat hat, 
	                          out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> frontSprites, 
	                          out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> middleSprites, 
	                          out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> backSprites)
	{
		// The dictionary indexer throws KeyNotFoundException for a hat missing from hatData.
		frontSprites = sHats[GetIndex(hat, HatLayout.kLayoutFront, false)];
		middleSprites = sHats[GetIndex(hat, HatLayout.kLayoutMiddle, false)];
		backSprites = sHats[GetIndex(hat, HatLayout.kLayoutBack, false)];
	}
	
	public void GetBabyHatSprites( Hat hat, 
	                              out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> fronSprites, 
	                              out Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> backSprites )
	{
		fronSprites = sHats[GetIndex(hat, HatLayout.kLayoutFront, true)];
		backSprites = sHats[GetIndex(hat, HatLayout.kLayoutBack, true)];
	}
}
