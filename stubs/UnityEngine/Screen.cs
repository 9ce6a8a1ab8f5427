// Stand-in for UnityEngine (engine stub): Screen, its size set by the host (1280x720 by default).
namespace UnityEngine
{
	public static partial class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public static partial class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		/// <summary>Dots per inch of the display; 0 would mean unknown.</summary>
		public static float dpi = 160f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool fullScreen = true;

	}
}
