/*
 * Plays a poolable watering can that rains a saved number of puddles around a centre point and
 * then returns itself to the pool. PlayAnimation stores the count, range and centre as save-game
 * values and starts PlayCompleteAnimation, which rains once on nearby RainTarget objects and then
 * runs PlaySingleAnimation once per puddle. On load, OnLoad replays from the saved values, so a
 * restored can carries on with the puddles it still has left. OnCreated must run before playing,
 * to cache the animator and particles, and OnActivated must run before playing, to fetch the save
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class WateringCan : MonoBehaviour, IPoolable, ISavegameSerializeable
{
    [SaveGameValue]
    public int mAmountOfPuddles { get; set; }

    [SaveGameValue]
    public float mRange { get; set; }

    [SaveGameValue]
    public Vector3 mPosition { get; set; }
    
    private Animator mAnimator;
    
    private static readonly int animatorStateHashWateringCanDefault = Animator.StringToHash("item_watering_can_default");
    private static readonly int animatorStateHashWateringCan = Animator.StringToHash("item_watering_can");
    private static readonly int animatorTriggerHashStartRain = Animator.StringToHash("StartRain");
    
    private ParticleSystem mParticleSystem;
    private IEnumerator mCompleteCoroutine;
    private IEnumerator mSingleCoroutine;
    private SaveGameObjectPool mSaveGameObject;

    public void PlayAnimation(int amountOfPuddles, Vector3 position, float range)
    {
        mAmountOfPuddles = amountOfPuddles;
        mRange = range;
        mPosition = position;
        mCompleteCoroutine = PlayCompleteAnimation();
        StartCoroutine(mCompleteCoroutine);
    }
    
    private IEnumerator PlayCompleteAnimation()
    {
        // this enumerator is called from another (i.e. state), so it must be deferred by at least one whole frame
        yield return null;

        StartCoroutine(RainOnTargets(0.25f));

        // The count is decremented before each puddle, so the saved value always shows how many
        // puddles remain after the current one.
        while (mAmountOfPuddles > 0)
        {
            mAmountOfPuddles--;
            // With 3 puddles, saving is switched off as the second puddle begins. With 1 puddle
            // the count goes straight to 0 and saving stays on.
            if (mAmountOfPuddles == 1)
            {
                mSaveGameObject.save = false;
            }
            mSingleCoroutine = PlaySingleAnimation();
            // Puddles run one after another because each single animation is awaited.
            yield return StartCoroutine(mSingleCoroutine);
        }

        mCompleteCoroutine = null;
        
        ObjectPool.GetInstance().PoolObject(this.gameObject, ObjectPool.ObjectType.kConsumableWateringCan, 0);
    }
    
    private IEnumerator PlaySingleAnimation()
    {
        Vector3 targetPosition = Constant.Vector3.zero;

        // If no free spot is found, this puddle is skipped and the outer loop moves on to the next
        // one.
        if (FindTargetPosition(out targetPosition))
        {
            transform.position = targetPosition;
            
			Helper.PlaySoundWhenUnpaused(this, "ShopItemWateringCan", transform.position);

            mAnimator.SetTrigger(animatorTriggerHashStartRain);
            mParticleSystem.Play();
            GameObject puddle = GlobalGameObjects.WorldGenerator.SpawnPuddle(transform.position);
            PuddleWaterController pwc = puddle.GetComponent<PuddleWaterController>();
            float duration = 2.75f;
            float timer = 0;
            while (timer < duration)
            {
                timer += Time.deltaTime;
                // The puddle fills only after the first 25% of 2.75s, about 0.69s, at 100 per
                // second, adding roughly 206 in total.
                if (timer > duration * 0.25f)
                {
                    pwc.HitByRain(100f * Time.deltaTime);
                }
                yield return null;
            }
            mParticleSystem.Stop();

            // The coroutine waits until the animator leaves the watering state before pausing and
            // moving on.
            while (mAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == animatorStateHashWateringCan)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.25f);
            mSingleCoroutine = null;
        }
        else
        {
            // skip this one and abort
            mSingleCoroutine = null;
            yield break;
        }
    }

    /// <summary>
    /// Tries up to 25 random points within mRange of the centre, clamped to world bounds and set at
    /// ground height. It rejects any point where a 0.5-radius sphere touches sheep, items or
    /// collision objects. The result sits 1 unit above the ground.
    /// </summary>
    private bool FindTargetPosition(out Vector3 targetPosition)
    {
        int mask = LayerMask.GetMask("CollideWithSheep", "Items", "CollisionObject3D");

        int attempts = 25;
        while (attempts > 0)
        {
            Vector3 direction = new Vector3(UnityEngine.Random.value - 0.5f, 0, UnityEngine.Random.value - 0.5f);
            direction.Normalize();
            Vector3 candidatePosition = mPosition + direction * mRange * UnityEngine.Random.value;
            candidatePosition = GlobalGameObjects.WorldConstraints.ClampToBounds(candidatePosition);
            candidatePosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(candidatePosition);
            if (!Physics.CheckSphere(candidatePosition, 0.5f, mask))
            {

                targetPosition = candidatePosition + Constant.Vector3.up;
                return true;
            }
            attempts--;
        }

        targetPosition = Constant.Vector3.zero;
        return false;
    }
    
    private IEnumerator RainOnTargets(float delay)
    {
        yield return new WaitForSeconds(delay);
        int layerMask = LayerMask.GetMask("CollideWithSheep", "Items"); // could be include all objects that are affected by rain
        Collider[] hits = Physics.OverlapSphere(mPosition, mRange, layerMask);
        for (int i = 0; i < hits.Length; i++)
        {
            RainTarget target = hits[i].GetComponent<RainTarget>();
            if (target != null)
            {
                float dist = Mathf.Min(Vector3.Distance(mPosition, target.transform.position), mRange);
                // Rain falls off linearly with distance. With range 4, a target 1 away gets 75,
                // and targets at or beyond the range get 0.
                float value = 100f * (1.0f - (dist / mRange));
                target.HitByRain(value);
            }
        }
    }
	
	public void OnActivated()
	{
        mPosition = Constant.Vector3.zero;
        mAmountOfPuddles = 0;
        mRange = 0.0f;

        if (mSaveGameObject == null)
        {
            mSaveGameObject = GetComponent<SaveGameObjectPool>();
        }
	}
	
	/// <summary>
	/// Resets the animator and particles and stops both coroutines, so a can returned to the pool
	/// mid-animation stops cleanly.
	/// </summary>
	public void OnDeactivated()
    {
        mAnimator.Play(animatorStateHashWateringCanDefault);
        mParticleSystem.Stop();
        if (mSingleCoroutine != null)
        {
            StopCoroutine(mSingleCoroutine);
            mSingleCoroutine = null;
        }

        if (mCompleteCoroutine != null)
        {
            StopCoroutine(mCompleteCoroutine);
            mCompleteCoroutine = null;
        }
    }
    
    public void OnCreated() 
    {
        mAnimator = GetComponentInChildren<Animator>();
        mParticleSystem = GetComponentInChildren<ParticleSystem>();
    }
    
    public int GetPoolPriority()
    {
        return 1;
    }


    public void OnLoad(List<Type> attributes)
    {
        PlayAnimation(mAmountOfPuddles, mPosition, mRange);
    }
}
