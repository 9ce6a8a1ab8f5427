using System;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Small helpers of the game: text labels and their shadows, waiting in real time, sounds,
/// touches, collider bounds, screen and world positions, editor gizmos.
/// </summary>
public static class Helper
{
	// Shadows and backgrounds are put this far behind their text (positive z is away from the
	// camera), so a second shadow translated a further 0.01 ends up behind the first.
	private const float kShadowDepth = 0.005f;
	// Distance from the UI camera at which cursor positions are placed, as CursorInputHandler does.
	private const float kCursorDepth = 0.1f;
	// AnimateSinY: height and period of the bobbing, and the phase step between neighbouring items.
	private const float kBobAmplitude = 0.04f;
	private const float kBobPeriod = 1.6f;
	private const float kBobPhaseStep = 0.9f;

	private static Transform mSoundRoot = null;

	/// <summary>
	/// Pairs an object with its squared distance, for sorting by distance.
	/// </summary>
	public class ObjectWithSqrDistance<T>
	{
		public float distSqr;
		public T obj;

		public ObjectWithSqrDistance(float distSqr, T obj)
		{
			this.distSqr = distSqr;
			this.obj = obj;
		}
	}

	#region Text

	/// <summary>
	/// Puts a white, centred label on the object, with the font that belongs to the material.
	/// </summary>
	public static CCText CreateText(GameObject textObject, Material material, string text)
	{
		CCText ccText = textObject.GetComponent<CCText>();
		if (ccText == null)
		{
			ccText = textObject.AddComponent<CCText>();
		}
		ccText.Alignment = CCText.AlignmentMode.Center;
		ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		ccText.LineHeight = 1f;
		ccText.Color = Constant.Color.white;

		BitmapManager.SetupMaterial(ccText, material);
		Renderer renderer = ccText.GetComponent<Renderer>();
		if (renderer != null && renderer.sharedMaterial == null)
		{
			// The material is not in the bitmap table: it is used as it is, with the current font.
			renderer.sharedMaterial = material;
		}
		ccText.Text = text;
		return ccText;
	}

	/// <summary>
	/// Copies the label into a sibling drawn just behind it, moved by offset (world units), with its
	/// own copy of the material. A negative thickness widens the glyphs of the copy (it moves the
	/// edges of the distance field outwards); color, when given, tints the copy.
	/// </summary>
	public static GameObject CreateTextShadow(GameObject textObject, Material material, Vector2 offset, float thickness = 0f, Color? color = null)
	{
		GameObject shadow = UnityEngine.Object.Instantiate(textObject);
		shadow.name = textObject.name + "_Shadow";
		// Only the label is copied, not what hangs below it.
		for (int i = shadow.transform.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.DestroyImmediate(shadow.transform.GetChild(i).gameObject);
		}
		shadow.layer = textObject.layer;
		shadow.transform.SetParent(textObject.transform.parent, false);
		shadow.transform.localRotation = textObject.transform.localRotation;
		shadow.transform.localScale = textObject.transform.localScale;
		shadow.transform.position = textObject.transform.position + new Vector3(offset.x, offset.y, kShadowDepth);

		Renderer renderer = shadow.GetComponent<Renderer>();
		if (renderer != null && material != null)
		{
			Material shadowMaterial = new Material(material);
			if (color.HasValue)
			{
				shadowMaterial.SetColor(ShaderID.MainColor, color.Value);
				shadowMaterial.SetColor(ShaderID.OutlineColor, color.Value);
			}
			if (thickness != 0f)
			{
				ShiftEdge(shadowMaterial, ShaderID.MainMin, thickness);
				ShiftEdge(shadowMaterial, ShaderID.MainMax, thickness);
				ShiftEdge(shadowMaterial, ShaderID.OutlineMin, thickness);
				ShiftEdge(shadowMaterial, ShaderID.OutlineMax, thickness);
			}
			renderer.sharedMaterial = shadowMaterial;
		}
		return shadow;
	}

	private static void ShiftEdge(Material material, int property, float amount)
	{
		if (material.HasProperty(property))
		{
			material.SetFloat(property, material.GetFloat(property) + amount);
		}
	}

	/// <summary>
	/// A copy of the label right behind it in the background material (the backing of titles).
	/// </summary>
	public static GameObject CreateTextBackground(GameObject textObject, Material material)
	{
		GameObject background = CreateTextShadow(textObject, material, Constant.Vector2.zero);
		background.name = textObject.name + "_Background";
		return background;
	}

	#endregion

	#region Time and sound

	/// <summary>
	/// Waits the given seconds of real time, also while the game is paused.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Lets the item bob up and down (in real time) as long as it exists; the index shifts the phase
	/// so that neighbouring items do not move in step. Only the bobbing is added to the position,
	/// so the item can still be moved by others.
	/// </summary>
	public static IEnumerator AnimateSinY(GameObject item, int index)
	{
		float time = 0f;
		float lastOffset = 0f;
		while (item != null)
		{
			time += RealTimesystem.RealDeltaTime;
			float offset = kBobAmplitude * Mathf.Sin(time * 2f * Mathf.PI / kBobPeriod + index * kBobPhaseStep);
			Vector3 position = item.transform.localPosition;
			position.y += offset - lastOffset;
			item.transform.localPosition = position;
			lastOffset = offset;
			yield return null;
		}
	}

	/// <summary>
	/// Plays the sound group at the position; while the game is paused the sound waits (on the
	/// owner) until the time runs again.
	/// </summary>
	public static void PlaySoundWhenUnpaused(MonoBehaviour owner, string soundGroup, Vector3 position)
	{
		if (Time.timeScale > 0f || owner == null || !owner.isActiveAndEnabled)
		{
			MasterAudio.PlaySound3DAtVector3AndForget(soundGroup, position);
			return;
		}
		owner.StartCoroutine(PlaySoundAfterPause(soundGroup, position));
	}

	private static IEnumerator PlaySoundAfterPause(string soundGroup, Vector3 position)
	{
		while (Time.timeScale <= 0f)
		{
			yield return null;
		}
		MasterAudio.PlaySound3DAtVector3AndForget(soundGroup, position);
	}

	/// <summary>
	/// The object under which sound emitters are kept, so that they live on when their owner is
	/// switched off.
	/// </summary>
	public static Transform GetSoundRoot()
	{
		if (mSoundRoot == null)
		{
			mSoundRoot = new GameObject("SoundRoot").transform;
		}
		return mSoundRoot;
	}

	/// <summary>
	/// Runs the action at the end of the current frame, on the owner's coroutines.
	/// </summary>
	public static void CallAtEndOfFrame(Action action, MonoBehaviour owner)
	{
		owner.StartCoroutine(CallAtEndOfFrameRoutine(action));
	}

	private static IEnumerator CallAtEndOfFrameRoutine(Action action)
	{
		yield return new WaitForEndOfFrame();
		action();
	}

	#endregion

	#region Input and screen

	public static bool GetTouchByFingerId(int fingerId, out Touch touch)
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch candidate = Input.GetTouch(i);
			if (candidate.fingerId == fingerId)
			{
				touch = candidate;
				return true;
			}
		}
		touch = default(Touch);
		return false;
	}

	public static bool IsPointOnScreen(Vector3 screenPoint)
	{
		return screenPoint.z >= 0f
			&& screenPoint.x >= 0f && screenPoint.x <= Screen.width
			&& screenPoint.y >= 0f && screenPoint.y <= Screen.height;
	}

	/// <summary>
	/// Whether the ray through the screen position, from the camera that draws the collider's layer,
	/// hits the collider.
	/// </summary>
	public static bool CheckIfScreenpositionIsOnCollider(Collider collider, Vector2 screenPosition)
	{
		Camera camera = collider.gameObject.layer == LayerID.UI ? GlobalGameObjects.UICamera : Camera.main;
		if (camera == null)
		{
			return false;
		}
		RaycastHit hit;
		return collider.Raycast(camera.ScreenPointToRay(screenPosition), out hit, float.PositiveInfinity);
	}

	/// <summary>
	/// The point on the ground under a screen position, seen by the main camera: the terrain where
	/// the ray meets it, else the ground plane y = 0.
	/// </summary>
	public static Vector3 GetWorldPositionForScreenPosition(Vector3 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, LayerMask.GetMask("Terrain")))
		{
			return hit.point;
		}
		if (Mathf.Abs(ray.direction.y) > 0.0001f)
		{
			float distance = -ray.origin.y / ray.direction.y;
			if (distance >= 0f)
			{
				return ray.origin + ray.direction * distance;
			}
		}
		// The ray runs level with or away from the ground: the point in front of the camera at the
		// depth of the world origin.
		Vector3 point = screenPosition;
		point.z = Camera.main.WorldToScreenPoint(Constant.Vector3.zero).z;
		return Camera.main.ScreenToWorldPoint(point);
	}

	/// <summary>
	/// The corners of the screen rectangle that the handler's colliders cover, in the UI camera's
	/// world, in the order upper right, upper left, lower right, lower left.
	/// </summary>
	public static Vector3[] CalculateCursorWorldPositionForInputHandler(InputHandler handler, Camera uiCamera)
	{
		Camera camera = handler.GetReferenceCamera();
		Vector3 position = handler.transform.position;
		Vector3 min = position + handler.minColliderDimensions;
		Vector3 max = position + handler.maxColliderDimensions;

		Vector3 screenMin = new Vector3(float.MaxValue, float.MaxValue, 0f);
		Vector3 screenMax = new Vector3(float.MinValue, float.MinValue, 0f);
		// All eight corners of the box, so that a perspective view is covered too.
		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
			Vector3 screen = camera.WorldToScreenPoint(corner);
			screenMin = Vector3.Min(screenMin, screen);
			screenMax = Vector3.Max(screenMax, screen);
		}

		return new Vector3[]
		{
			uiCamera.ScreenToWorldPoint(new Vector3(screenMax.x, screenMax.y, kCursorDepth)),
			uiCamera.ScreenToWorldPoint(new Vector3(screenMin.x, screenMax.y, kCursorDepth)),
			uiCamera.ScreenToWorldPoint(new Vector3(screenMax.x, screenMin.y, kCursorDepth)),
			uiCamera.ScreenToWorldPoint(new Vector3(screenMin.x, screenMin.y, kCursorDepth))
		};
	}

	#endregion

	#region World

	/// <summary>
	/// Chooses one of the values at random.
	/// </summary>
	public static T Choose<T>(params T[] values)
	{
		return values[UnityEngine.Random.Range(0, values.Length)];
	}

	/// <summary>
	/// The product of the local scales from the transform up to the root (the lossy scale without
	/// rotation).
	/// </summary>
	public static Vector3 GetGlobalScaleForTransform(Transform transform)
	{
		Vector3 scale = Constant.Vector3.one;
		for (Transform current = transform; current != null; current = current.parent)
		{
			scale = Vector3.Scale(scale, current.localScale);
		}
		return scale;
	}

	/// <summary>
	/// Combined world bounds of the colliders, relative to origin: the smallest and largest corner
	/// and the average of the centres. False (and nothing changed) when there is no collider.
	/// </summary>
	public static bool CalculateCombinedBoundsForColliders(Collider[] colliders, Vector3 origin, ref Vector3 min, ref Vector3 max, ref Vector3 averageCenter)
	{
		if (colliders == null)
		{
			return false;
		}
		int count = 0;
		Vector3 combinedMin = Constant.Vector3.zero;
		Vector3 combinedMax = Constant.Vector3.zero;
		Vector3 centerSum = Constant.Vector3.zero;
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i] == null)
			{
				continue;
			}
			Bounds bounds = colliders[i].bounds;
			if (count == 0)
			{
				combinedMin = bounds.min;
				combinedMax = bounds.max;
			}
			else
			{
				combinedMin = Vector3.Min(combinedMin, bounds.min);
				combinedMax = Vector3.Max(combinedMax, bounds.max);
			}
			centerSum += bounds.center;
			count++;
		}
		if (count == 0)
		{
			return false;
		}
		min = combinedMin - origin;
		max = combinedMax - origin;
		averageCenter = centerSum / count - origin;
		return true;
	}

	/// <summary>
	/// Whether the point lies over the ellipse on the ground (x and z) around the centre.
	/// </summary>
	public static bool CheckEllipse(Vector3 center, Vector2 radius, Vector3 point)
	{
		if (radius.x <= 0f || radius.y <= 0f)
		{
			return false;
		}
		float x = (point.x - center.x) / radius.x;
		float z = (point.z - center.z) / radius.y;
		return x * x + z * z <= 1f;
	}

	#endregion

	#region Gizmos

	public static void DrawCircle(float radius, Vector3 center, int segments)
	{
		DrawEllipse(new Vector2(radius, radius), center, segments);
	}

	/// <summary>
	/// Draws an ellipse on the ground (x and z radii) around the centre.
	/// </summary>
	public static void DrawEllipse(Vector2 radius, Vector3 center, int segments)
	{
		Vector3 last = center + new Vector3(radius.x, 0f, 0f);
		for (int i = 1; i <= segments; i++)
		{
			float angle = 2f * Mathf.PI * i / segments;
			Vector3 next = center + new Vector3(Mathf.Cos(angle) * radius.x, 0f, Mathf.Sin(angle) * radius.y);
			Gizmos.DrawLine(last, next);
			last = next;
		}
	}

	/// <summary>
	/// Draws an upright elliptic cylinder standing on the position; size holds the x radius, the
	/// height and the z radius.
	/// </summary>
	public static void DrawCylinder(Vector3 size, Vector3 position)
	{
		const int kSegments = 16;
		Vector2 radius = new Vector2(size.x, size.z);
		Vector3 top = position + new Vector3(0f, size.y, 0f);
		DrawEllipse(radius, position, kSegments);
		DrawEllipse(radius, top, kSegments);
		Gizmos.DrawLine(position + new Vector3(size.x, 0f, 0f), top + new Vector3(size.x, 0f, 0f));
		Gizmos.DrawLine(position - new Vector3(size.x, 0f, 0f), top - new Vector3(size.x, 0f, 0f));
		Gizmos.DrawLine(position + new Vector3(0f, 0f, size.z), top + new Vector3(0f, 0f, size.z));
		Gizmos.DrawLine(position - new Vector3(0f, 0f, size.z), top - new Vector3(0f, 0f, size.z));
	}

	#endregion
}
