// Stand-in for UnityEngine (engine stub): LayerMask over the project's fixed table of layer names.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct LayerMask
	{
		// Unity's built-in layers (0-5) and the user layers that the game names (8 on).
		static readonly string[] sLayerNames = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"CollisionObject3D", "CollideWithSheep", "Items", "ColorZone", "Terrain", "RaycastOnly", "Clouds", "ExcludeFromScreenshot",
			null, null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null
		};

		int mMask;

		public int value { get { return mMask; } set { mMask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.mMask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.mMask = intVal;
			return mask;
		}

		// -1 for a name that is not in the table.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < sLayerNames.Length; i++)
			{
				if (sLayerNames[i] == layerName) return i;
			}
			return -1;
		}

		// Bits of the named layers; unknown names are skipped.
		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException("layerNames");
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
