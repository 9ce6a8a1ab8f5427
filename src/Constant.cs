/// <summary>
/// Cached values of the engine's math types, so that hot paths read a static field instead of
/// building a new value through the engine's static properties every time.
/// </summary>
public static class Constant
{
	/// <summary>
	/// Each value matches the engine's property of the same name, for example right is (1, 0).
	/// </summary>
	public static class Vector2
	{
		public static readonly UnityEngine.Vector2 zero = new UnityEngine.Vector2(0f, 0f);
		public static readonly UnityEngine.Vector2 one = new UnityEngine.Vector2(1f, 1f);
		public static readonly UnityEngine.Vector2 right = new UnityEngine.Vector2(1f, 0f);
	}

	public static class Vector3
	{
		public static readonly UnityEngine.Vector3 zero = new UnityEngine.Vector3(0f, 0f, 0f);
		public static readonly UnityEngine.Vector3 one = new UnityEngine.Vector3(1f, 1f, 1f);
		/// <summary>
		/// Axes follow the engine's convention: up is +y, forward is +z and left is -x.
		/// </summary>
		public static readonly UnityEngine.Vector3 up = new UnityEngine.Vector3(0f, 1f, 0f);
		public static readonly UnityEngine.Vector3 down = new UnityEngine.Vector3(0f, -1f, 0f);
		public static readonly UnityEngine.Vector3 left = new UnityEngine.Vector3(-1f, 0f, 0f);
		public static readonly UnityEngine.Vector3 right = new UnityEngine.Vector3(1f, 0f, 0f);
		public static readonly UnityEngine.Vector3 forward = new UnityEngine.Vector3(0f, 0f, 1f);
		public static readonly UnityEngine.Vector3 back = new UnityEngine.Vector3(0f, 0f, -1f);
	}

	public static class Color
	{
		/// <summary>
		/// A field assigned to a local is a copy of the struct, so changing that local's alpha, as
		/// the checkmark does with white, leaves the shared value white.
		/// </summary>
		public static readonly UnityEngine.Color white = new UnityEngine.Color(1f, 1f, 1f, 1f);
		public static readonly UnityEngine.Color black = new UnityEngine.Color(0f, 0f, 0f, 1f);
		public static readonly UnityEngine.Color gray = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f);
		public static readonly UnityEngine.Color red = new UnityEngine.Color(1f, 0f, 0f, 1f);
		public static readonly UnityEngine.Color green = new UnityEngine.Color(0f, 1f, 0f, 1f);
		/// <summary>
		/// Yellow is not (1, 1, 0): it has a little less green and a trace of blue, as written
		/// here.
		/// </summary>
		public static readonly UnityEngine.Color yellow = new UnityEngine.Color(1f, 0.92f, 0.016f, 1f);
	}

	public static class Quaternion
	{
		/// <summary>
		/// W is the last argument, so this is the no-rotation quaternion; an all-zero quaternion
		/// would not describe any rotation.
		/// </summary>
		public static readonly UnityEngine.Quaternion identity = new UnityEngine.Quaternion(0f, 0f, 0f, 1f);
	}
}
