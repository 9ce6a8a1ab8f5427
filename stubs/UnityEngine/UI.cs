// Stand-in for UnityEngine (engine stub): Canvas, RectTransform and the uGUI types the game uses (UnityEngine.UI.Text, CanvasScaler, GraphicRaycaster); nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public partial class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public float scaleFactor = 1f;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		static Material sDefaultMaterial;

		public static Material GetDefaultCanvasMaterial()
		{
			if (sDefaultMaterial == null)
			{
				sDefaultMaterial = new Material(Shader.Find("UI/Default"));
				sDefaultMaterial.name = "Default UI Material";
			}
			return sDefaultMaterial;
		}
	}

	/// <summary>
	/// The layout rectangle of a UI object. It sits beside the object's Transform (this stand-in keeps one Transform
	/// per object) and hands the Transform members to it.
	/// </summary>
	public partial class RectTransform : Component
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchoredPosition;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// The rect takes sizeDelta as its whole size, whatever the anchors are; in Unity that
		/// holds only when anchorMin equals anchorMax, and stretched anchors add the parent's size.
		/// The pivot still places the rect: with the defaults, pivot 0.5 and size 100 give (-50,
		/// -50, 100, 100).
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		public void SetParent(Transform parent) { transform.SetParent(parent); }
		public void SetParent(Transform parent, bool worldPositionStays) { transform.SetParent(parent, worldPositionStays); }
		public Transform parent { get { return transform.parent; } set { transform.parent = value; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Vector3 localPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }
		public Quaternion localRotation { get { return transform.localRotation; } set { transform.localRotation = value; } }
		public Vector3 localScale { get { return transform.localScale; } set { transform.localScale = value; } }
	}
}

namespace UnityEngine.UI
{
	public abstract partial class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		Material mMaterial;

		/// <summary>The material set on it, else the canvas default.</summary>
		public virtual Material material
		{
			get { return mMaterial != null ? mMaterial : Canvas.GetDefaultCanvasMaterial(); }
			set { mMaterial = value; }
		}

		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}

	[RequireComponent(typeof(RectTransform))]
	public partial class Text : Graphic
	{
		public string text = string.Empty;
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle = FontStyle.Normal;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool supportRichText = true;
		public float lineSpacing = 1f;
	}

	public partial class CanvasScaler : MonoBehaviour
	{
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
	}

	public partial class GraphicRaycaster : MonoBehaviour
	{
		public bool ignoreReversedGraphics = true;
	}
}
