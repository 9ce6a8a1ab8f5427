using UnityEngine;

/// <summary>
/// The root of the scene's managers. Managers that are saved (SaveGameObjectManager) hang below it
/// and are found again by their name when a save game is loaded.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Manager/GlobalManager")]
public class GlobalManager : MonoBehaviour
{
}
