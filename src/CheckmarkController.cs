using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a short checkmark where a quest made progress: it pops up, rises a little, fades and is
/// removed.
/// </summary>
public class CheckmarkController : MonoBehaviour
{
	private const float kPopDuration = 0.25f;
	private const float kLifetime = 1.2f;
	private const float kFadeDuration = 0.4f;
	private const float kRise = 0.3f;
	private const float kSize = 0.4f;

	/// <summary>
	/// Shows a checkmark at a world position (the object's position plus a Checkmark offset).
	/// </summary>
	public void ShowCheckmark(Vector3 position)
	{
		GameObject checkmark = new GameObject("Checkmark");
		checkmark.transform.parent = transform;
		checkmark.transform.position = position;
		checkmark.transform.localScale = Constant.Vector3.zero;
		SpriteRenderer spriteRenderer = checkmark.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.Checkmark();
		StartCoroutine(AnimateCheckmark(checkmark, spriteRenderer, position));
	}

	private IEnumerator AnimateCheckmark(GameObject checkmark, SpriteRenderer spriteRenderer, Vector3 position)
	{
		float timer = 0f;
		Color color = Constant.Color.white;
		while (timer < kLifetime && checkmark != null)
		{
			timer += Time.deltaTime;
			// Grows past its size and settles back (ease out with a little overshoot).
			float pop = Mathf.Clamp01(timer / kPopDuration);
			float scale = kSize * (1f + 0.3f * Mathf.Sin(pop * Mathf.PI)) * pop;
			checkmark.transform.localScale = Constant.Vector3.one * scale;
			checkmark.transform.position = position + Constant.Vector3.up * (kRise * Mathf.Clamp01(timer / kLifetime));
			color.a = Mathf.Clamp01((kLifetime - timer) / kFadeDuration);
			spriteRenderer.color = color;
			yield return null;
		}
		if (checkmark != null)
		{
			Destroy(checkmark);
		}
	}
}
