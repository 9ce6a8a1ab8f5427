using UnityEngine;

/// <summary>
/// Screen data provides infos about the dpi and the pixel density.
/// </summary>
public class ScreenData : MonoBehaviour {
    private static float _dpi = -1.0f;
    private static float _densityScale = -1.0f;

    private const float DEFAULT_DPI = 160.0f;
    private const float DEFAULT_HEIGHT = 320.0f;

    private const float MIN_DENSITY_SCALE = 0.75f;
    private const float MAX_DENSITY_SCALE = 1.0f;

    private const float DENSITY_SCALE_FACTOR = 1.5f;

    /// <summary>
    /// The dpi of the current device.
    /// </summary>
    public static float dpi {
        get {
            // Screen.dpi can report 0 on some devices; 160 is used instead and cached after the
            // first read.
            if (_dpi <= 0.0f) {
                _dpi = Screen.dpi <= 0.0f ? DEFAULT_DPI : Screen.dpi;
            }
            return _dpi;
        }
    }

    /// <summary>
    /// The density scale of the current device.
    /// </summary>
    public static float densityScale {
        get {
            if (_densityScale <= 0.0f) {
                // Cached once, so later resolution changes are ignored. Example: 320 dpi at 960 px
                // height gives 2 * (320 / 960) = 0.67, clamped to 0.75.
                _densityScale = dpi / DEFAULT_DPI * (DEFAULT_HEIGHT / Screen.height);
                _densityScale = Mathf.Clamp(_densityScale, MIN_DENSITY_SCALE, MAX_DENSITY_SCALE);
            }
            return _densityScale;
        }
    }
}
