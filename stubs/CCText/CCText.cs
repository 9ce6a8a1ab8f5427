// Stand-in for CCText (bitmap-font text mesh): the text component that builds one quad per character.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text box drawn as a mesh: one quad per visible character (spaces and control characters get
/// none), in text order, with vertices top-left, top-right, bottom-right, bottom-left. Lines are
/// LineHeight apart and wrapped at Width; the box (Width wide, LineCount * LineHeight high) is
/// placed against the transform by the anchors, each line aligned in it, and moved by Offset.
/// Every change rebuilds the mesh at once.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class CCText : MonoBehaviour
{
	public enum AlignmentMode { Left, Center, Right }
	public enum HorizontalAnchorMode { Left, Center, Right }
	public enum VerticalAnchorMode { Top, Middle, Bottom }
	// Text: the bounds fit the characters. Margin: the bounds are the whole box.
	public enum BoundingMode { Text, Margin }

	[SerializeField] private string mText = string.Empty;
	[SerializeField] private CCFont mFont;
	[SerializeField] private Color mColor = Color.white;
	[SerializeField] private float mWidth = 10f;
	[SerializeField] private float mLineHeight = 1f;
	[SerializeField] private bool mWordWrap = true;
	[SerializeField] private Vector3 mOffset;
	[SerializeField] private BoundingMode mBounding = BoundingMode.Text;
	[SerializeField] private HorizontalAnchorMode mHorizontalAnchor = HorizontalAnchorMode.Left;
	[SerializeField] private VerticalAnchorMode mVerticalAnchor = VerticalAnchorMode.Top;
	[SerializeField] private AlignmentMode mAlignment = AlignmentMode.Left;
	[SerializeField] private CCTextModifier mModifier;

	// Built from the settings above; Instantiate does not copy these.
	private Mesh mMesh;
	private Vector3[] mVertices = new Vector3[0];
	private Color[] mColors = new Color[0];
	private int mLineCount;
	private Vector3 mMinBounds;
	private Vector3 mMaxBounds;

	public string Text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; UpdateText(); }
	}

	public CCFont Font
	{
		get { return mFont; }
		set { mFont = value; UpdateText(); }
	}

	public Color Color
	{
		get { return mColor; }
		set { mColor = value; UpdateText(); }
	}

	/// <summary>Width of the box in local units; lines wrap at it when WordWrap is on.</summary>
	public float Width
	{
		get { return mWidth; }
		set { mWidth = value; UpdateText(); }
	}

	/// <summary>Distance between lines in local units; characters scale with it.</summary>
	public float LineHeight
	{
		get { return mLineHeight; }
		set { mLineHeight = value; UpdateText(); }
	}

	public bool WordWrap
	{
		get { return mWordWrap; }
		set { mWordWrap = value; UpdateText(); }
	}

	public Vector3 Offset
	{
		get { return mOffset; }
		set { mOffset = value; UpdateText(); }
	}

	public BoundingMode Bounding
	{
		get { return mBounding; }
		set { mBounding = value; UpdateText(); }
	}

	public HorizontalAnchorMode HorizontalAnchor
	{
		get { return mHorizontalAnchor; }
		set { mHorizontalAnchor = value; UpdateText(); }
	}

	public VerticalAnchorMode VerticalAnchor
	{
		get { return mVerticalAnchor; }
		set { mVerticalAnchor = value; UpdateText(); }
	}

	public AlignmentMode Alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; UpdateText(); }
	}

	/// <summary>Changes the built mesh after each rebuild; null for none.</summary>
	public CCTextModifier Modifier
	{
		get { return mModifier; }
		set { mModifier = value; UpdateText(); }
	}

	public int LineCount
	{
		get { return mLineCount; }
	}

	public Vector3 minBounds
	{
		get { return mMinBounds; }
	}

	public Vector3 maxBounds
	{
		get { return mMaxBounds; }
	}

	/// <summary>The built vertices (four per visible character); the mesh holds the same values.</summary>
	public Vector3[] vertices
	{
		get { return mVertices; }
	}

	/// <summary>The built vertex colours, one per vertex.</summary>
	public Color[] colors
	{
		get { return mColors; }
	}

	public Mesh mesh
	{
		get
		{
			EnsureMesh();
			return mMesh;
		}
	}

	/// <summary>Number of characters in Text.</summary>
	public int Length
	{
		get { return mText.Length; }
	}

	public char this[int index]
	{
		get { return mText[index]; }
	}

	void Awake()
	{
		// A fresh mesh, so that a copy made by Instantiate does not share its original's.
		mMesh = null;
		UpdateText();
	}

	/// <summary>Lays the text out again and rebuilds the mesh.</summary>
	public void UpdateText()
	{
		EnsureMesh();
		float scale = mLineHeight / CCFont.kLineHeight;
		List<List<int>> lines = BreakLines(scale);
		mLineCount = lines.Count;

		float boxHeight = mLineCount * mLineHeight;
		float boxLeft = mHorizontalAnchor == HorizontalAnchorMode.Left ? 0f
			: mHorizontalAnchor == HorizontalAnchorMode.Center ? -0.5f * mWidth : -mWidth;
		float boxTop = mVerticalAnchor == VerticalAnchorMode.Top ? 0f
			: mVerticalAnchor == VerticalAnchorMode.Middle ? 0.5f * boxHeight : boxHeight;

		List<Vector3> verts = new List<Vector3>();
		for (int l = 0; l < lines.Count; l++)
		{
			List<int> line = lines[l];
			float lineWidth = MeasureLine(line, scale);
			float x = boxLeft;
			if (mAlignment == AlignmentMode.Center)
			{
				x += 0.5f * (mWidth - lineWidth);
			}
			else if (mAlignment == AlignmentMode.Right)
			{
				x += mWidth - lineWidth;
			}
			float top = boxTop - l * mLineHeight;
			float bottom = top - mLineHeight;
			for (int i = 0; i < line.Count; i++)
			{
				char c = mText[line[i]];
				float advance = CCFont.Advance(c) * scale;
				if (c > ' ')
				{
					verts.Add(new Vector3(x, top, 0f) + mOffset);
					verts.Add(new Vector3(x + advance, top, 0f) + mOffset);
					verts.Add(new Vector3(x + advance, bottom, 0f) + mOffset);
					verts.Add(new Vector3(x, bottom, 0f) + mOffset);
				}
				x += advance;
			}
		}

		mVertices = verts.ToArray();
		mColors = new Color[mVertices.Length];
		int[] triangles = new int[mVertices.Length / 4 * 6];
		for (int q = 0; q < mVertices.Length / 4; q++)
		{
			int v = q * 4;
			mColors[v] = mColors[v + 1] = mColors[v + 2] = mColors[v + 3] = mColor;
			triangles[q * 6] = v;
			triangles[q * 6 + 1] = v + 1;
			triangles[q * 6 + 2] = v + 2;
			triangles[q * 6 + 3] = v;
			triangles[q * 6 + 4] = v + 2;
			triangles[q * 6 + 5] = v + 3;
		}

		if (mBounding == BoundingMode.Margin)
		{
			mMinBounds = new Vector3(boxLeft, boxTop - boxHeight, 0f) + mOffset;
			mMaxBounds = new Vector3(boxLeft + mWidth, boxTop, 0f) + mOffset;
		}
		else if (mVertices.Length == 0)
		{
			mMinBounds = mMaxBounds = new Vector3(boxLeft, boxTop, 0f) + mOffset;
		}
		else
		{
			mMinBounds = mMaxBounds = mVertices[0];
			for (int i = 1; i < mVertices.Length; i++)
			{
				mMinBounds = Vector3.Min(mMinBounds, mVertices[i]);
				mMaxBounds = Vector3.Max(mMaxBounds, mVertices[i]);
			}
		}

		mMesh.Clear();
		mMesh.vertices = mVertices;
		mMesh.colors = mColors;
		mMesh.triangles = triangles;
		mMesh.RecalculateBounds();

		if (mModifier != null)
		{
			mModifier.Modify(this);
		}
	}

	/// <summary>
	/// Splits the text into lines of character indices at line breaks and, with WordWrap, before
	/// the word that would pass Width (inside a word only when the word alone is wider). Spaces
	/// never start a wrap; they stay at the end of their line.
	/// </summary>
	private List<List<int>> BreakLines(float scale)
	{
		List<List<int>> lines = new List<List<int>>();
		if (mText.Length == 0)
		{
			return lines;
		}
		List<int> current = new List<int>();
		float x = 0f;
		int lastSpace = -1;
		for (int i = 0; i < mText.Length; i++)
		{
			char c = mText[i];
			if (c == '\n')
			{
				lines.Add(current);
				current = new List<int>();
				x = 0f;
				lastSpace = -1;
				continue;
			}
			float advance = CCFont.Advance(c) * scale;
			if (c > ' ')
			{
				while (mWordWrap && x + advance > mWidth && HasVisible(current))
				{
					List<int> next = new List<int>();
					if (lastSpace >= 0)
					{
						// The word after the last space moves down whole.
						next.AddRange(current.GetRange(lastSpace + 1, current.Count - lastSpace - 1));
						current.RemoveRange(lastSpace + 1, current.Count - lastSpace - 1);
					}
					lines.Add(current);
					current = next;
					lastSpace = -1;
					x = 0f;
					for (int k = 0; k < current.Count; k++)
					{
						x += CCFont.Advance(mText[current[k]]) * scale;
					}
				}
			}
			else if (c == ' ')
			{
				lastSpace = current.Count;
			}
			current.Add(i);
			x += advance;
		}
		lines.Add(current);
		return lines;
	}

	private bool HasVisible(List<int> line)
	{
		for (int i = 0; i < line.Count; i++)
		{
			if (mText[line[i]] > ' ')
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Width up to the end of the line's last visible character.</summary>
	private float MeasureLine(List<int> line, float scale)
	{
		float x = 0f;
		float width = 0f;
		for (int i = 0; i < line.Count; i++)
		{
			char c = mText[line[i]];
			x += CCFont.Advance(c) * scale;
			if (c > ' ')
			{
				width = x;
			}
		}
		return width;
	}

	/// <summary>Gives the text its mesh and makes sure the filter and renderer that show it are there.</summary>
	private void EnsureMesh()
	{
		if (mMesh == null)
		{
			mMesh = new Mesh();
			mMesh.name = "CCText";
		}
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		if (filter.sharedMesh != mMesh)
		{
			filter.sharedMesh = mMesh;
		}
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}
}
