// Stand-in for UnityEngine (engine stub): immediate-mode GUI (GUI, GUILayout, styles); nothing is drawn and nothing is clicked.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public partial class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public partial class GUIContent
	{
		public string text;
		public Texture image;
		public string tooltip;

		public GUIContent()
		{
			text = string.Empty;
		}

		public GUIContent(string text)
		{
			this.text = text ?? string.Empty;
		}

		public GUIContent(string text, Texture image)
		{
			this.text = text ?? string.Empty;
			this.image = image;
		}
	}

	public partial class GUIStyle
	{
		// Text is measured with a fixed advance per character (there is no font rasteriser here).
		const float kCharWidth = 7f;
		const float kLineHeight = 16f;

		public string name = string.Empty;
		public bool wordWrap;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public FontStyle fontStyle = FontStyle.Normal;
		public int fontSize;
		public Font font;
		public bool richText = true;
		public RectOffset border = new RectOffset();
		public RectOffset padding = new RectOffset();
		public RectOffset margin = new RectOffset();
		public float fixedWidth;
		public float fixedHeight;

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			wordWrap = other.wordWrap;
			alignment = other.alignment;
			fontStyle = other.fontStyle;
			fontSize = other.fontSize;
			font = other.font;
			richText = other.richText;
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
		}

		float CharWidth { get { return fontSize > 0 ? fontSize * 0.5f : kCharWidth; } }
		float LineHeight { get { return fontSize > 0 ? fontSize * 1.2f : kLineHeight; } }

		/// <summary>Widest line plus padding (min: longest word when wrapping, else the widest line).</summary>
		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			string text = content != null ? content.text ?? string.Empty : string.Empty;
			int widestLine = 0;
			int longestWord = 0;
			foreach (string line in text.Split('\n'))
			{
				widestLine = Mathf.Max(widestLine, line.Length);
				foreach (string word in line.Split(' '))
					longestWord = Mathf.Max(longestWord, word.Length);
			}
			maxWidth = widestLine * CharWidth + padding.horizontal;
			minWidth = (wordWrap ? longestWord : widestLine) * CharWidth + padding.horizontal;
		}

		public Vector2 CalcSize(GUIContent content)
		{
			string text = content != null ? content.text ?? string.Empty : string.Empty;
			string[] lines = text.Split('\n');
			int widest = 0;
			foreach (string line in lines)
				widest = Mathf.Max(widest, line.Length);
			// Example: "Hello" in the button style at fontSize 0 gives 5 × 7 + 12 = 47 wide by 16
			// + 6 = 22 high; Unity measures the same content with the font's real glyphs instead.
			return new Vector2(widest * CharWidth + padding.horizontal, lines.Length * LineHeight + padding.vertical);
		}
	}

	public partial class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle { name = "box", border = new RectOffset(6, 6, 6, 6), padding = new RectOffset(4, 4, 4, 4) };
		public GUIStyle button = new GUIStyle { name = "button", border = new RectOffset(6, 6, 6, 4), padding = new RectOffset(6, 6, 3, 3) };
		public GUIStyle label = new GUIStyle { name = "label", wordWrap = true, padding = new RectOffset(0, 0, 3, 3) };
		public GUIStyle window = new GUIStyle { name = "window", border = new RectOffset(8, 8, 18, 8), padding = new RectOffset(8, 8, 18, 8) };
		public GUIStyle textField = new GUIStyle { name = "textfield", border = new RectOffset(3, 3, 3, 3), padding = new RectOffset(3, 3, 1, 2) };
		public GUIStyle verticalScrollbar = new GUIStyle { name = "verticalscrollbar" };
		public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" };
		public Font font;
	}

	public sealed partial class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;

		internal GUILayoutOption(string kind, float value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public static partial class GUI
	{
		static GUISkin sSkin;

		public static GUISkin skin
		{
			get
			{
				if (sSkin == null)
					sSkin = new GUISkin();
				return sSkin;
			}
			set { sSkin = value; }
		}

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void Box(Rect position, string text) { GUILayoutUtility.sLastRect = position; }
		public static void Label(Rect position, string text) { GUILayoutUtility.sLastRect = position; }
		public static bool Button(Rect position, string text) { GUILayoutUtility.sLastRect = position; return false; }

		/// <summary>Dragging needs a pointer on the window: there is none.</summary>
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
	}

	/// <summary>Lays elements one below the other (or side by side inside a horizontal group) from the top left.</summary>
	public static partial class GUILayout
	{
		sealed class Group
		{
			public bool horizontal;
			public Vector2 cursor;
			public Vector2 origin;
			public float extent;
		}

		static readonly Stack<Group> sGroups = new Stack<Group>();

		static Rect Place(float width, float height, GUILayoutOption[] options)
		{
			if (options != null)
			{
				foreach (GUILayoutOption o in options)
				{
					if (o.kind == "width") width = o.value;
					else if (o.kind == "height") height = o.value;
				}
			}
			Group g = sGroups.Count > 0 ? sGroups.Peek() : null;
			Rect rect;
			if (g == null)
				rect = new Rect(0f, 0f, width, height);
			else
			{
				rect = new Rect(g.cursor.x, g.cursor.y, width, height);
				if (g.horizontal)
				{
					g.cursor.x += width;
					g.extent = Mathf.Max(g.extent, height);
				}
				else
				{
					g.cursor.y += height;
					g.extent = Mathf.Max(g.extent, width);
				}
			}
			// The rectangle is final the moment an element is placed; Unity lays out in a separate
			// Layout event, and during that event GetLastRect returns (0, 0, 1, 1).
			GUILayoutUtility.sLastRect = rect;
			return rect;
		}

		static Rect PlaceText(string text, GUIStyle style, GUILayoutOption[] options)
		{
			Vector2 size = style.CalcSize(new GUIContent(text));
			return Place(size.x, size.y, options);
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption("width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("height", height); }

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			PlaceText(text, GUI.skin.button, options);
			return false;
		}

		public static void Box(string text, params GUILayoutOption[] options) { PlaceText(text, GUI.skin.box, options); }
		public static void Label(string text, params GUILayoutOption[] options) { PlaceText(text, GUI.skin.label, options); }
		public static void Space(float pixels) { Place(pixels, pixels, null); }

		/// <summary>
		/// Width and Height options given to a group are ignored here, unlike Unity, which applies
		/// them to the group.
		/// </summary>
		static void Begin(bool horizontal, GUILayoutOption[] options)
		{
			Group parent = sGroups.Count > 0 ? sGroups.Peek() : null;
			Group g = new Group();
			g.horizontal = horizontal;
			g.origin = parent != null ? parent.cursor : Vector2.zero;
			g.cursor = g.origin;
			sGroups.Push(g);
		}

		static void End()
		{
			// An End without a matching Begin is silently ignored here, whereas Unity reports an
			// error about the unbalanced layout group.
			if (sGroups.Count == 0)
				return;
			Group g = sGroups.Pop();
			float w = g.horizontal ? g.cursor.x - g.origin.x : g.extent;
			float h = g.horizontal ? g.extent : g.cursor.y - g.origin.y;
			if (sGroups.Count > 0)
				Place(w, h, null);
			else
				GUILayoutUtility.sLastRect = new Rect(g.origin.x, g.origin.y, w, h);
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true, options); }
		public static void EndHorizontal() { End(); }
		public static void BeginVertical(params GUILayoutOption[] options) { Begin(false, options); }
		public static void EndVertical() { End(); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			// The scroll position comes back unchanged and nothing is clipped or offset; Unity
			// returns the position as the user moved it.
			Begin(false, options);
			return scrollPosition;
		}

		public static void EndScrollView() { End(); }
	}

	public static partial class GUILayoutUtility
	{
		internal static Rect sLastRect;

		/// <summary>The rectangle of the element laid out last.</summary>
		public static Rect GetLastRect() { return sLastRect; }
	}
}
