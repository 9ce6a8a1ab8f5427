/*
 * Keeps a pooled puddle's rain amount and its Consumable in proportion, with
 * consumeValue/maxConsumeValue equal to rainAmount/maxRainAmount. Rain hits are added gradually
 * over the rain interval, and while active a coroutine drains consumeValue at
 * consumeValueLossPerMinute in small steps. OnCreated must run before the other callbacks, because
 * it fixes the maximum at 200 and fetches the Consumable. OnActivated picks random starting water
 * and starts the coroutines, and OnLoad restores the Consumable from the saved rain amount.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PuddleWaterController : RainTarget, IPoolable, ISavegameSerializeable
{
    private float _consumeValueLossPerMinute = 1f;
    [SaveGameValue]
    public float consumeValueLossPerMinute
    {
        get
        {
            return _consumeValueLossPerMinute;
        }
        set
        {
            _consumeValueLossPerMinute = value;
        }
    }
    [SaveGameValue]
    public float saveRainAmount
    {
        get
        {
            if (mConsumable == null)
                return rainAmount;
            // Converts the Consumable back into rain units: 30 of a maximum of 60 with
            // maxRainAmount 200 saves 100.
            return (mConsumable.consumeValue / mConsumable.maxConsumeValue) * maxRainAmount;
        }
        set
        {
            rainAmount = value;
        }
    }

    /// <summary>
    /// 600 updates per minute means one drain step every 0.1 seconds.
    /// </summary>
    private float mUpdatesPerMinute = 600f;
    private Consumable mConsumable;
    private static float SECONDS_PER_MINUTE = 60f;

    public float scaleInterval;
    private float mStartRainAmount = -1f;
    private bool mCanRemovePuddle = false;

    [DefaultSaveGameValue]
    public float startRainAmount
    {
        get
        {
            // Returns a new random value within [minStartWater, maxStartWater] on every read, and
            // the setter writes straight to rainAmount.
            return Random.Range(minStartWater, maxStartWater);
        }
        set
        {
            rainAmount = value;
        }
    }
    public float minStartWater;
    public float maxStartWater;

    IEnumerator SetWaterValue()
    {
        yield return new WaitForEndOfFrame();
        // Runs at the end of the frame, so it re-syncs the Consumable from whatever rainAmount
        // holds by then.
        mConsumable.consumeValue = (rainAmount / maxRainAmount) * mConsumable.maxConsumeValue;
    }


    IEnumerator HandleWaterLoss()
    {
        while (true)
        {
            yield return new WaitForSeconds(SECONDS_PER_MINUTE / mUpdatesPerMinute);
            // While removal is disabled, draining pauses once waterValue reaches twice the
            // per-second loss: a loss of 1 per minute gives a floor of about 0.033.
            if (!mCanRemovePuddle && mConsumable.waterValue <= (consumeValueLossPerMinute / SECONDS_PER_MINUTE) * 2f)
                continue;

            // Each step removes 1/600 of the per-minute loss, so 600 steps add up to
            // consumeValueLossPerMinute each minute.
            mConsumable.consumeValue -= consumeValueLossPerMinute / mUpdatesPerMinute;
        }
    }

    private Vector3 Vec3Lerp(Vector3 start, Vector3 target, float t)
    {
        Vector3 result = Constant.Vector3.zero;
        result.x = Mathf.Lerp(start.x, target.x, t);
        result.y = Mathf.Lerp(start.y, target.y, t);
        result.z = Mathf.Lerp(start.z, target.z, t);
        return result;
    }

    public void EnablePuddleRemoval()
    {
        mCanRemovePuddle = true;
    }

    public void DisablePuddleRemoval()
    {
        mCanRemovePuddle = false;
    }

    void OnDisable()
    {
        // Stops both the drain and any rain interpolation. OnActivated restarts the drain.
        StopAllCoroutines();
    }


    public override void OnMaxRainAmountReached()
    {
    }

    IEnumerator InterpolateConsumeValue(float difference, float duration)
    {
        // Adds the difference in slices proportional to deltaTime, so the final frame can
        // overshoot slightly when the timer passes duration. A duration of zero or less skips the
        // loop and adds the whole difference at once.
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            mConsumable.consumeValue += difference * (Time.deltaTime / duration);
            yield return new WaitForEndOfFrame();
        }
        if (duration <= 0f)
            mConsumable.consumeValue += difference;
        yield return null;
    }

    public override float HitByRain(float amount)
    {
        float before = base.HitByRain(amount);

        // Converts rain into consume units: an amount of 20 with a maximum of 200 and
        // maxConsumeValue 60 adds 6 over TIME_BETWEEN_RAIN_ON_TARGETS.
        StartCoroutine(InterpolateConsumeValue((amount / maxRainAmount) * mConsumable.maxConsumeValue, Cloud.RainController.TIME_BETWEEN_RAIN_ON_TARGETS));

        return before;
    }

    public void OnLoad(List<System.Type> attributes)
    {
        if (mStartRainAmount > 0f)
        {
            rainAmount = mStartRainAmount;
        }
        // Fetches the Consumable again and syncs it from rainAmount, which the save setters may
        // have just set.
        mConsumable = GetComponent<Consumable>();
        mConsumable.consumeValue = (rainAmount / maxRainAmount) * mConsumable.maxConsumeValue;
    }

    public void OnCreated()
    {
        // A fixed maximum of 200 is the basis for every conversion between rain and consume units,
        // and zero natural loss leaves the draining to HandleWaterLoss.
        maxRainAmount = 200f;
        rainLostPerSecond = 0f;
        mConsumable = GetComponent<Consumable>();
    }

    public void OnActivated()
    {
        // Allowing removal keeps the drain from pausing at its floor.
        mCanRemovePuddle = true;

        StartCoroutine(HandleWaterLoss());
        // The coroutine runs to its first yield now and finishes at the end of the frame, after
        // the random start amount below has been assigned.
        StartCoroutine(SetWaterValue());
        rainAmount = Random.Range(minStartWater, maxStartWater);
        mConsumable.consumeValue = (rainAmount / maxRainAmount) * mConsumable.maxConsumeValue;
    }

    public void OnDeactivated()
    {
    }

    public int GetPoolPriority()
    {
        // Every puddle reports the same pool priority of 1.
        return 1;
    }

    public override void OnDrench()
    {
        return;
    }


}
