using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Hands out the cloud pictures for a size of cloud, loaded from Resources/Clouds/<Size>/<Frame>.
	/// </summary>
	[AddComponentMenu("CloudsAndSheep/Clouds/CloudSpriteProvider")]
	public class CloudSpriteProvider : MonoBehaviour
	{
		public enum FrameType
		{
			kNormal,
			kRain,
			kThunder,
		}

		private const string kResourcePath = "Clouds/";
		private Dictionary<string, Sprite[]> mSprites = new Dictionary<string, Sprite[]>();

		/// <summary>
		/// The pictures for a cloud of the size in the frame type; never empty (a blank sprite
		/// stands in when there are none).
		/// </summary>
		public Sprite[] GetSpritesForCloud(SizeCategory size, FrameType frameType)
		{
			string key = size.ToString() + "/" + frameType.ToString();
			Sprite[] sprites;
			if (!mSprites.TryGetValue(key, out sprites))
			{
				sprites = Resources.LoadAll<Sprite>(kResourcePath + key);
				if (sprites == null || sprites.Length == 0)
				{
					sprites = new Sprite[] { Resources.Load<Sprite>(kResourcePath + key) };
				}
				mSprites[key] = sprites;
			}
			return sprites;
		}
	}
}
