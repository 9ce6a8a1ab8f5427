using UnityEngine;

/// <summary>
/// Sits on the gift icon of the HUD; IsVisible tells the resource bar whether the icon is on
/// screen and can be chosen with the gamepad.
/// </summary>
public class RequestPositionHandler : MonoBehaviour
{
	public static bool IsVisible { get; private set; }

	private void OnEnable()
	{
		IsVisible = true;
	}

	private void OnDisable()
	{
		IsVisible = false;
	}
}
