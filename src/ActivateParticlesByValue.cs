/*
 * Drives a pooled effect whose particle systems start one by one as the absolute value passed to
 * SetValue rises past their thresholds, and stop as it falls; a negative value mirrors the object
 * on x. particleSystemValue must be in ascending order of value. OnCreated caches emission rates
 * and OnActivated resets everything to stopped. StopAndDestroy stops all systems, waits for their
 * particles to die, then pools or destroys the object.
 */
using System.Collections;
using UnityEngine;

public class ActivateParticlesByValue : MonoBehaviour, IPoolable
{
    [System.Serializable]
    public class ParticleSystemValue
    {
        public float value;
        public ParticleSystem particleSystem;

        /// <summary>
        /// Captured in Init; Stop sets emission to 0, so Play needs this to restore it.
        /// </summary>
        private float mEmissionRate;

        public void Init()
        {
            mEmissionRate = particleSystem.GetEmissionRate();
        }

        public bool IsPlaying()
        {
            // Stays true while any particle is alive, even after Stop.
            return particleSystem.particleCount > 0;
        }

        public void Play()
        {
            particleSystem.Play();
            particleSystem.SetEmissionRate(mEmissionRate);
        }

        public void Stop()
        {
            particleSystem.SetEmissionRate(0);
            particleSystem.Stop();
        }
    }



    public ObjectPool.ObjectType    poolType;
    public ParticleSystemValue[]    particleSystemValue;

    /// <summary>
    /// Index of the highest playing threshold, or -1 when none plays; mCurrentValue is that
    /// threshold and mNextValue the next one.
    /// </summary>
    private int                     mIndex;
    private float                   mCurrentValue;
    private float                   mNextValue;

    public void SetValue(float value)
    {
        // Set Scale if necessary
        if ((value < 0f) && (transform.localScale.x > 0f) ||
            (value > 0f) && (transform.localScale.x < 0f))
        {
            // Flips only when the signs of value and x scale differ, so repeated calls with the
            // same sign leave the scale alone.
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
        value = Mathf.Abs(value);
        
        // Set Particle System Values
        if (value < mCurrentValue)
        {
            // With thresholds 1, 5, 10 and index 1 playing after value 6, value 3 stops index 1
            // and leaves index 0 with current 1 and next 5.
            while (value < mCurrentValue)
            {
                particleSystemValue[mIndex].Stop();

                mIndex--;

                // Below the first threshold, current becomes float.MinValue so the loop ends.
                mCurrentValue = (mIndex < 0) ? float.MinValue : particleSystemValue[mIndex].value;
                mNextValue = particleSystemValue[mIndex + 1].value;
            }
        }
        else if (value > mNextValue)
        {
            // From reset, value 6 starts index 0 and then index 1, ending with current 5 and next
            // 10; past the last threshold next becomes float.MaxValue.
            while (value > mNextValue)
            {
                mIndex++;
                particleSystemValue[mIndex].Play();

                mCurrentValue = particleSystemValue[mIndex].value;
                mNextValue = (mIndex == particleSystemValue.Length - 1) ? float.MaxValue : particleSystemValue[mIndex + 1].value;
            }
        }
    }

    public void StopAndDestroy()
    {
        // Stop Particle Systems and Wait until they are stopped
        for (int i = 0; i < particleSystemValue.Length; i++)
        {
            particleSystemValue[i].Stop();
        }

        // These bounds make later SetValue calls do nothing while the coroutine waits.
        mCurrentValue = float.MinValue;
        mNextValue = float.MaxValue;

        StartCoroutine(Stop());
    }


    private IEnumerator Stop()
    {
        bool particlesPlaying = true;

        do
        {
            // Polls every half second until no system has live particles.
            yield return new WaitForSeconds(0.5f);

            particlesPlaying = false;
            for (int i = 0; i < particleSystemValue.Length && !particlesPlaying; i++)
                particlesPlaying |= particleSystemValue[i].IsPlaying();
        }
        while (particlesPlaying);

        // kNone marks an instance that is destroyed instead of being returned to the pool.
        if (poolType == ObjectPool.ObjectType.kNone)
            Destroy(gameObject);
        else
            ObjectPool.GetInstance().PoolObject(gameObject, poolType, 0, true);
    }



    #region IPoolable implementation

    public void OnActivated()
    {
        // Returns to the state where nothing plays, so the next SetValue starts from the lowest
        // threshold.
        mIndex = -1;
        mCurrentValue = float.MinValue;
        mNextValue = particleSystemValue[0].value;
        
        for (int i = 0; i < particleSystemValue.Length; i++)
        {
            particleSystemValue[i].Stop();
        }
    }

    public void OnDeactivated()
    {
    }

    public void OnCreated()
    {
        for (int i = 0; i < particleSystemValue.Length; i++)
        {
            particleSystemValue[i].Init();
        }
    }

    public int GetPoolPriority()
    {
        return 1;
    }

    #endregion
}
