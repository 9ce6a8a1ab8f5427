using System.Collections;
using galrerel;
using UnityEngine;

/// <summary>
/// Sits on the UI camera: covers the screen with a plain colour that fades in and out, and shows
/// a loading label over it (used while the environment switches or the game reloads). Fades run
/// in real time unless told otherwise, as the game is often paused meanwhile.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Camera/CameraEffect")]
public class CameraEffect : MonoBehaviour
{
	private const int kDefaultSortingOrder = 100;
	// Distance of the cover in front of the camera's near plane.
	private const float kCoverDistance = 0.5f;
	// Height of the loading label as a share of the screen height.
	private const float kLoadingTextHeight = 0.08f;

	public Material fadeMaterial;
	public Material loadingTextMaterial;

	private Camera mCamera;
	private GameObject mCover;
	private Material mCoverMaterial;
	private CCText mLoadingText;
	private IEnumerator mFadeAction;
	private IEnumerator mTextAction;
	private bool mBlockedInputs = false;

	/// <summary>
	/// Fades the screen from its present cover to color over duration seconds. realtime keeps the
	/// fade going while the game is paused; blockInputs holds all inputs until FadeToNormal.
	/// </summary>
	public void FadeToColor(Color color, float duration, int sortingOrder = kDefaultSortingOrder, bool realtime = true, bool blockInputs = false)
	{
		CreateCover();
		mCover.GetComponent<Renderer>().sortingOrder = sortingOrder;
		mCover.SetActive(true);
		if (blockInputs && !mBlockedInputs)
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(true);
			mBlockedInputs = true;
		}
		// The colour is taken at once, only its alpha is faded in from the present one.
		Color from = mCoverMaterial.color;
		from.r = color.r;
		from.g = color.g;
		from.b = color.b;
		StartFade(from, color, duration, realtime, false);
	}

	/// <summary>
	/// Fades the cover out again and gives back the inputs that FadeToColor held.
	/// </summary>
	public void FadeToNormal(float duration)
	{
		if (mCover == null || !mCover.activeSelf)
		{
			return;
		}
		Color to = mCoverMaterial.color;
		to.a = 0f;
		StartFade(mCoverMaterial.color, to, duration, true, true);
		if (mBlockedInputs)
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(false);
			mBlockedInputs = false;
		}
	}

	public void ShowLoadingText(float duration)
	{
		CreateLoadingText();
		Renderer renderer = mLoadingText.GetComponent<Renderer>();
		if (renderer != null)
		{
			// Always drawn over the cover, whatever order the cover got.
			renderer.sortingOrder = mCover.GetComponent<Renderer>().sortingOrder + 1;
		}
		mLoadingText.gameObject.SetActive(true);
		StartTextFade(mLoadingText.Color.a, 1f, duration, false);
	}

	public void HideLoadingText(float duration)
	{
		if (mLoadingText == null || !mLoadingText.gameObject.activeSelf)
		{
			return;
		}
		StartTextFade(mLoadingText.Color.a, 0f, duration, true);
	}

	private void StartFade(Color from, Color to, float duration, bool realtime, bool hideAtEnd)
	{
		if (mFadeAction != null)
		{
			StopCoroutine(mFadeAction);
		}
		mFadeAction = Fade(from, to, duration, realtime, hideAtEnd);
		StartCoroutine(mFadeAction);
	}

	private IEnumerator Fade(Color from, Color to, float duration, bool realtime, bool hideAtEnd)
	{
		float timer = 0f;
		while (timer < duration)
		{
			mCoverMaterial.color = Color.Lerp(from, to, timer / duration);
			yield return null;
			timer += realtime ? RealTimesystem.RealDeltaTime : Time.deltaTime;
		}
		mCoverMaterial.color = to;
		if (hideAtEnd)
		{
			mCover.SetActive(false);
		}
		mFadeAction = null;
	}

	private void StartTextFade(float fromAlpha, float toAlpha, float duration, bool hideAtEnd)
	{
		if (mTextAction != null)
		{
			StopCoroutine(mTextAction);
		}
		mTextAction = FadeText(fromAlpha, toAlpha, duration, hideAtEnd);
		StartCoroutine(mTextAction);
	}

	private IEnumerator FadeText(float fromAlpha, float toAlpha, float duration, bool hideAtEnd)
	{
		float timer = 0f;
		while (timer < duration)
		{
			SetTextAlpha(Mathf.Lerp(fromAlpha, toAlpha, timer / duration));
			yield return null;
			timer += RealTimesystem.RealDeltaTime;
		}
		SetTextAlpha(toAlpha);
		if (hideAtEnd)
		{
			mLoadingText.gameObject.SetActive(false);
		}
		mTextAction = null;
	}

	private void SetTextAlpha(float alpha)
	{
		Color color = mLoadingText.Color;
		color.a = alpha;
		mLoadingText.Color = color;
	}

	/// <summary>
	/// A quad in front of the camera that covers its whole view, with its own material.
	/// </summary>
	private void CreateCover()
	{
		if (mCover != null)
		{
			return;
		}
		mCamera = GetComponent<Camera>();
		float distance = mCamera.nearClipPlane + kCoverDistance;
		Vector3 lowerLeft = mCamera.transform.InverseTransformPoint(mCamera.ViewportToWorldPoint(new Vector3(0f, 0f, distance)));
		Vector3 upperRight = mCamera.transform.InverseTransformPoint(mCamera.ViewportToWorldPoint(new Vector3(1f, 1f, distance)));

		Mesh mesh = new Mesh();
		mesh.name = "FadeCover";
		mesh.vertices = new Vector3[]
		{
			new Vector3(lowerLeft.x, lowerLeft.y, distance),
			new Vector3(lowerLeft.x, upperRight.y, distance),
			new Vector3(upperRight.x, upperRight.y, distance),
			new Vector3(upperRight.x, lowerLeft.y, distance)
		};
		mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		mesh.RecalculateBounds();

		mCover = new GameObject("FadeCover");
		mCover.layer = gameObject.layer;
		mCover.transform.parent = transform;
		mCover.transform.localPosition = Constant.Vector3.zero;
		mCover.transform.localRotation = Quaternion.identity;
		mCover.transform.localScale = Constant.Vector3.one;
		mCover.AddComponent<MeshFilter>().sharedMesh = mesh;
		MeshRenderer renderer = mCover.AddComponent<MeshRenderer>();
		mCoverMaterial = fadeMaterial != null ? new Material(fadeMaterial) : new Material(Shader.Find("Unlit/Transparent Colored"));
		mCoverMaterial.color = new Color(1f, 1f, 1f, 0f);
		renderer.sharedMaterial = mCoverMaterial;
		mCover.SetActive(false);
	}

	/// <summary>
	/// The loading label in the middle of the screen, just in front of the cover.
	/// </summary>
	private void CreateLoadingText()
	{
		if (mLoadingText != null)
		{
			return;
		}
		CreateCover();
		float distance = mCamera.nearClipPlane + kCoverDistance * 0.5f;
		GameObject textObject = new GameObject("LoadingText");
		textObject.layer = gameObject.layer;
		textObject.transform.parent = transform;
		textObject.transform.position = mCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, distance));
		textObject.transform.localRotation = Quaternion.identity;
		Material material = loadingTextMaterial != null ? loadingTextMaterial : new Material(Shader.Find("Unlit/Transparent Colored"));
		mLoadingText = Helper.CreateText(textObject, material, Language.Get(Strings.T_LOADING));
		// The label's height is a share of the screen height, measured in world units at its depth.
		float screenHeight = (mCamera.ViewportToWorldPoint(new Vector3(0.5f, 1f, distance)) - mCamera.ViewportToWorldPoint(new Vector3(0.5f, 0f, distance))).magnitude;
		textObject.transform.localScale = Constant.Vector3.one * screenHeight * kLoadingTextHeight;
		SetTextAlpha(0f);
		textObject.SetActive(false);
	}
}
