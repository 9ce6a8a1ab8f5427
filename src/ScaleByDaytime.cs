using UnityEngine;

/// <summary>
/// scales the transform this calss is attached to in a module way (less calculation power used by updating a scale on daytimechange, than everey update)
/// </summary>
public class ScaleByDaytime : MonoBehaviour {
    public Vector3 scaleDay = Constant.Vector3.one;
    public Vector3 scaleNight = Constant.Vector3.one;

    /// <summary>
    /// Starts at 0, so a day time value of 0 is never applied by Update alone; OnEnable covers that
    /// first apply.
    /// </summary>
    private float mLastDayTimeValue;

    public Transform[] transforms;

    void Update() {
        float dayTimeValue = DayController.dayTimeValue;

        // Scales are only rewritten when the day time value changes, not every frame.
        if (dayTimeValue != mLastDayTimeValue) {
            SetScaleByDayTimeValue(dayTimeValue);
        }
    }

    void OnEnable() {
        SetScaleByDayTimeValue(DayController.dayTimeValue);
    }

    /// <summary>
    /// Sets the scale by day time value.
    /// </summary>
    /// <param name="dayTimeValue">Value between 0.0f (night) and 1.0f (day)</param>
    private void SetScaleByDayTimeValue(float dayTimeValue) {
        // Lerp clamps to 0..1: 0 gives scaleNight, 1 gives scaleDay, 0.5 gives the midpoint.
        Vector3 scale = Vector3.Lerp(scaleNight, scaleDay, dayTimeValue);

        for (int i = 0; i < transforms.Length; i++) {
            transforms[i].localScale = scale;
        }

        mLastDayTimeValue = dayTimeValue;
    }
}
