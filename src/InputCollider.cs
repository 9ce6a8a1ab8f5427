/*
 * Component that only stores an InputHandler reference for this GameObject.
 */
using UnityEngine;

public class InputCollider : MonoBehaviour
{
	public InputHandler handler;
}
