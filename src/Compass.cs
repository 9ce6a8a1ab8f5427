/*
 * Turns a compass needle and its shadow toward a target given in the x/z ground plane, measured
 * from the root's local position.
 */
using UnityEngine;

public class Compass : MonoBehaviour {
	[SerializeField]
	private Transform needle;
	[SerializeField]
	private Transform needleShadow;
	[SerializeField]
	private Transform root;

	public void UpdateAngle(Vector2 targetPosition) {
		Vector2 direction = new Vector2(targetPosition.x - root.localPosition.x, targetPosition.y - root.localPosition.z);

		float angle = Vector2.Angle(Constant.Vector2.right, direction);
		// Vector2.Angle only returns 0–180, so targets below the root on z are mirrored to cover a
		// full turn: direction (0,-1) gives 90, which becomes 270.
		if (targetPosition.y < root.localPosition.z) {
			angle = 360.0f - angle;
		}
		needle.localEulerAngles = new Vector3(0.0f, 0.0f, angle + 180.0f);
		needleShadow.localEulerAngles = new Vector3(0.0f, 0.0f, angle + 180.0f);
	}
}
