using System.Collections;
using UnityEngine;

public class ItemNotUsed : MonoBehaviour
{
	void Start ()
	{
		StartCoroutine( ItemNotUsedRoutine() );
	}

	IEnumerator ItemNotUsedRoutine()
	{
		// Register this as well in the UI space
		Vector3 pos = transform.position;
		// Reparenting under the UI camera while keeping the world position moves it into UI space
		// without a jump.
		transform.parent = GlobalGameObjects.UICamera.transform;
		transform.position = pos;

		float timer = 0f;
		// Run for a period only, because it might be weird late
		float duration = 0.5f;
		SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		// Color from white to transparent red:
		Color destinationColor = Constant.Color.red;
		destinationColor.a = 0.0f;
		// The object should bounce up
		Vector3 origScale = this.transform.localScale;
		// But we need to scale the parent up to normalization
		Transform animateeParent = this.transform.parent;
		// Multiplying up through every parent turns the local scale into a world-like scale, since
		// it is used as the new local scale.
		while( animateeParent != null )
		{
			// Scale it
			origScale.x *= animateeParent.localScale.x;
			origScale.y *= animateeParent.localScale.y;
			origScale.z *= animateeParent.localScale.z;

			// And check up the line to the object
			animateeParent = animateeParent.parent;
		}

		while (timer < duration)
		{
			// Color from white to transparent red:
			Color wantedColor = Color.Lerp( Constant.Color.white, destinationColor, timer/duration );
			if( spriteRenderers != null )
			{
				foreach( SpriteRenderer sr in spriteRenderers)
				{
					sr.color = wantedColor;
				}
			}

			// Grows to three times the start scale over the half second, e.g. 1 becomes 3.
			this.transform.localScale = origScale + origScale * (timer/duration) * 2.0f;

			// Real time is used so the effect still plays when game time is paused or slowed.
			timer += RealTimesystem.RealDeltaTime;
			yield return new WaitForEndOfFrame();
		}

		yield return null;

		Destroy(gameObject);
	}
}
